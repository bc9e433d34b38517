using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Class to handle map definition.
/// </summary>
public struct MapDefinition
{
	/// <summary>
	/// The map folder name.
	/// </summary>
	public string map;
	
	/// <summary>
	/// The name of the map.
	/// </summary>
	public string name;
	
	/// <summary>
	/// The battle points for victory.
	/// </summary>
	public uint battlepoints;
	
	/// <summary>
	/// The day of end of the battle.
	/// </summary>
	public uint day;
	
	/// <summary>
	/// The month of end of the battle.
	/// </summary>
	public uint month;
	
	/// <summary>
	/// The year of end of the battle.
	/// </summary>
	public uint year;
	
	/// <summary>
	/// The speechbubble text shown in US nation menu prior to mission briefing.
	/// </summary>
	public string speechbubbleus;
	
	/// <summary>
	/// The speechbubble text shown in GE nation menu prior to mission briefing.
	/// </summary>
	public string speechbubblege;
	
	/// <summary>
	/// The opponent name in US nation menu prior to mission briefing.
	/// </summary>
	public string opponentnameus;
	
	/// <summary>
	/// The opponent name in GE nation menu prior to mission briefing.
	/// </summary>
	public string opponentnamege;
	
	/// <summary>
	/// The mission briefing text for US nation.
	/// </summary>
	public string briefingtextus;
	
	/// <summary>
	/// The mission briefing text for GE nation.
	/// </summary>
	public string briefingtextge;
	
	/// <summary>
	/// The units available for GE nation.
	/// </summary>
	public ushort[] unitsge;
	
	/// <summary>
	/// The units available for US nation.
	/// </summary>
	public ushort[] unitsus;
	
	/// <summary>
	/// The enemy Wehrmacht multi-class units.
	/// </summary>
	public ushort[] enemyge;
	
	/// <summary>
	/// The enemy US multi-class units.
	/// </summary>
	public ushort[] enemyus;
	
	/// <summary>
	/// The enemy Wehrmacht hard units.
	/// </summary>
	public ushort[] enemyhardge;
	
	/// <summary>
	/// The enemy US hard units.
	/// </summary>
	public ushort[] enemyhardus;
	
	/// <summary>
	/// The enemy Wehrmacht hard commands.
	/// </summary>
	public ushort[] enemycommandshardge;
	
	/// <summary>
	/// The enemy US hard commands.
	/// </summary>
	public ushort[] enemycommandshardus;
	
	/// <summary>
	/// The commands available for the German force.
	/// </summary>
	public ushort[] commandsge;
	
	/// <summary>
	/// The commands available for the US force.
	/// </summary>
	public ushort[] commandsus;
	
	/// <summary>
	/// The commands available for the enemy force (Wehrmacht) in this particular map.
	/// </summary>
	public ushort[] enemycommandsge;
	
	/// <summary>
	/// The commands available for the enemy force (US) in this particular map.
	/// </summary>
	public ushort[] enemycommandsus;
	
	/// <summary>
	/// The unlock unit GE (reward for media).
	/// </summary>
	public short unlockunitge;
	
	/// <summary>
	/// The unlock unit US (reward for media).
	/// </summary>
	public short unlockunitus;
	
	/// <summary>
	/// The unlock command US (reward for media).
	/// </summary>
	public short unlockcommandus;
	
	/// <summary>
	/// The unlock command GE (reward for media).
	/// </summary>
	public short unlockcommandge;
	
	/// <summary>
	/// The tip delivered after mission success or defeat
	/// </summary>
	public string maptip;
	
	/// <summary>
	/// Is this a free game = no battle points
	/// </summary>
	public bool free;

