using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// A quick-play battle started from the game menu, driven through the HUD with the finger, or with the packets
// the HUD and the computer hand to the communication object.
public class BattleTests : EngineTest, IDisposable
{
	MatchData match;
	GameController game;
	GameLoop loop;
	ICommunication comm;
	Player me, bot;
	UIPlayerHUD hud;

	// Seed 7 plays map1 with the player as US on the north-south axis, attacking north (+z); seed 4 plays
	// map16 (locations at x, z 120, 120 and -120, -120) the same way. The computer stays paused unless asked for.
	void StartBattle(bool computerPlays = false, int seed = 7, string map = "map1")
	{
		EngineHost.TimeStep = 0.1f;
		UnityEngine.Random.generator = new System.Random(seed);
		PlayerPrefs.SetInt("Tutorial", 1);
		Load("GameMenu");
		EngineHost.Frame();
		Tap("Anchor/GameMenu/Quickplaybutton");
		Assert.True(Program.WaitForBattle(30f));
		match = (MatchData)UnityEngine.Object.FindObjectOfType(typeof(MatchData));
		game = Program.Game();
		loop = game.GetComponent<GameLoop>();
		comm = (ICommunication)GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
		me = Array.Find(match.Players, p => !p.bot);
		bot = Array.Find(match.Players, p => p.bot);
		hud = (UIPlayerHUD)me.HUD;
		Assert.Equal(map, match.CurrentMapDefinition.map);
		Assert.Equal(MapDirection.North, match.mapDirection);
		if (!computerPlays) GameObject.Find("/BotAI").SendMessage("OnPauseGame");
	}

	public new void Dispose()
	{
		EngineHost.TimeStep = 1f / 30f;
		base.Dispose();
	}

	// What the controller sends for a HUD or computer drop; the unit lands when its turn is processed (with no
	// frames run, on the same turn as the next drop).
	BaseUnit Deploy(Player side, string type, float x, float z, int frames = 3)
	{
		ushort id = side.data.nextUnitId++;
		comm.txCmd(new CmdUnitDrop { header = PacketType.CmdUnitDrop, player = side.data.id, turn = loop.commandTurn, id = id,
			type = Array.Find(side.data.selectedUnits, u => u.type == type).id, wx = (short)(x * 64), wz = (short)(z * 64) });
		EngineHost.RunFrames(frames);
		return game.GetUnitById(id);
	}

	// What the controller sends for a command dropped on a unit.
	void Order(ushort command, BaseUnit unit)
	{
		comm.txCmd(new CmdCommand { header = PacketType.CmdCommand, player = me.data.id, turn = loop.commandTurn, type = command,
			unitId = unit.id });
		EngineHost.RunFrames(3);
	}

	T Item<T>(Predicate<T> which) where T : UIMenuItem
	{
		return Array.Find(hud.menu.GetComponentsInChildren<T>(), which);
	}

	UIMenuItemCommand Command(string prefab)
	{
		return Item<UIMenuItemCommand>(i => i.commandDefinition.prefab == prefab);
	}

	// The packets of one kind sent since the given turn.
	List<T> Sent<T>(int fromTurn) where T : ICmd
	{
		List<T> sent = new List<T>();
		for (int t = fromTurn; t <= loop.commandTurn; t++)
			foreach (ICmd cmd in comm.getTurn(t).commands)
				if (cmd is T) sent.Add((T)cmd);
		return sent;
	}

