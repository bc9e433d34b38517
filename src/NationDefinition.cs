using System;
using System.Collections.Generic;

/// <summary>
/// Class to handle nation definition.
/// </summary>
public struct NationDefinition
{
	/// <summary>
	/// The Id for this nation
	/// </summary>
	public ushort id;

	/// <summary>
	/// The definition for the nation
	/// </summary>
	public string nation;

	/// <summary>
	/// The forceselectionicon for the refinition for this nation
	/// </summary>
	public string forceselectionicon;

	/// <summary>
	/// The scorebaricon for the refinition for this nation
	/// </summary>
	public string scorebaricon;

	/// <summary>
	/// The battleselectionicon for the refinition for this nation
	/// </summary>
	public string battleselectionicon;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="NationDefinition"/> struct.
	/// </summary>
	/// <param name="rawNationDefinitionValues">
	/// A <see cref="Dictionary<System.String, System.Object>"/> containing all the values pertaining to this struct parsed from piecewise csv parse of csv file
	/// </param>
	public NationDefinition ( Dictionary<string, object> rawNationDefinitionValues )
	{
		// The id must be a whole number from 0 to 65535; an empty cell throws.
		id = ushort.Parse( rawNationDefinitionValues["id"] as string );
		// This name is the one matched exactly against command availability lists.
		nation = rawNationDefinitionValues["nation"] as string;
		// Icon names are stored as given; any key missing from the row throws
		// KeyNotFoundException.
		forceselectionicon = rawNationDefinitionValues["forceselectionicon"] as string;
		scorebaricon = rawNationDefinitionValues["scorebaricon"] as string;
		battleselectionicon = rawNationDefinitionValues["battleselectionicon"] as string;
	}
}