	/// <summary>
	/// Initializes a new instance of the <see cref="MapDefinition"/> struct.
	/// </summary>
	/// <param name="rawMapDefinitionValues">
	/// A <see cref="Dictionary<System.String, System.Object>"/> containing all the values pertaining to this struct parsed from piecewise csv parse of csv file
	/// </param>
	public MapDefinition ( Dictionary<string, object> rawMapDefinitionValues )
	{
		// Every key must be in the row; a missing one throws KeyNotFoundException.
		map = rawMapDefinitionValues["map"] as string;
		name = rawMapDefinitionValues["name"] as string;
		// Parsed as ushort then widened to uint, so values above 65535 throw even though the field
		// could hold them.
		battlepoints = ushort.Parse( rawMapDefinitionValues["battlepoints"] as string );
		day = ushort.Parse( rawMapDefinitionValues["day"] as string );
		month = ushort.Parse( rawMapDefinitionValues["month"] as string );
		// Year, day and month are parsed as plain numbers without any check that they form a valid
		// date.
		year = ushort.Parse( rawMapDefinitionValues["year"] as string );
		speechbubbleus = rawMapDefinitionValues["speechbubbleus"] as string;
		speechbubblege = rawMapDefinitionValues["speechbubblege"] as string;
		opponentnameus = rawMapDefinitionValues["opponentnameus"] as string;
		opponentnamege = rawMapDefinitionValues["opponentnamege"] as string;
		briefingtextus = rawMapDefinitionValues["briefingtextus"] as string;
		briefingtextge = rawMapDefinitionValues["briefingtextge"] as string;
		string unitsgestr = rawMapDefinitionValues["unitsge"] as string;
		// Unit and command lists split on commas and spaces; an empty cell gives an empty array,
		// and any entry outside 0 to 65535 throws.
		unitsge = Array.ConvertAll( unitsgestr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string unitsusstr = rawMapDefinitionValues["unitsus"] as string;
		unitsus = Array.ConvertAll( unitsusstr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string enemygestr = rawMapDefinitionValues["enemyge"] as string;
		enemyge = Array.ConvertAll( enemygestr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string enemyhardgestr = rawMapDefinitionValues["enemyhardge"] as string;
		enemyhardge = Array.ConvertAll( enemyhardgestr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string enemyusstr = rawMapDefinitionValues["enemyus"] as string;
		enemyus = Array.ConvertAll( enemyusstr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string enemyhardusstr = rawMapDefinitionValues["enemyhardus"] as string;
		enemyhardus = Array.ConvertAll( enemyhardusstr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string commandsgestr = rawMapDefinitionValues["commandsge"] as string;
		commandsge = Array.ConvertAll( commandsgestr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string commandsusstr = rawMapDefinitionValues["commandsus"] as string;
		commandsus = Array.ConvertAll( commandsusstr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string enemycommandsgestr = rawMapDefinitionValues["enemycommandsge"] as string;
		enemycommandsge = Array.ConvertAll( enemycommandsgestr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string enemycommandshardgestr = rawMapDefinitionValues["enemycommandshardge"] as string;
		enemycommandshardge = Array.ConvertAll( enemycommandshardgestr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string enemycommandsusstr = rawMapDefinitionValues["enemycommandsus"] as string;
		enemycommandsus = Array.ConvertAll( enemycommandsusstr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		string enemycommandshardusstr = rawMapDefinitionValues["enemycommandshardus"] as string;
		enemycommandshardus = Array.ConvertAll( enemycommandshardusstr.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ), ushort.Parse );
		// The unlock fields are signed shorts, so negative values parse; a blank cell throws, so
		// each needs a number.
		unlockunitge = short.Parse( rawMapDefinitionValues["unlockunitge"] as string );
		unlockunitus = short.Parse( rawMapDefinitionValues["unlockunitus"] as string );
		unlockcommandus = short.Parse( rawMapDefinitionValues["unlockcommandus"] as string );
		unlockcommandge = short.Parse( rawMapDefinitionValues["unlockcommandge"] as string );
		maptip = rawMapDefinitionValues["maptip"] as string;
		// Any non-empty cell marks the map as free; only an empty cell gives false.
		free = rawMapDefinitionValues["free"] as string != string.Empty;
	}
}