	[Fact]
	public void UnitDraggedOntoTheDeployAreaLandsOnItsTurnAndItsKindCoolsDown()
	{
		StartBattle();
		UIMenuItemUnit item = Item<UIMenuItemUnit>(i => i.unitDefinition.type == "Infantry");
		ushort id = me.data.nextUnitId;
		Program.Carry(item, new Vector2(-100, 300));
		int due = loop.commandTurn;
		Vector3 spot = item.selector.SelectionWorldPosition();
		UICamera.Press(item.gameObject, false);
		while (loop.turn < due)
		{
			Assert.Null(game.GetUnitById(id));
			EngineHost.Frame();
		}
		BaseUnit unit = game.GetUnitById(id);
		Assert.Same(me.data, unit.playerData);
		Assert.NotNull(unit.GetComponent<InfantryAI>());
		Assert.Equal(spot.x, unit.transform.position.x, 0);
		Assert.True(spot.z < 0 && Math.Abs(spot.z - unit.transform.position.z) < 1f);
		Assert.Equal(1u, me.summary.unitsDeployed[item.unitDefinition.id]);
		Assert.All(hud.menu.getMenuItemUnitsByDefinitionId(item.unitDefinition.id), i => Assert.True(i.cooldown));

		Assert.False(Program.Drop(item, new Vector2(100, 300)));
		EngineHost.RunSeconds(item.unitDefinition.cooldown);
		Assert.False(item.cooldown);
		Assert.True(Program.Drop(item, new Vector2(100, 300)));
		Assert.Equal((ushort)(id + 2), me.data.nextUnitId);
	}

	[Fact]
	public void DropOutsideTheDeployAreaOrOntoAUnitIsRefused()
	{
		StartBattle();
		UIMenuItemUnit item = Item<UIMenuItemUnit>(i => i.unitDefinition.type == "Infantry");
		ushort next = me.data.nextUnitId;
		Assert.False(Program.Drop(item, new Vector2(0, 700)));
		BaseUnit bunker = Deploy(me, "Stationary", 50, -150);
		EngineHost.RunSeconds(3f);
		Assert.False(Program.Drop(item, Program.HudPoint(hud, bunker.transform.position)));
		Assert.Equal((ushort)(next + 1), me.data.nextUnitId);
		Assert.Single(game.GetUnits());
		// A shelling aimed where the ray hits no ground (the ground cut here to its west half).
		BoxCollider ground = GameObject.Find("map1/Terrain").GetComponent<BoxCollider>();
		ground.center = new Vector3(-250, -5, 0);
		ground.size = new Vector3(500, 10, 1000);
		Assert.False(Program.Drop(Command("mortar"), Program.HudPoint(hud, new Vector3(150, 0, 100))));
	}

	[Fact]
	public void ArtilleryAndMortarHitEveryUnitAroundTheSpotOwnOnesToo()
	{
		StartBattle();
		BaseUnit onSpot = Deploy(me, "Stationary", 0, 100), near = Deploy(me, "Stationary", 25, 100), far = Deploy(bot, "Stationary", -90, 100);
		EngineHost.RunSeconds(3f);
		int from = loop.turn;
		Assert.True(Program.Drop(Command("artystrike"), Program.HudPoint(hud, onSpot.transform.position)));
		Assert.True(Program.Drop(Command("mortar"), Program.HudPoint(hud, onSpot.transform.position)));
		EngineHost.RunSeconds(6f);
		List<CommandAttack> hits = Sent<CommandAttack>(from);
		foreach (BaseUnit unit in new[] { onSpot, near })
		{
			Assert.Equal(4, hits.FindAll(h => h.id == 5 && h.targetid == unit.id).Count);
			Assert.Equal(3, hits.FindAll(h => h.id == 4 && h.targetid == unit.id).Count);
			Assert.Equal(400 - 4 * 50 - 3 * 10, unit.health);
		}
		Assert.DoesNotContain(hits, h => h.targetid == far.id);
		Assert.Equal(1u, me.summary.commandsDeployed[5]);
	}

