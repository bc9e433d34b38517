// The AI's names for the command ids of commands.json (Trap is Halt, Delay is Air Strike,
// Redirect is Mortar, Sweep is Arty Strike, Attack is Rapid Fire, Emp is Sabotage, ...).
public enum Command : ushort
{
	Charge = 0,
	Trap = 1,
	Delay = 2,
	Medkit = 3,
	Redirect = 4,
	Sweep = 5,
	Attack = 6,
	Flee = 7,
	Emp = 8,
	Charge2 = 9,
	Attack2 = 10,
	Protect = 11
}
