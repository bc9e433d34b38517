/// <summary>
/// Event signatures: an attack passes a command, player and target unit, and each deploy passes
/// player, definition and selector.
/// </summary>
public delegate void CommandAttackDelegate(CommandDefinition command, PlayerData player, BaseUnit target);

public delegate void PlayerUnitDeployDelegate(PlayerData playerData, UnitDefinition unitDefinition, ISelector selector);
public delegate void PlayerCommandDeployDelegate(PlayerData playerData, CommandDefinition commandDefinition, ISelector selector);