	[Fact]
	public void AirstrikeHitsOnlyTheSelectedUnit()
	{
		StartBattle();
		BaseUnit target = Deploy(bot, "Stationary", 0, 100), beside = Deploy(bot, "Stationary", 25, 100);
		EngineHost.RunSeconds(3f);
		int from = loop.turn;
		Assert.True(Program.Drop(Command("airstrike"), Program.HudPoint(hud, target.transform.position)));
		EngineHost.RunSeconds(5f);
		List<CommandAttack> hits = Sent<CommandAttack>(from);
		Assert.Equal(3, hits.Count);
		Assert.All(hits, h => Assert.Equal(target.id, h.targetid));
		Assert.Equal(400 - 3 * 60, target.health);
		Assert.Equal(400, beside.health);

		// A strike on a tank that drives over the line ends all the same once the tank has gone.
		BaseUnit tank = Deploy(bot, "Vehicle", 0, 30 - Scenes.BorderDistance);
		Order(2, tank);
		Assert.True(EngineHost.RunUntil(() => tank == null, 3f));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(Airstrike)));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(Airstrike)) == null, 4f));
	}

	[Fact]
	public void FirstAidHealsAndModifiersLastTheirTimeUnlessCleared()
	{
		StartBattle();
		BaseUnit unit = Deploy(me, "Infantry", 0, -200);
		unit.health = 20;
		Order(3, unit);
		Assert.Equal(unit.unitDefinition.health, unit.health);

		Order(0, unit);
		Assert.True(unit.hasOwnModifier);
		Assert.Equal(2 * unit.unitDefinition.movement, unit.movement);
		EngineHost.RunSeconds(10.5f);
		Assert.False(unit.hasOwnModifier);
		Assert.Equal(unit.unitDefinition.movement, unit.movement);

		Order(1, unit);
		Assert.True(unit.movementHalt);
		Order(10, unit);
		Assert.False(unit.movementHalt || unit.hasOwnModifier);
		Assert.Equal(4, me.summary.commandsDeployed.Count);
	}

	[Fact]
	public void HeldVictoryLocationScoresABattlePointEveryFiveSeconds()
	{
		StartBattle();
		VictoryLocation location = (VictoryLocation)UnityEngine.Object.FindObjectOfType(typeof(VictoryLocation));
		Deploy(me, "Infantry", 0, -20);
		Assert.True(EngineHost.RunUntil(() => location.occupier == me.data, 5f));
		Assert.True(EngineHost.RunUntil(() => me.summary.victoryLocations == 1, 6f));
		float first = Time.time;
		Assert.True(EngineHost.RunUntil(() => me.summary.victoryLocations == 2, 6f));
		Assert.InRange(Time.time - first, 4.8f, 5.2f);
		Assert.Equal(2u, me.summary.battlepoints);
		Assert.Equal(0u, bot.summary.battlepoints);
	}

	[Fact]
	public void UnitsEnteringTwoLocationsOnOneTurnTakeBoth()
	{
		StartBattle(seed: 4, map: "map16");
		Deploy(me, "Infantry", 120, 120, 0);
		Deploy(me, "Infantry", -120, -120);
		Assert.True(EngineHost.RunUntil(() => Array.TrueForAll(UnityEngine.Object.FindObjectsOfType(typeof(VictoryLocation)),
			l => ((VictoryLocation)l).occupier == me.data), 5f));
	}

	[Fact]
	public void UnitsLeaveADeadEnemyForTheLiveOnes()
	{
		StartBattle();
		// A squad sinks to the ground only as it walks, and its reach against hard targets is short; giving
		// cover fire, it seeks again after each shot, so it takes a target of each kind.
		BaseUnit infantry = Deploy(me, "Infantry", 10, -60);
		Order(11, infantry);
		EngineHost.RunSeconds(2.5f);
		// An enemy squad and a bunker, sabotaged so it holds its fire, in range of the squad, a tank and a bunker.
		BaseUnit squad = Deploy(bot, "Infantry", -10, -10), bunker = Deploy(bot, "Stationary", 10, -10);
		Order(8, bunker);
		BaseUnit[] mine = { infantry, Deploy(me, "Vehicle", 20, -25), Deploy(me, "Stationary", -25, -35) };
		Assert.True(EngineHost.RunUntil(() => Array.TrueForAll(mine, u => Sent<UnitState>(loop.commandTurn)
			.Exists(s => s.id == u.id && s.softtarget == squad.id && s.hardtarget == bunker.id)), 3f));
		// The squad dies (as under a shell); the bunker stays.
		squad.health = 0;
		int from = loop.commandTurn + 1;
		EngineHost.RunSeconds(2f);
		Assert.DoesNotContain(Sent<UnitAttack>(from), a => a.targetid == squad.id);
		Assert.All(mine, u => Assert.Contains(Sent<UnitAttack>(from), a => a.id == u.id && a.targetid == bunker.id));

		// A bunker that has just begun to seek as the squad beside it dies takes the live one beyond it.
		BaseUnit dead = Deploy(bot, "Infantry", -250, 40), live = Deploy(bot, "Infantry", -190, 40);
		from = loop.commandTurn;
		ushort id = me.data.nextUnitId;
		Deploy(me, "Stationary", -250, 0, 0);
		Assert.True(EngineHost.RunUntil(() => Sent<UnitState>(from).Exists(s => s.id == id && s.state == (byte)StationaryUnit.StationaryState.Seeking), 2f));
		dead.health = 0;
		EngineHost.RunSeconds(2f);
		Assert.DoesNotContain(Sent<UnitState>(from), s => s.id == id && s.softtarget == dead.id);
		Assert.Contains(Sent<UnitState>(from), s => s.id == id && s.softtarget == live.id);
	}

	[Fact]
	public void UnitCollectingACrateGetsItsCommand()
	{
		StartBattle();
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(Collectible)) != null, 20f));
		Collectible crate = (Collectible)UnityEngine.Object.FindObjectOfType(typeof(Collectible));
		// With seed 7 the first crate holds Rapid Fire.
		Assert.Equal(6, crate.definition.id);
		BaseUnit unit = Deploy(me, "Infantry", crate.transform.position.x, crate.transform.position.z - 10);
		Assert.True(EngineHost.RunUntil(() => crate == null, 5f));
		EngineHost.RunFrames(3);
		Assert.Equal(2 * unit.unitDefinition.rofrateoffirepersecond, unit.rofrateoffirepersecond);
		Assert.Empty(me.summary.commandsDeployed);
	}

	[Fact]
	public void UnitCrossingTheEnemyLineScoresDoubleAndLeaves()
	{
		StartBattle();
		BaseUnit tank = Deploy(me, "Vehicle", 0, Scenes.BorderDistance - 50);
		Assert.True(EngineHost.RunUntil(() => game.GetUnitById(tank.id) == null, 6f));
		Assert.Equal(2 * tank.unitDefinition.battlepoints, me.summary.battlepoints);
		Assert.Equal(1u, me.summary.enemyLinesCrossed);
		EngineHost.Frame();
		Assert.True(tank == null);
	}

	[Fact]
	public void VehicleLeftToDriveKeepsToItsLaneAndCrossesTheEnemyLine()
	{
		StartBattle();
		// The computer's tank on the middle lane, heading south: its turned spawn rotation is a hair off
		// the lane, which the lane-keeping torque must not build up into turning.
		BaseUnit tank = Deploy(bot, "Vehicle", 0, 200);
		double worst = 0;
		EngineHost.RunUntil(delegate {
			if (game.GetUnitById(tank.id) == null) return true;
			Vector3 f = tank.transform.forward;
			worst = Math.Max(worst, Math.Abs(Math.Atan2(f.x, -f.z)) * 180 / Math.PI);
			return false;
		}, 40f);
		Assert.InRange(worst, 0, 3);
		Assert.Equal(1u, bot.summary.enemyLinesCrossed);
	}

	[Fact]
	public void DestroyedUnitScoresForTheOtherSide()
	{
		StartBattle();
		BaseUnit squad = Deploy(me, "Infantry", -250, -40);
		Deploy(bot, "Vehicle", -250, 40);
		squad.health = 5;
		Assert.True(EngineHost.RunUntil(() => game.GetUnitById(squad.id) == null, 10f));
		Assert.Equal(squad.unitDefinition.battlepoints, bot.summary.battlepoints);
		Assert.Equal(1u, bot.summary.unitsDestroyed[squad.unitDefinition.id]);
		Assert.Equal(0u, me.summary.battlepoints);
		EngineHost.RunSeconds(9f);
		Assert.False(squad == null);
		EngineHost.RunSeconds(1.5f);
		Assert.True(squad == null);
	}

	[Fact]
	public void InGameMenuPausesTheBattleUntilItIsClosed()
	{
		StartBattle();
		BaseUnit unit = Deploy(me, "Vehicle", 0, -200);
		EngineHost.RunSeconds(2f);
		Tap("InGameMenu/Holder/StartMenuButton");
		int turn = loop.turn;
		Vector3 at = unit.transform.position;
		EngineHost.RunSeconds(3f);
		Assert.Equal(turn, loop.turn);
		Assert.Equal(at.z, unit.transform.position.z);
		Tap("InGameMenu/Holder/StartMenuButton");
		EngineHost.RunSeconds(1.5f);
		Assert.True(loop.turn > turn);
		Assert.True(unit.transform.position.z > at.z + 5f);
	}

	[Fact]
	public void ReachingTheTargetEndsTheBattleWithGameOverAndLoadsTheSummary()
	{
		StartBattle();
		int from = loop.turn;
		me.summary.battlepoints = match.CurrentMapDefinition.battlepoints;
		Assert.True(EngineHost.RunUntil(() => game.gameState == GameController.GameState.Over, 1f));
		Assert.Contains(Sent<GameOver>(from), g => g.player == me.data.id);
		Assert.Contains(Sent<GameOver>(from), g => g.player == bot.data.id);
		Assert.NotNull(GameObject.Find("VictoryTexts"));
		Assert.Null(GameObject.Find("DefeatTexts"));
		Assert.False(hud.gameObject.activeInHierarchy);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Summary", 8f));
	}

	[Fact]
	public void ComputerDeploysAgainstAThreatToItsSide()
	{
		StartBattle(true);
		// At the back of its lane it is no threat yet. Here and up the lane it is 190 or more from the middle, so no air
		// strike is spent on it first.
		BaseUnit tank = Deploy(me, "Vehicle", 220, -300);
		Func<float> rank = () => (float)typeof(ComputerPlayerAI).GetMethod("RankThreatening", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(GameObject.Find("/BotAI").GetComponent<ComputerPlayerAI>(), new object[] { tank });
		float atTheBack = rank();
		EngineHost.RunFrames(20);
		Assert.True(atTheBack < 47f && !new List<BaseUnit>(game.GetUnits()).Exists(u => u.playerData == bot.data));
		// Up its lane near the computer's side it rises over the computer's defend threshold of 47.
		tank.transform.position = new Vector3(220, tank.transform.position.y, 200);
		Assert.True(rank() >= 47f);
		Assert.True(EngineHost.RunUntil(() => new List<BaseUnit>(game.GetUnits()).Exists(u => u.playerData == bot.data), 4f));
		BaseUnit answer = new List<BaseUnit>(game.GetUnits()).Find(u => u.playerData == bot.data);
		Assert.InRange(answer.transform.position.x, 160, 240);
		Assert.InRange(answer.transform.position.z, 250, 350);
	}

	[Fact]
	public void CamerasKeepTheirPictureUndistortedOnATallScreen()
	{
		// A 640 x 1136 phone screen, which the host sets.
		typeof(Screen).GetProperty("width").GetSetMethod(true).Invoke(null, new object[] { 640 });
		typeof(Screen).GetProperty("height").GetSetMethod(true).Invoke(null, new object[] { 1136 });
		Camera shaken = new GameObject("Shaken").AddComponent<Camera>(), flipped = new GameObject("Flipped").AddComponent<Camera>();
		shaken.gameObject.AddComponent<CameraShake>();
		flipped.gameObject.AddComponent<FlipCamera>();
		EngineHost.Frame();
		foreach (Camera camera in new[] { shaken, flipped })
		{
			Matrix4x4 projection = camera.projectionMatrix;
			Assert.Equal(camera.pixelRect.width / camera.pixelRect.height, projection.m11 / projection.m00, 3);
		}
	}
}
