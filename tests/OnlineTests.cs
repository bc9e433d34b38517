using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The online duel and the Google Play screens, on the Google Play stand-in; the host plays the other device.
public class OnlineTests : EngineTest
{
	static void Press(GameObject go)
	{
		Assert.True(UICamera.Tap(go));
		EngineHost.Frame();
	}

	// The scene is built at the end of the first frame and started in the next.
	static void Open(string scene)
	{
		Load(scene);
		EngineHost.Frame();
	}

	static void Press(Component view, string path)
	{
		Transform t = view.transform.Find(path);
		Assert.NotNull(t);
		Press(t.gameObject);
	}

	static GameObject Row(Component view, string list, int index)
	{
		return view.transform.Find(list).GetChild(index).gameObject;
	}

	static string Label(Component view, string path)
	{
		return view.transform.Find(path).GetComponent<UILabel>().text;
	}

	// The view once it is shown and started, and the rows it made too.
	static T Shown<T>() where T : Component
	{
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType(typeof(T)) != null, 2f), typeof(T).Name + " not shown");
		EngineHost.RunFrames(2);
		return (T)Object.FindObjectOfType(typeof(T));
	}

	static PlayerStatistics Statistics(string nation)
	{
		PlayerStatistics statistics = new PlayerStatistics(new NationDefinition { nation = nation });
		statistics.load();
		return statistics;
	}

	// Online signs in and shows the sides; the nation (0 GE, 1 US) is taken and the army view shown.
	static OnlineSelectUnits ToArmy(int nation)
	{
		Open("Online");
		OnlineSelectSides sides = Shown<OnlineSelectSides>();
		Press(Row(sides, "NationScrollPanel/List", nation));
		Press(sides, "DoneButton");
		return Shown<OnlineSelectUnits>();
	}

	static GooglePlayGameServicesComm Comm()
	{
		return (GooglePlayGameServicesComm)Object.FindObjectOfType(typeof(GooglePlayGameServicesComm));
	}

	[Fact]
	public void GooglePlayButtonSignsInAndHidesItself()
	{
		Open("FirstMenu");
		GameObject button = GameObject.Find("Menu/GooglePlayButton");
		Press(button);
		Assert.True(PlayGameServices.isSignedIn());
		Assert.False(button.activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void FailedSignInShowsTheButtonAgainAndSendsOnlineBackToTheMenu()
	{
		PlayGameServices.HostFailSignIn = true;
		Open("FirstMenu");
		GameObject button = GameObject.Find("Menu/GooglePlayButton");
		Press(button);
		Assert.True(button.activeSelf);

		Load("Online");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "GameMenu", 2f));
		Assert.False(PlayGameServices.isSignedIn());
	}

	[Fact]
	public void OnlineDuelTakesASideAndAnArmyAndStartsAQuickMatch()
	{
		PlayerStatistics us = Statistics("US");
		us.battlepoints = 55;
		us.save();
		GPGMultiplayer.HostAddPeer("p_rival", "Rival");
		OnlineSelectUnits units = ToArmy(1);
		Assert.Equal("55", Label(units, "Cover/BP Amount"));
		// Rows: the US units 10 to 14, then the commands. A pick takes two taps: the first shows the details.
		foreach (int row in new[] { 0, 0, 3, 3, 5, 5 }) Press(Row(units, "UnitScrollPanel/List", row));
		Assert.Equal("3 / 10", Label(units, "Cover/Selected Amount"));
		Press(units, "Cover/DoneButton");
		Press(Shown<OnlinePopup>(), "QuickMatchButton");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelInitialize", 2f));

		LocalPlayerSetup player = ((MatchSetup)Object.FindObjectOfType(typeof(MatchSetup))).localPlayers[0];
		Assert.Equal("p_local", player.uniqueId);
		Assert.Equal("US", player.nation.nation);
		Assert.Equal(new ushort[] { 10, 13 }, player.units.ConvertAll(u => u.id));
		Assert.Equal(new ushort[] { 0 }, player.commands.ConvertAll(c => c.id));
		GooglePlayGameServicesComm comm = Comm();
		Assert.Equal(new byte[] { 0 }, comm.getLocalPlayerIds());
		Assert.Equal(1, comm.getPlayerId("p_rival"));
		Assert.Equal("Rival", comm.getPlayerName(1));
		// The rival's game-over packet reaches its turn as a GameOver.
		GPGMultiplayer.HostDeliver("p_rival", ByteUtils.StructToBytes(new GameOver { header = PacketType.GameOver, player = 1, turn = 1000 }));
		EngineHost.Frame();
		Assert.IsType<GameOver>(comm.getTurn(1000).commands[0]);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void MatchmakingCanBeCancelledAndAnInvitationFromTheInboxStartsTheMatch()
	{
		OnlineSelectUnits units = ToArmy(0);
		Press(Row(units, "UnitScrollPanel/List", 0));
		Press(Row(units, "UnitScrollPanel/List", 0));
		Press(units, "Cover/DoneButton");
		// With the inbox empty, or no friend to invite, the route popup comes back; a quick match with nobody
		// waiting is cancelled.
		Press(Shown<OnlinePopup>(), "ShowInvitesButton");
		Press(Shown<OnlinePopup>(), "InviteFriendButton");
		Press(Shown<OnlinePopup>(), "QuickMatchButton");
		EngineHost.RunFrames(3);
		Press(Shown<OnlineFindingMatch>(), "Button");
		units = Shown<OnlineSelectUnits>();
		Assert.Equal("1 / 10", Label(units, "Cover/Selected Amount"));

		Press(units, "Cover/DoneButton");
		GPGMultiplayer.HostInvite("p_friend", "Friend");
		Press(Shown<OnlinePopup>(), "ShowInvitesButton");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelInitialize", 2f));
		Assert.Equal(0, Comm().getPlayerId("p_friend"));
		Assert.Equal(new byte[] { 1 }, Comm().getLocalPlayerIds());
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void LockedUnitIsRefusedInTheArmy()
	{
		OnlineSelectUnits units = ToArmy(1);
		// The US flamethrower (14) comes with achievement1.
		GameObject flamethrower = Row(units, "UnitScrollPanel/List", 4);
		Assert.True(flamethrower.GetComponent<OnlineSelector>().Locked);
		Assert.True(flamethrower.transform.Find("Lock").gameObject.activeSelf);
		Press(flamethrower);
		Press(flamethrower);
		Assert.Equal("0 / 10", Label(units, "Cover/Selected Amount"));
		Assert.Equal("To unlock gain 70BP's", Label(units, "UnitDataView(Clone)/Description"));
		Press(units, "Cover/DoneButton");
		EngineHost.RunFrames(2);
		Assert.Null(Object.FindObjectOfType(typeof(OnlineFindingMatch)));
		Assert.False(Row(units, "UnitScrollPanel/List", 0).GetComponent<OnlineSelector>().Locked);
	}

	[Fact]
	public void RankingsListTheBoardWithThePlayersOwnRank()
	{
		PlayGameServices.HostAddScore("CgkI6qbAhOwWEAIQNQ", "player1", "Player", 800);
		Open("Others");
		OthersRankings rankings = Shown<OthersRankings>();
		EngineHost.RunFrames(2);
		Assert.True(PlayGameServices.isSignedIn());
		Transform list = rankings.transform.Find("RankingsPanel/List");
		Assert.Equal(3, list.childCount);
		Assert.Equal("Sgt. Baker", list.GetChild(0).Find("Name").GetComponent<UILabel>().text);
		Assert.Equal("800", list.GetChild(1).Find("Score").GetComponent<UILabel>().text);
		Assert.Equal("Player", Label(rankings, "Cover/Player Name"));
		Assert.Equal("2", Label(rankings, "Cover/Player Rank Number"));
		Assert.Equal("800", Label(rankings, "Cover/Player Score Amount"));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void StatisticsShowWhatWasSavedPerNationAndInTotal()
	{
		PlayerStatistics ge = Statistics("GE"), us = Statistics("US");
		ge.battlepoints = 120; ge.battles = 3; ge.wins = 2; ge.losses = 1; ge.timeplayed = 5400;
		ge.unitsDestroyed[13] = 4; ge.unitsDestroyed[10] = 2; ge.commandsDeployed[2] = 5;
		us.battlepoints = 30; us.battles = 1; us.losses = 1; us.timeplayed = 600;
		// Both sides may play the same nation, so the US file can hold a US unit that the German one holds too.
		us.unitsDestroyed[0] = 1; us.unitsDestroyed[13] = 1; us.commandsDeployed[3] = 2;
		ge.save();
		us.save();
		Open("Others");
		Press(Shown<OthersRankings>(), "Cover/statisticsbutton");
		OthersStatistics stats = Shown<OthersStatistics>();
		// Infantry counts the US infantry's 1 BP five times; tanks the two US tanks and the German one at 3 BP.
		Assert.Equal(new[] { "150", "4", "2", "2", "01h 40min", "5", "9", "7" }, Figures(stats));
		Transform rows = stats.transform.Find("StatsPanel/List");
		Assert.Equal(5, rows.childCount);
		Assert.Equal("5", Label(rows.GetChild(0), "Amount"));

		Press(stats, "gebutton");
		Assert.Equal("German Summary", Label(stats, "Summary Type Label"));
		Assert.Equal(new[] { "120", "3", "2", "1", "01h 30min", "4", "6", "5" }, Figures(stats));
		Assert.Equal(3, stats.transform.Find("StatsPanel/List").childCount);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ScreensLeftBeforeSignInDoNotHearALaterSignIn()
	{
		PlayGameServices.HostFailSignIn = true;
		Open("Others");
		OthersRankings rankings = Shown<OthersRankings>();
		UILabel rankingsName = rankings.transform.Find("Cover/Player Name").GetComponent<UILabel>();
		Press(rankings, "Cover/statisticsbutton");
		OthersStatistics stats = Shown<OthersStatistics>();
		UILabel statsName = stats.transform.Find("Player Name").GetComponent<UILabel>();
		Press(stats, "archivebutton");
		OthersArchive archive = Shown<OthersArchive>();
		UILabel archiveName = archive.transform.Find("Player Name").GetComponent<UILabel>();
		Press(archive, "menubutton");
		EngineHost.RunFrames(2);

		PlayGameServices.HostFailSignIn = false;
		Press(GameObject.Find("Menu/GooglePlayButton"));
		EngineHost.RunFrames(2);
		Assert.True(PlayGameServices.isSignedIn());
		Assert.All(new[] { rankingsName, statsName, archiveName }, label => Assert.NotEqual("Player", label.text));
		Assert.Null(EngineHost.LastException);
	}

	static string[] Figures(OthersStatistics stats)
	{
		return Array.ConvertAll(new[] { "Player Score Amount", "Battles Amount", "Victories Amount", "Defeats Amount", "Time Amount",
			"Infantry Amount", "Tanks Amount", "Commands Amount" }, path => Label(stats, path));
	}

	[Fact]
	public void ArchiveListsAchievementsAndTheirUnlocksWithFilters()
	{
		PlayGameServices.authenticate();
		// achievement21 brings the commands 9 and 11.
		PlayGameServices.unlockAchievement("gpg21", false);
		Open("Others");
		Press(Shown<OthersRankings>(), "Cover/archivebutton");
		OthersArchive archive = Shown<OthersArchive>();
		Transform list = archive.transform.Find("ArchivePanel/List");
		// 53 achievements, then the units 14 and 4 and the commands 9 and 11 they bring.
		Assert.Equal(57, list.childCount);
		Assert.Equal("1/53", Label(archive, "Player Achievement Number"));
		Assert.Equal("0/2", Label(archive, "Player Units Number"));
		Assert.Equal("2/2", Label(archive, "Player Commands Number"));

		Press(archive, "sort units button");
		Assert.Equal("UNITS", Label(archive, "listtitle"));
		Assert.Equal(2, list.childCount);
		Assert.True(list.GetChild(0).Find("Icon Holder/Lock").gameObject.activeSelf);
		Assert.Equal("Earn 70 BP online as US.", Label(list.GetChild(0), "Price"));

		Press(archive, "sort commands button");
		Assert.Equal("2/2", Label(archive, "Total Amount Number"));
		Assert.False(list.GetChild(1).Find("Icon Holder/Lock").gameObject.activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	// The other device, as the stand-in's host sees it: it hears what the game sends and answers with the
	// game's own packets as player 1 (GE). Its packets for the match go out with its next Done, for two turns on.
	class Peer
	{
		readonly string id;
		readonly List<KeyValuePair<int, Func<int, byte[]>>> plays = new List<KeyValuePair<int, Func<int, byte[]>>>();
		public readonly List<PacketType> heard = new List<PacketType>();

		public Peer(string id, string name)
		{
			this.id = id;
			GPGMultiplayer.HostAddPeer(id, name);
			GPGMultiplayer.HostMessageSent += Hear;
		}

		// A packet made for its turn, sent with the first Done for a turn from afterTurn on.
		public void Play(int afterTurn, Func<int, byte[]> packet)
		{
			plays.Add(new KeyValuePair<int, Func<int, byte[]>>(afterTurn, packet));
		}

		void Hear(string to, byte[] data, bool reliable)
		{
			PacketType type = (PacketType)data[0];
			heard.Add(type);
			if (type == PacketType.Ping)
			{
				data[0] = (byte)PacketType.Pong;
				Send(data);
			}
			else if (type == PacketType.PlayerSelections)
			{
				Send(new PlayerSelections { header = PacketType.PlayerSelections, player = 1, nation = 0, unitCount = 2,
					units = new ushort[] { 0, 1, 0, 0, 0, 0, 0, 0, 0, 0 }, commandCount = 0, commands = new ushort[10], randomSeed = 4321 }.Serialize());
			}
			else if (type == PacketType.Ready || type == PacketType.GameOver)
			{
				Ready ready = ByteUtils.ByteArrayToStructure<Ready>(data);
				ready.player = 1;
				Send(ByteUtils.StructToBytes(ready));
			}
			else if (type == PacketType.Done)
			{
				Done done = ByteUtils.ByteArrayToStructure<Done>(data);
				foreach (KeyValuePair<int, Func<int, byte[]>> play in plays.ToArray())
					if (play.Key <= done.turn)
					{
						Send(play.Value(done.turn + 2));
						plays.Remove(play);
					}
				done.player = 1;
				done.ping = 60;
				Send(ByteUtils.StructToBytes(done));
			}
		}

		void Send(byte[] data)
		{
			GPGMultiplayer.HostDeliver(id, data);
		}
	}

	// A US army of a tank and infantry against the peer, up to the running battle.
	static void ToBattle()
	{
		// The player answered GameMenu's tutorial question before.
		PlayerPrefs.SetInt("Tutorial", 1);
		OnlineSelectUnits units = ToArmy(1);
		foreach (int row in new[] { 0, 0, 3, 3 }) Press(Row(units, "UnitScrollPanel/List", row));
		Press(units, "Cover/DoneButton");
		Press(Shown<OnlinePopup>(), "QuickMatchButton");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelInitialize", 2f));
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType(typeof(GameController)) != null
			&& ((GameController)Object.FindObjectOfType(typeof(GameController))).gameState == GameController.GameState.Running, 10f));
	}

	[Fact]
	public void OnlineBattleWonOverThePeerIsSavedScoredAndRewarded()
	{
		Peer peer = new Peer("p_rival", "Rival");
		// Nine GE flame tanks (4 BP) are dropped, and lost on the peer's side once the battle is under way:
		// 36 BP for the player.
		for (ushort k = 0; k < 9; k++)
		{
			ushort unit = (ushort)(32767 + k);
			short x = (short)((k * 40 - 160) * 64);
			peer.Play(0, turn => ByteUtils.StructToBytes(new CmdUnitDrop { header = PacketType.CmdUnitDrop, player = 1, turn = turn, id = unit, type = 1, wx = x, wz = -300 * 64 }));
		}
		ToBattle();
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType(typeof(LoadingView)) == null, 12f));
		for (ushort k = 0; k < 9; k++)
		{
			ushort unit = (ushort)(32767 + k);
			peer.Play(0, turn => ByteUtils.StructToBytes(new Destroyed { header = PacketType.Destroyed, player = 1, turn = turn, id = unit }));
		}
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Summary", 10f));
		OnlineSummary summary = Shown<OnlineSummary>();
		Assert.Contains(PacketType.GameOver, peer.heard);

		Assert.Equal("Victory", Label(summary, "Outcome Label"));
		Assert.Equal("72", Label(summary, "Player1/BattlepointsLabel"));
		Assert.Equal("Rival", Label(summary, "Player2/playerNameLabel"));
		Assert.Equal("0", Label(summary, "Player2/BattlepointsLabel"));
		PlayerStatistics us = Statistics("US");
		Assert.Equal(new uint[] { 72, 1, 1, 0, 9 }, new[] { us.battlepoints, us.battles, us.wins, us.losses, us.unitsDestroyed[1] });

		List<GPGScore> scores = null;
		GPGManager.loadScoresSucceededEvent += loaded => scores = loaded;
		PlayGameServices.loadScoresForLeaderboard("CgkI6qbAhOwWEAIQNQ", GPGLeaderboardTimeScope.AllTime, false, false);
		EngineHost.Frame();
		Assert.Equal("72", scores.Find(s => s.playerId == "player1").formattedScore);

		// New: any battle (44), an online battle (46) and US rank 1 (70 BP), which brings the US flamethrower.
		Transform unlocks = summary.transform.Find("UnlockScrollPanel/List");
		Assert.Equal(new[] { "Achievement Icons/achievement44", "Achievement Icons/achievement46", "Achievement Icons/achievement1", "Unit Icons/us_flamethrower" },
			Array.ConvertAll(unlocks.GetComponentsInChildren<UISprite>(), s => s.spriteName));
		Dictionary<string, GPGAchievementMetadata> gpg = Achievements();
		Assert.Equal(AchievementState.Unlocked, gpg["gpg1"].state);
		Assert.Equal(AchievementState.Revealed, gpg["gpg2"].state);
		// Battles (1 of 10) and German vehicles destroyed (9 of 100) count up.
		Assert.Equal(1, gpg["gpg52"].completedSteps);
		Assert.Equal(9, gpg["gpg66"].completedSteps);

		Press(summary, "Footer/againbutton");
		Shown<OnlineSelectSides>();
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void PeerLeavingMidMatchEndsItAsACommunicationFailure()
	{
		new Peer("p_rival", "Rival");
		ToBattle();
		EngineHost.RunSeconds(1f);
		// The peer leaves while the loading view is still up.
		Assert.NotNull(Object.FindObjectOfType(typeof(LoadingView)));
		GPGMultiplayer.HostPeerLeaves("p_rival");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Summary", 2f));
		OnlineSummary summary = Shown<OnlineSummary>();
		Assert.False(summary.transform.Find("Outcome Label").gameObject.activeSelf);
		PlayerStatistics us = Statistics("US");
		Assert.Equal(new uint[] { 1, 0, 0 }, new[] { us.battles, us.wins, us.losses });
		// The summary stays, with its buttons, after the loading view's time is over.
		EngineHost.RunSeconds(10f);
		Assert.True(summary != null && summary.transform.Find("Footer/againbutton").gameObject.activeInHierarchy);
		Assert.Null(EngineHost.LastException);
	}

	// What a finished match leaves for the Summary scene (GameLoop's MatchData): player 0 (GE) won with 40 BP.
	static Player Finished(GameMode mode)
	{
		MatchData match = new GameObject("MatchData").AddComponent<MatchData>();
		match.gameMode = mode;
		match.UnitDefinitions = DataTests.Units();
		match.CommandDefinitions = DataTests.Commands();
		match.NationDefinitions = DataTests.Nations();
		match.CurrentMapDefinition = DataTests.Maps()[0];
		match.Players = new Player[2];
		for (byte id = 0; id < 2; id++)
			match.Players[id] = new Player { data = new PlayerData { id = id, nation = match.NationDefinitions[id] }, isLocal = true, name = "Player" + (id + 1) };
		match.Players[0].summary.battlepoints = 40;
		Load("Summary");
		return match.Players[0];
	}

	static Dictionary<string, GPGAchievementMetadata> Achievements()
	{
		Dictionary<string, GPGAchievementMetadata> gpg = new Dictionary<string, GPGAchievementMetadata>();
		foreach (GPGAchievementMetadata a in PlayGameServices.getAllAchievementMetadata()) gpg[a.achievementId] = a;
		return gpg;
	}

	[Fact]
	public void AchievementsUnlockAndCountUpAfterTheDuelAndCampaignSummaries()
	{
		PlayGameServices.authenticate();
		// An online duel was played before.
		PlayGameServices.unlockAchievement("gpg46", false);
		Finished(GameMode.SameDevice);
		Shown<DuelSummary>();
		Dictionary<string, GPGAchievementMetadata> gpg = Achievements();
		Assert.Equal(AchievementState.Unlocked, gpg["gpg44"].state);
		Assert.Equal(AchievementState.Unlocked, gpg["gpg47"].state);
		// Duels played: a tenth of a percent of 48, a hundredth of 49.
		Assert.Equal(1, gpg["gpg48"].completedSteps);
		Assert.Equal(1, gpg["gpg49"].completedSteps);

		// The GE campaign's first map won, with five air strikes: its unit and command, then the campaign (45)
		// and the air strikes (63) are new; GE's campaign is at 1 of 16.
		Object.Destroy(Object.FindObjectOfType(typeof(MatchData)));
		PlayerPrefs.SetInt("CampaignSide", 0);
		Finished(GameMode.SingleCampaign).summary.commandsDeployed[2] = 5;
		SingleSummary summary = Shown<SingleSummary>();
		Assert.Equal(new[] { "Unit Icons/ge_flametank", "Command Icons/rapidfire", "Achievement Icons/achievement45", "Achievement Icons/achievement63" },
			Array.ConvertAll(summary.transform.Find("UnlockScrollPanel/List").GetComponentsInChildren<UISprite>(), s => s.spriteName));
		gpg = Achievements();
		Assert.Equal(1, gpg["gpg43"].completedSteps);
		Assert.Equal(0, gpg["gpg42"].completedSteps);
		Assert.Equal(AchievementState.Revealed, gpg["gpg50"].state);

		// The next summary finds all three modes done (50).
		Object.Destroy(Object.FindObjectOfType(typeof(MatchData)));
		Finished(GameMode.SameDevice);
		Shown<DuelSummary>();
		gpg = Achievements();
		Assert.Equal(AchievementState.Unlocked, gpg["gpg50"].state);
		Assert.Equal(2, gpg["gpg48"].completedSteps);
		Assert.Null(EngineHost.LastException);
	}
}
