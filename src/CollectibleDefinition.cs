using System;
using System.Collections.Generic;

/// <summary>
/// Class to handle collectible definition.
/// </summary>
public struct CollectibleDefinition
{
	/// <summary>
	/// The ID for this collectible
	/// </summary>
	public ushort id;

	/// <summary>
	/// The command ID for this collectible
	/// </summary>
	public ushort commandId;
	
	/// <summary>
	/// The prefab for this collectible
	/// </summary>
	public string prefab;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="CollectibleDefinition"/> struct.
	/// </summary>
	/// <param name="rawCollectibleDefinitionValues">
	/// A <see cref="Dictionary<System.String, System.Object>"/> containing all the values pertaining to this struct parsed from piecewise csv parse of csv file
	/// </param>
	public CollectibleDefinition ( Dictionary<string, object> rawCollectibleDefinitionValues )
	{
		// Ids must be whole numbers from 0 to 65535; an empty or non-numeric cell throws.
		id = ushort.Parse( rawCollectibleDefinitionValues["id"] as string );
		// The column key is lowercase "commandid" even though the field is commandId.
		commandId = ushort.Parse( rawCollectibleDefinitionValues["commandid"] as string );
		// The prefab name is kept as given, with no check that it exists.
		prefab = rawCollectibleDefinitionValues["prefab"] as string;
	}
}
