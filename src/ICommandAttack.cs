/// <summary>
/// Exposes one attack event with the command-attack delegate signature: command, player and target.
/// </summary>
public interface ICommandAttack
{ 
	event CommandAttackDelegate OnAttack;
}
