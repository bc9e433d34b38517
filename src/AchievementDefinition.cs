using System;
using System.Collections.Generic;

/// <summary>
/// Class to handle achievement definition.
/// </summary>
public struct AchievementDefinition
{
	/// <summary>
	/// The identifier for this achievement, something consitent to be passed with an increment from another location e.g collectible
	/// </summary>
	public string identifier;
	
	/// <summary>
	/// The google identifier of this achievement which is unique on the google account for game center back end connectivity
	/// </summary>
	public string googleidentifier;
	
	/// <summary>
	/// The name of the achievement
	/// </summary>
	public string name;
	
	/// <summary>
	/// The description of the achievement to be displayed in the user interface
	/// </summary>
	public string description;
	
	/// <summary>
	/// The units which become unlocked after this achievement is met, can be multiple, if absent, no units are unlocked
	/// </summary>
	public short[] unlockunits;
	
	/// <summary>
	/// The commands which become unlocked after this achievement is met, can be multiple, if absent, no commands are unlocked
	/// </summary>
	public short[] unlockcommands;

	/// <summary>
	/// Initializes a new instance of the <see cref="AchievementDefinition"/> struct.
	/// </summary>
	/// <param name="rawAchievementDefinitionValues">
	/// A <see cref="Dictionary<System.String, System.Object>"/> containing all the values pertaining to this struct parsed from piecewise csv parse of csv file
	/// </param>
	public AchievementDefinition ( Dictionary<string, object> rawAchievementDefinitionValues )
	{
		// Every key must be in the row; a missing one throws KeyNotFoundException.
		identifier = rawAchievementDefinitionValues["identifier"] as string;
		googleidentifier = rawAchievementDefinitionValues["googleidentifier"] as string;
		name = rawAchievementDefinitionValues["name"] as string;
		description = rawAchievementDefinitionValues["description"] as string;
		string unlockunitstr = rawAchievementDefinitionValues["unlockunits"] as string;
		// Ids may be split by commas, spaces or both, so "3, 7" gives { 3, 7 }; an empty cell
		// gives an empty array, and a non-number throws FormatException.
		unlockunits = Array.ConvertAll( unlockunitstr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), short.Parse );
		string unlockcommandsstr = rawAchievementDefinitionValues["unlockcommands"] as string;
		// The unlock command list follows the same rules; the cell must be a string, since a null
		// value would throw on Split.
		unlockcommands = Array.ConvertAll( unlockcommandsstr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), short.Parse );
	}
}
