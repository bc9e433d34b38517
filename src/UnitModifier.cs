using UnityEngine;

/// <summary>
/// A timed effect from a command applied to a unit; the flags choose which behaviours it changes.
/// </summary>
public class UnitModifier
{
	public CommandDefinition command;
	public float durationTimer;	//unity time
	
	//effect flags
	public bool assault;
	public bool movementHalt;
	public bool movementReverse;
	public bool firingHalt;
	public bool coverFire;		//unit shoots at unit from other rows
	public byte playerId;
}
