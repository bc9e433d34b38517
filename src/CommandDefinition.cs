using System;
using System.Collections.Generic;

/// <summary>
/// Class to handle command definition.
/// </summary>
public struct CommandDefinition : IComparable<CommandDefinition>, IEquatable<CommandDefinition>
{
	/// <summary>
	/// The identifier.
	/// </summary>
	public ushort id;
	
	/// <summary>
	/// The name of the command.
	/// </summary>
	public string name;
	
	/// <summary>
	/// The prefab.
	/// </summary>
	public string prefab;
	
	/// <summary>
	/// The indicator prefab.
	/// </summary>
	public string indicator;
	
	/// <summary>
	/// The prefab selection background, so that users have a clear idea what this command does
	/// </summary>
	public string prefabbackground;
	
	/// <summary>
	/// The selector, so that one can select the points for this command to take effect should it be applicable
	/// </summary>
	public string selector;
	
	/// <summary>
	/// The price in battlepoints.
	/// </summary>
	public uint price;
	
	/// <summary>
	/// The availability for this particular prefab in nation names.
	/// </summary>
	public string[] availability;
	
	/// <summary>
	/// The mov coefficient which will adjust the target units speed by value until command expires
	/// </summary>
	public float mov;
	
	/// <summary>
	/// The damsoft coefficient which will adjust the target units soft damage value by value until command expires
	/// </summary>
	public float damsoft;
	
	/// <summary>
	/// The damhard coefficient which will adjust the target units hard damage value by value until command expires
	/// </summary>
	public float damhard;
	
	/// <summary>
	/// The rof coefficient which will adjust the target units rof value by value until command expires
	/// </summary>
	public float rof;
	
	/// <summary>
	/// The health coefficient which will adjust the target units health value by value until command expires
	/// </summary>
	public float health;
	
	/// <summary>
	/// Notifies whether the command applies to own unit or not
	/// </summary>
	public bool toownunit;

	/// <summary>
	/// Notifies whether the command applies to enemy unit or not
	/// </summary>
	public bool toenemyunit;
	
	/// <summary>
	/// The cooldown of this command which must elapse before it becomes available again
	/// </summary>
	public float cooldown;
	
	/// <summary>
	/// The duration of this command during which the unit will be affected by the coefficients above
	/// </summary>
	public float duration;
	
	/// <summary>
	/// The radius within which this command may take effect
	/// </summary>
	public float radius;
	
	/// <summary>
	/// Notifies whether or not the command has immidiate effect e.g. healing
	/// </summary>
	public bool instant;
	
	/// <summary>
	/// The description of this command which will be used for tooltip text being displayed in minimap or elsewhere
	/// </summary>
	public string description;
	
	/// <summary>
	/// The free status of command which if true means no battlepoint charges are to be applied in the mission regardless of what is used
	/// </summary>
	public bool free;

	/// <summary>
	/// Initializes a new instance of the <see cref="CommandDefinition"/> struct.
	/// </summary>
	/// <param name="rawCommandDefinitionValues">
	/// A <see cref="Dictionary<System.String, System.Object>"/> containing all the values pertaining to this struct parsed from piecewise csv parse of csv file
	/// </param>
	public CommandDefinition ( Dictionary<string, object> rawCommandDefinitionValues )
	{
		// Ids must fit a ushort; Equals and CompareTo use only this id, so two rows with the same
		// id count as the same command.
		id = ushort.Parse( rawCommandDefinitionValues["id"] as string );
		name = rawCommandDefinitionValues["name"] as string;
		prefab = rawCommandDefinitionValues["prefab"] as string;
		indicator = rawCommandDefinitionValues["indicator"] as string;
		prefabbackground = rawCommandDefinitionValues["prefabbackground"] as string;
		selector = rawCommandDefinitionValues["selector"] as string;
		// A negative or blank price throws, since uint.Parse accepts only non-negative whole
		// numbers.
		price = uint.Parse( rawCommandDefinitionValues["price"] as string );
		string availabilityStr = rawCommandDefinitionValues["availability"] as string;
		// Nation names may be split by commas or spaces, so names must not contain spaces
		// themselves.
		availability = availabilityStr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries );
		// float.Parse uses the current culture, so a decimal comma or point in the sheet must
		// match the device locale.
		mov = float.Parse( rawCommandDefinitionValues["mov"] as string );
		damsoft = float.Parse( rawCommandDefinitionValues["damsoft"] as string );
		damhard = float.Parse( rawCommandDefinitionValues["damhard"] as string );
		rof = float.Parse( rawCommandDefinitionValues["rof"] as string );
		health = float.Parse( rawCommandDefinitionValues["health"] as string );
		// Any non-empty cell counts as true, so "0" or "no" also set the flag; only an empty cell
		// gives false.
		toownunit = rawCommandDefinitionValues["toownunit"] as string != string.Empty;
		toenemyunit = rawCommandDefinitionValues["toenemyunit"] as string != string.Empty;
		cooldown = float.Parse( rawCommandDefinitionValues["cooldown"] as string );
		duration = float.Parse( rawCommandDefinitionValues["duration"] as string );
		radius = float.Parse( rawCommandDefinitionValues["radius"] as string );
		// Same rule as the other flags: any text at all makes the command instant.
		instant = rawCommandDefinitionValues["instant"] as string != string.Empty;
		description = rawCommandDefinitionValues["description"] as string;
		free = rawCommandDefinitionValues["free"] as string != string.Empty;
	}
	
	/// <param name="nation">
	/// A <see cref="System.String"/> representing the nation for which the command availability is checked on
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/> dictating whether the command can be chosen in the nation forces or not
	/// </returns>
	public bool available ( string nation )
	{
		for ( int i = 0; i < availability.Length; ++i )
		{
			// Names must match exactly, including case.
			if ( availability[i] == nation )
			{
				return true;
			}
		}

		// An empty availability list makes the command unavailable for every nation.
		return false;
	}

	#region IComparable implementation
	/// <param name="other">
	/// A <see cref="CommandDefinition"/> which this instance will be evaluated to sort with
	/// </param>
	/// <returns>
	/// A <see cref="System.Int32"/> ordering the instances by their identifier.
	/// </returns>
	public int CompareTo ( CommandDefinition other )
	{
		// Sorting orders commands by ascending id only.
		return this.id.CompareTo( other.id );
	}
	#endregion

	#region IEquatable implementation
	/// <param name="other">
	/// A <see cref="CommandDefinition"/> which this instance will be evaluated against for equality
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/> notifying whether the identifier of this instance is the same as the other one
	/// </returns>
	public bool Equals ( CommandDefinition other )
	{
		return this.id.Equals( other.id );
	}
	#endregion
}
