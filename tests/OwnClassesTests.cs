/*
 * Tests the game's own classes outside a battle. MatchData is filled through GameLoop's private
 * setup steps over a LoopbackComm. The other tests cover a Pool of BP indicators, the fuzzy module
 * the AI uses and, in LockstepTests, the lock-step buffer, packets, turns and loopback comm. Each
 * test builds its own objects, advances time only through EngineHost, and most tests end by
 * checking that no frame raised an exception.
 */
using System.Linq;
using System.Reflection;
using FuzzyLib;
using UnityEngine;
using Xunit;

public class OwnClassesTests : EngineTest
{
	[Fact]
	public void MatchDataAsGameLoopFillsItAnswersItsLookups()
	{
		UnitDefinition[] units = DataTests.Units();
		CommandDefinition[] commands = DataTests.Commands();
		NationDefinition[] nations = DataTests.Nations();
		LoopbackComm comm = new GameObject("Communication") { tag = "Communication" }.AddComponent<LoopbackComm>();
		// As the loopback test below shows, ids are handed out only once Started has a listener,
		// so an empty handler is added before the players start.
		comm.Started += delegate { };
		comm.registerLocalPlayer("ZBot1");
		comm.registerLocalPlayer("Player1");
		comm.setupPlayersAndStart();
		// One frame lets the comm assign ids; ZBot1 is registered first, yet the asserts below
		// expect Player1 as id 0.
		EngineHost.Frame();

		MatchSetup setup = new GameObject("MatchSetup").AddComponent<MatchSetup>();
		setup.UnitDefinitions = units;
		setup.CommandDefinitions = commands;
		setup.NationDefinitions = nations;
		setup.Map = DataTests.Maps()[0];
		setup.gameMode = GameMode.Single;
		// The human takes the first two GE units and the firstaid command; the bot gets only the
		// first US unit.
		LocalPlayerSetup human = new LocalPlayerSetup("Player1") { nation = nations.First(n => n.nation == "GE") };
		human.units.AddRange(units.Where(u => u.nation == "GE").Take(2));
		human.commands.Add(commands.First(c => c.prefab == "firstaid"));
		LocalPlayerSetup bot = new LocalPlayerSetup("ZBot1") { nation = nations.First(n => n.nation == "US") };
		bot.units.Add(units.First(u => u.nation == "US"));
		setup.localPlayers.Add(human);
		setup.localBots.Add(bot);

		// GameLoop's Update would go on to GameController.SetupGame (a whole battle), so it stays disabled
		// and its two setup steps are run directly.
		GameLoop loop = new GameObject("GameLoop").AddComponent<GameLoop>();
		loop.enabled = false;
		// The private steps are looked up by name, so renaming either makes GetMethod return null
		// and Invoke throw; they run as SetupMatch, then CreateMatchData.
		typeof(GameLoop).GetMethod("SetupMatch", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(loop, null);
		typeof(GameLoop).GetMethod("CreateMatchData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(loop, null);

		MatchData data = (MatchData)Object.FindObjectOfType(typeof(MatchData));
		Player player = data.GetPlayerById(0);
		Assert.Equal("Player1", player.name);
		Assert.False(player.bot);
		// The selected units keep the order they had in the setup list.
		Assert.Equal(new[] { human.units[0].id, human.units[1].id }, player.data.selectedUnits.Select(u => u.id));
		Assert.Equal("firstaid", data.GetPlayerDataById(0).selectedCommands.Single().prefab);
		Assert.Equal("US", data.GetPlayerDataById(1).nation.nation);
		Assert.True(data.GetOppositePlayer(0).bot);
		// The opposite of player 1 is the same Player object as player 0, not a copy with equal
		// fields.
		Assert.Same(player, data.GetOppositePlayer(1));
		// An id past the two players gives null rather than throwing.
		Assert.Null(data.GetPlayerById(2));
		Assert.Equal(MapDirection.East, data.mapDirection);

		// The definition lookups return nullable values, so unknown keys (unit 999, command 99,
		// nation 7, nation "FR") come back as null.
		Assert.Equal(units[3].name, data.GetUnitDefinitionById(units[3].id).Value.name);
		Assert.Null(data.GetUnitDefinitionById(999));
		// The Protect command's definition has the prefab "coverfire", so enum names and prefab
		// names don't match.
		Assert.Equal("coverfire", data.GetCommandDefinitionById((ushort)Command.Protect).Value.prefab);
		Assert.Null(data.GetCommandDefinitionById(99));
		Assert.Equal("US", data.GetNationDefinitionById(1).Value.nation);
		Assert.Null(data.GetNationDefinitionById(7));
		Assert.Equal(0, data.GetNationDefinitionByNation("GE").Value.id);
		Assert.Null(data.GetNationDefinitionByNation("FR"));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void PoolHandsOutDistinctIndicatorsAndReusesOneThatHid()
	{
		GameObject panel = Scenes.Make("Camera/3 Tutorial", Scenes.UIRoot());
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		GameObject prefab = Scenes.Prefab("BPIndicator", "Label");
		// The prefab is given its Label child's UILabel before BPIndicator is added.
		prefab.transform.Find("Label").gameObject.AddComponent<UILabel>();
		prefab.AddComponent<BPIndicator>();
		Transform target = new GameObject("unit").transform;
		// GameController's pool
		Pool<BPIndicator> pool = new Pool<BPIndicator>(() => NGUITools.AddChild(panel, prefab).GetComponent<BPIndicator>());

		// With no free item, the pool calls its factory, so two requests give two separate
		// indicators.
		BPIndicator first = pool.GetFreeItem();
		BPIndicator second = pool.GetFreeItem();
		Assert.NotSame(first, second);
		first.Show(target, 3, Vector3.one);
		second.Show(target, 6, Vector3.one);

		// an indicator hides itself when its tweens end (after 2.5 s); the pool then hands it out again
		EngineHost.RunSeconds(2.7f);
		Assert.False(first.gameObject.activeSelf);
		BPIndicator reused = pool.GetFreeItem();
		// Both indicators were shown together, so both have hidden and either may be reused; the
		// count staying 2 shows no third one was made.
		Assert.Contains(reused, new[] { first, second });
		Assert.True(reused.gameObject.activeSelf);
		Assert.Equal(2, pool.Items.Count());
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void FuzzyModuleGivesTheCentroidOfItsFiredRules()
	{
		// as ComputerPlayerAI builds its rank modules
		FuzzyModule module = new FuzzyModule();
		FuzzyVariable health = module.CreateFLV("health");
		FuzzyTerm lowHealth = health.AddFuzzySet("low", FuzzySet.CreateLeftShoulderSet(0, .2f, .3f));
		FuzzyTerm mediumHealth = health.AddFuzzySet("medium", FuzzySet.CreateTriangularSet(.25f, .5f, .75f));
		FuzzyTerm highHealth = health.AddFuzzySet("high", FuzzySet.CreateRightShoulderSet(.70f, .8f, 1f));
		FuzzyVariable rank = module.CreateFLV("Rank");
		FuzzyTerm lowRank = rank.AddFuzzySet("low", FuzzySet.CreateLeftShoulderSet(0, 0, 50));
		FuzzyTerm mediumRank = rank.AddFuzzySet("medium", FuzzySet.CreateTriangularSet(0, 50, 100));
		FuzzyTerm highRank = rank.AddFuzzySet("high", FuzzySet.CreateRightShoulderSet(50, 100, 100));
		module.AddRule(lowHealth, highRank);
		module.AddRule(mediumHealth, mediumRank);
		module.AddRule(highHealth, lowRank);
		// an OR of no terms never fires
		module.AddRule(new FuzzyOperatorOR(), lowRank);

		// health .275: low .25, medium .1, high 0. Rank sampled at x = 100k/15, k = 1..15: medium gives .1 at
		// k = 1..14 (area 1.4, moment 70); high gives (x-50)/50 cut at .25: 1/15 at k = 8, .2 at k = 9, .25 at
		// k = 10..15 (area 1.7667, moment 140.556). Centroid = 210.556 / 3.1667 = 66.491.
		module.Fuzzify("health", .275f);
		// The precision of 2 rounds both values to two decimals before they are compared.
		Assert.Equal(66.491f, module.DeFuzzify("Rank", DefuzzifyMethod.CENTROID), 2);

		// outside every set: nothing fires (the last round's result is not carried over), so 0
		module.Fuzzify("health", 1.5f);
		Assert.Equal(0f, module.DeFuzzify("Rank", DefuzzifyMethod.CENTROID));
	}
}

// The lock-step's own data: the ping history, the packets, the turns, and the offline comm that collects them.
public class LockstepTests : EngineTest
{
	[Fact]
	public void CircularBufferOverwritesTheOldestSlot()
	{
		// With a capacity of 3, adding 4 overwrites the slot holding 1, and enumeration goes in
		// slot order, giving 4, 2, 3 rather than oldest first.
		var pings = new CircularBuffer<float>(3);
		foreach (float ping in new float[] { 1, 2, 3, 4 }) pings.Add(ping);
		Assert.Equal(new float[] { 4, 2, 3 }, pings.Cast<float>().ToArray());
		Assert.Contains(4f, pings);
		Assert.DoesNotContain(1f, pings);
	}

	[Fact]
	public void UnitDropSurvivesTheTripThroughBytes()
	{
		// The id 32768 and the negative wx check values at the edges of their fields.
		var drop = new CmdUnitDrop { header = PacketType.CmdUnitDrop, player = 1, turn = 7, id = 32768, type = 3, wx = -640, wy = 12, wz = 2000 };
		byte[] bytes = ByteUtils.StructToBytes(drop);
		Assert.Equal((byte)PacketType.CmdUnitDrop, bytes[0]);
		CmdUnitDrop back = ByteUtils.ByteArrayToStructure<CmdUnitDrop>(bytes);
		// The struct's Equals compares field by field, so every field must survive the round trip.
		Assert.Equal(drop, back);
	}

	[Fact]
	public void TurnIsDoneOnlyWhenEveryPlayerIs()
	{
		var turn = new Turn(3);
		// A fresh turn with no player marked already counts as done.
		Assert.True(turn.isTurnDone());
		turn.playerDone[0] = true;
		turn.playerDone[1] = false;
		Assert.False(turn.isTurnDone());
		turn.playerDone[1] = true;
		Assert.True(turn.isTurnDone());
	}

	[Fact]
	public void PlayerSelectionsReadBackFromTheirFortyNineBytes()
	{
		var sel = new PlayerSelections { header = PacketType.PlayerSelections, player = 1, nation = 1, unitCount = 2,
			units = new ushort[] { 10, 300, 0, 0, 0, 0, 0, 0, 0, 7 }, commandCount = 1,
			commands = new ushort[] { 11, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, randomSeed = 65000, bot = true };
		byte[] bytes = sel.Serialize();
		Assert.Equal(49, bytes.Length);
		Assert.Equal((byte)PacketType.PlayerSelections, bytes[0]);
		// unitCount is at byte 4 and commandCount at byte 25; the 20 bytes between them hold the
		// ten two-byte unit ids.
		Assert.Equal(2, bytes[4]);
		Assert.Equal(1, bytes[25]);

		var back = new PlayerSelections();
		back.Deserialize(bytes);
		Assert.Equal(sel.player, back.player);
		Assert.Equal(sel.nation, back.nation);
		Assert.Equal(sel.unitCount, back.unitCount);
		Assert.Equal(sel.units, back.units);
		Assert.Equal(sel.commandCount, back.commandCount);
		Assert.Equal(sel.commands, back.commands);
		Assert.Equal(sel.randomSeed, back.randomSeed);
		Assert.True(back.bot);
		Assert.Equal(PacketType.PlayerSelections, back.header);
	}

	[Fact]
	public void LoopbackSortsPlayerIdsAndCollectsSelectionsAndTurns()
	{
		LoopbackComm comm = new GameObject("comm").AddComponent<LoopbackComm>();
		comm.registerLocalPlayer("ZBot1");
		comm.registerLocalPlayer("Player1");
		comm.setupPlayersAndStart();
		EngineHost.Frame();
		// ids are given only once someone listens for Started
		bool started = false;
		comm.Started += delegate { started = true; };
		EngineHost.Frame();
		Assert.True(started);
		// Ids follow the sorted names, not the registration order, so "Player1" gets 0 before
		// "ZBot1".
		Assert.Equal(0, comm.getPlayerId("Player1"));
		Assert.Equal(1, comm.getPlayerId("ZBot1"));
		Assert.Equal("ZBot1", comm.getPlayerName(1));

		comm.txPlayerSelections(new PlayerSelections { player = 1, nation = 1 });
		// Selections are complete only once a selection has arrived for each player id, here 1 and
		// then 0.
		Assert.False(comm.hasAllPlayerSelections());
		comm.txPlayerSelections(new PlayerSelections { player = 0, nation = 0 });
		Assert.True(comm.hasAllPlayerSelections());
		Assert.Equal(2, comm.getPlayerSelections().Length);

		CmdUnitDrop drop = new CmdUnitDrop { header = PacketType.CmdUnitDrop, player = 0, turn = 4, id = 5 };
		// The command is stored in turn 4 before any Done, and the turn counts as done only after
		// both players send one.
		comm.txCmd(drop);
		comm.txTurnDone(4, 0);
		Assert.Equal(drop, comm.getTurn(4).commands[0]);
		Assert.False(comm.getTurn(4).isTurnDone());
		comm.txTurnDone(4, 1);
		Assert.True(comm.getTurn(4).isTurnDone());
		// A turn nobody has touched comes back with an empty command list rather than as null.
		Assert.Empty(comm.getTurn(5).commands);
	}
}
