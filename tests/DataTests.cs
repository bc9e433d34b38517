/*
 * Loads each JSON data file the way the game reads it and checks that the definitions are well
 * formed and that every id one file names resolves in another. Rows parses a file from
 * Scenes.DataFolder into dictionaries, and the public static Units, Commands, Nations and Maps
 * helpers wrap each row in its definition type. The single fact then checks id uniqueness, the
 * two-nation list, unit stats, each map's armies, commands and unlocks, achievement unlocks,
 * collectible ids and the order of terrain entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using Xunit;

public class DataTests
{
	// The rows of a data file as the game reads them: Json.Deserialize, then one dictionary per row.
	public static List<Dictionary<string, object>> Rows(string file)
	{
		// The file's top level must be a JSON array; otherwise the as cast yields null and the
		// Select below throws ArgumentNullException, failing the calling test.
		List<object> list = Json.Deserialize(File.ReadAllText(Path.Combine(Scenes.DataFolder, file))) as List<object>;
		// Each element must be a JSON object, which MiniJSON returns as a Dictionary<string,
		// object>; an array or scalar row makes this cast throw InvalidCastException.
		return list.Select(row => (Dictionary<string, object>)row).ToList();
	}

	/// <summary>
	/// Each helper reads and parses its file again on every call and builds one definition per row,
	/// in file order.
	/// </summary>
	public static UnitDefinition[] Units() { return Rows("units.json").Select(r => new UnitDefinition(r)).ToArray(); }
	public static CommandDefinition[] Commands() { return Rows("commands.json").Select(r => new CommandDefinition(r)).ToArray(); }
	public static NationDefinition[] Nations() { return Rows("nations.json").Select(r => new NationDefinition(r)).ToArray(); }
	public static MapDefinition[] Maps() { return Rows("maps.json").Select(r => new MapDefinition(r)).ToArray(); }

	[Fact]
	public void EveryDataFileLoadsAndItsIdsResolve()
	{
		UnitDefinition[] units = Units();
		CommandDefinition[] commands = Commands();
		NationDefinition[] nations = Nations();
		MapDefinition[] maps = Maps();
		AchievementDefinition[] achievements = Rows("achievements.json").Select(r => new AchievementDefinition(r)).ToArray();
		CollectibleDefinition[] collectibles = Rows("collectibles.json").Select(r => new CollectibleDefinition(r)).ToArray();
		TerrainModifierDefinition[] terrain = Rows("terrain.json").Select(r => new TerrainModifierDefinition(r)).ToArray();

		// the code hard-codes GE as nation 0 and US as nation 1; ids are looked up linearly, so each must be unique
		Assert.Equal(new[] { "GE", "US" }, nations.OrderBy(n => n.id).Select(n => n.nation));
		// The sorted ids must be exactly 0 and 1, so a third nation or a repeated id fails here as
		// well as in the check above.
		Assert.Equal(new ushort[] { 0, 1 }, nations.Select(n => n.id).OrderBy(i => i));
		// A distinct count equal to the length means no two units share an id; ids 0, 1, 1 give 2
		// distinct against a length of 3 and fail.
		Assert.Equal(units.Length, units.Select(u => u.id).Distinct().Count());
		Assert.Equal(commands.Length, commands.Select(c => c.id).Distinct().Count());
		foreach (UnitDefinition unit in units)
		{
			Assert.Contains(unit.nation, nations.Select(n => n.nation));
			// All three stats must be strictly positive; the message carries the unit id so the
			// failing row can be found.
			Assert.True(unit.health > 0 && unit.rofrateoffirepersecond > 0 && unit.battlepoints > 0, "unit " + unit.id);
		}

		// A map's list may hold at most ten ids, and each must be a unit of exactly that nation,
		// so a GE list naming a US unit fails.
		void UnitsOf(ushort[] ids, string nation, string map)
		{
			Assert.True(ids.Length <= 10, map);
			foreach (ushort id in ids) Assert.True(units.Any(u => u.id == id && u.nation == nation), map + " unit " + id);
		}
		// Commands are matched through available(nation) rather than an owning nation field, so
		// one command can pass for both sides.
		void CommandsOf(ushort[] ids, string nation, string map)
		{
			Assert.True(ids.Length <= 10, map);
			foreach (ushort id in ids) Assert.True(commands.Any(c => c.id == id && c.available(nation)), map + " command " + id);
		}
		// -1 is accepted without any lookup; every other id must name a unit of the given nation.
		bool UnlockUnit(short id, string nation) { return id == -1 || units.Any(u => u.id == id && u.nation == nation); }
		bool UnlockCommand(short id, string nation) { return id == -1 || commands.Any(c => c.id == id && c.available(nation)); }
		// Without at least one map every per-map check below would pass with nothing checked.
		Assert.NotEmpty(maps);
		foreach (MapDefinition map in maps)
		{
			Assert.True(map.battlepoints > 0, map.map);
			// The player's list and the easy and hard enemy lists of a side are all held to that
			// side's nation.
			UnitsOf(map.unitsge, "GE", map.map); UnitsOf(map.enemyge, "GE", map.map); UnitsOf(map.enemyhardge, "GE", map.map);
			UnitsOf(map.unitsus, "US", map.map); UnitsOf(map.enemyus, "US", map.map); UnitsOf(map.enemyhardus, "US", map.map);
			CommandsOf(map.commandsge, "GE", map.map); CommandsOf(map.enemycommandsge, "GE", map.map); CommandsOf(map.enemycommandshardge, "GE", map.map);
			CommandsOf(map.commandsus, "US", map.map); CommandsOf(map.enemycommandsus, "US", map.map); CommandsOf(map.enemycommandshardus, "US", map.map);
			Assert.True(UnlockUnit(map.unlockunitge, "GE") && UnlockUnit(map.unlockunitus, "US"), map.map + " unlock unit");
			Assert.True(UnlockCommand(map.unlockcommandge, "GE") && UnlockCommand(map.unlockcommandus, "US"), map.map + " unlock command");
		}

		// Unlike map unlocks, achievement unlocks only need the id to exist, whatever nation it
		// belongs to.
		foreach (AchievementDefinition achievement in achievements)
		{
			foreach (short id in achievement.unlockunits)
				Assert.True(id == -1 || units.Any(u => u.id == id), achievement.identifier + " unit " + id);
			foreach (short id in achievement.unlockcommands)
				Assert.True(id == -1 || commands.Any(c => c.id == id), achievement.identifier + " command " + id);
		}
		// a collectible's id is sent as a command id; terrain is indexed by array position
		foreach (CollectibleDefinition collectible in collectibles)
			Assert.Contains(collectible.id, commands.Select(c => c.id));
		// Entry i must carry id i; ids 0, 2, 1 fail at index 1.
		for (int i = 0; i < terrain.Length; i++)
			Assert.Equal(i, terrain[i].id);
	}
}
