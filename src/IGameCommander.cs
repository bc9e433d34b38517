/// <summary>
/// Publishes deploy events for units and commands, each passing the player, a definition and a
/// selector.
/// </summary>
public interface IGameCommander
{
	event PlayerUnitDeployDelegate OnUnitDeploy;
    event PlayerCommandDeployDelegate OnCommandDeploy;
}
