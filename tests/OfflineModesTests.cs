/*
 * Plays the offline modes through their selection views, tapping entries by path under each view
 * and reading labels and the MatchSetup that reaches LevelInitialize. FromGameMenu opens a mode
 * with the tutorial prompt already answered, Shown waits for a view and lets it settle, Press taps
 * a path or one child of it and runs a frame, and Started waits for the battle scene and returns
 * the setup. PlaySingle, PlayCampaign, PlayDuel, DuelSides and ToSingleUnits chain these into full
 * paths, and Finish writes a winning score into a running match so the summary views can be
 * checked against known figures.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The offline modes from GameMenu's buttons through their views to the started match, the checks their
// views make on the way, the tutorial, and each mode's summary view after the battle's end.
public class OfflineModesTests : EngineTest
{
	[Fact]
	public void SingleBattleStartsOnTheChosenSideAndMapWithTheBotMirroringThePicks()
	{
		MatchSetup setup = PlaySingle();
		Assert.Equal(GameMode.Single, setup.gameMode);
		Assert.Equal("map16", setup.Map.map);
		// The hard difficulty chosen in PlaySingle is stored in PlayerPrefs.
		Assert.True(PlayerPrefs.HasKey("hardSingle"));
		LocalPlayerSetup player = setup.localPlayers.Single(), bot = setup.localBots.Single();
		Assert.Equal("GE", player.nation.nation);
		Assert.Equal("US", bot.nation.nation);
		Assert.Equal(new ushort[] { 2 }, player.units.Select(u => u.id));
		// Neither swap table changes a bunker or First Aid, so the bot gets their US counterparts.
		Assert.Equal(new ushort[] { 12 }, bot.units.Select(u => u.id));
		Assert.Equal(new ushort[] { 3 }, bot.commands.Select(c => c.id));
		// Players register with the communication object in order, the human first and the bot
		// after as ZBot1.
		AssertRegistered("Player1", "ZBot1");
	}

	[Fact]
	public void EachBotMirrorsThePicksInItsOwnNation()
	{
		SingleBattleSelectUnits units = ToSingleUnits();
		MatchSetup setup = (MatchSetup)Object.FindObjectOfType(typeof(MatchSetup));
		// A second bot, of the player's nation (US), beside the GE bot.
		LocalPlayerSetup second = new LocalPlayerSetup("ZBot2");
		second.nation = setup.localPlayers[0].nation;
		setup.localBots.Add(second);
		// The US tank and infantry.
		foreach (int entry in new[] { 0, 0, 3, 3 }) Press(units, "UnitScrollPanel/List", entry);
		// Done copies the picks into every bot by its own nation, so the GE bot and the added US
		// bot get different ids for the same two picks.
		Press(units, "Cover/DoneButton");
		Assert.Equal(new ushort[] { 0, 3 }, setup.localBots[0].units.Select(u => u.id));
		Assert.Equal(new ushort[] { 10, 13 }, second.units.Select(u => u.id));
	}

	[Fact]
	public void QuickPlayGivesBothSidesTheRandomMapsArmies()
	{
		// A fixed seed makes quick play's random choices repeatable; with seed 7 they give map1
		// with the player on US.
		UnityEngine.Random.generator = new System.Random(7);
		Load("QuickPlay");
		MatchSetup setup = Started();
		Assert.Equal(GameMode.Single, setup.gameMode);
		Assert.Equal("map1", setup.Map.map);
		LocalPlayerSetup player = setup.localPlayers.Single(), bot = setup.localBots.Single();
		Assert.Equal("US", player.nation.nation);
		Assert.Equal("GE", bot.nation.nation);
		Assert.Equal(setup.Map.unitsus, player.units.Select(u => u.id));
		Assert.Equal(setup.Map.commandsus, player.commands.Select(c => c.id));
		// The bot gets the map's easy army of its side.
		Assert.Equal(setup.Map.enemyge, bot.units.Select(u => u.id));
		Assert.Equal(setup.Map.enemycommandsge, bot.commands.Select(c => c.id));
		AssertRegistered("Player1", "ZBot1");
	}

	[Fact]
	public void NewCampaignOverASavedOneAsksFirstThenStartsTheFirstMapAgainstTheHardEnemy()
	{
		// A saved campaign, GE side with map1 reached, makes New campaign ask first, so GameMenu
		// stays loaded.
		PlayerPrefs.SetInt("CampaignSide", 0);
		PlayerPrefs.SetString("CampaignMap", "map1");
		FromGameMenu("Newcampaignbutton", "GameMenu");
		EngineHost.Frame();
		AlarmPopup popup = (AlarmPopup)Object.FindObjectOfType(typeof(AlarmPopup));
		Assert.True(NGUITools.GetActive(popup.gameObject));
		// Yes starts the campaign only: the tutorial prompt's handler does not run.
		Assert.DoesNotContain("TutorialPopup", Log(() => Press(popup, "YesButton")));
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "SingleCampaign", 2f));
		// Yes clears the saved map, so the new campaign starts again from its first map.
		Assert.False(PlayerPrefs.HasKey("CampaignMap"));

		SingleSelectSides sides = Shown<SingleSelectSides>();
		// Hard difficulty and the second nation; the chosen side is stored as CampaignSide 1 as
		// soon as done is pressed.
		Press(sides, "Difficulty/hardbutton");
		Press(sides, "NationScrollPanel/List", 1);
		Press(sides, "donebutton");
		Assert.Equal(1, PlayerPrefs.GetInt("CampaignSide"));
		MatchSetup setup = PlayCampaign();
		Assert.Equal(GameMode.SingleCampaign, setup.gameMode);
		Assert.Equal("map1", setup.Map.map);
		Assert.Equal("US", setup.localPlayers[0].nation.nation);
		// The campaign's first map gives the player four fixed units, while the bot gets the map's
		// hard GE army and commands.
		Assert.Equal(new ushort[] { 10, 12, 13, 14 }, setup.localPlayers[0].units.Select(u => u.id));
		Assert.Equal(setup.Map.enemyhardge, setup.localBots[0].units.Select(u => u.id));
		Assert.Equal(setup.Map.enemycommandshardge, setup.localBots[0].commands.Select(c => c.id));
		AssertRegistered("Player1", "ZBot1");
	}

	[Fact]
	public void SameDeviceDuelStartsWhenBothPlayersAreReadyOnEachView()
	{
		MatchSetup setup = PlayDuel();
		Assert.Equal(GameMode.SameDevice, setup.gameMode);
		Assert.Equal("map1", setup.Map.map);
		Assert.Empty(setup.localBots);
		Assert.Equal(new[] { "GE", "US" }, setup.localPlayers.Select(p => p.nation.nation));
		foreach (LocalPlayerSetup player in setup.localPlayers)
		{
			// Automatic picks fill ten slots per player across units and commands, with every unit
			// of the player's own nation.
			Assert.Equal(10, player.units.Count + player.commands.Count);
			Assert.All(player.units, u => Assert.Equal(player.nation.nation, u.nation));
		}
		AssertRegistered("Player1", "Player2");
	}

	[Fact]
	public async Task DuelAutomaticPicksEndWhenFewerThanTenAreOffered()
	{
		// No commands: each side offers only its five units.
		((GameObject)Resources.Load("DuelSelectUnits")).GetComponent<DuelSelectUnits>().commandDefinitionJson = new TextAsset("[]");
		DuelSides(0, 1);
		DuelSelectBattle battle = Shown<DuelSelectBattle>();
		Press(battle, "Player1/Over/Checkbox");
		Press(battle, "Player2/Over/Checkbox");
		DuelSelectUnits units = Shown<DuelSelectUnits>();
		// The press runs on another task so that a selection loop that never ends trips the
		// ten-second timeout instead of hanging the test.
		Task press = Task.Run(() => Press(units, "Player1/Cover/Automatic Selection Button"));
		// WhenAny returns the press task only when it finished before the delay.
		Assert.True(press == await Task.WhenAny(press, Task.Delay(10000)), "automatic selection does not end");
		await press;
		// Only the five units were offered, so automatic selection stops at 5 of 10.
		Assert.Equal("5 / 10", Label(units, "Player1/Cover/Selected Amount"));
	}

	[Fact]
	public void TutorialFromTheFirstRunPromptAdvancesOnTheAskedUnitAndCommandAndSkipCloses()
	{
		// No Tutorial key here, so Single battle shows the first-run prompt and the key is written
		// as it appears.
		Load("GameMenu");
		EngineHost.Frame();
		Assert.True(UICamera.Tap(GameObject.Find("Singlebattlebutton")));
		EngineHost.Frame();
		Assert.True(PlayerPrefs.HasKey("Tutorial"));
		Press((AlarmPopup)Object.FindObjectOfType(typeof(AlarmPopup)), "YesButton");
		// Yes starts the tutorial on map1 as US, and the Tutorial key is removed while it runs.
		MatchSetup setup = Started();
		Assert.Equal("map1", setup.Map.map);
		Assert.Equal("US", setup.localPlayers[0].nation.nation);
		Assert.False(PlayerPrefs.HasKey("Tutorial"));

		Assert.True(Program.WaitForBattle(30f));
		Tutorial tutorial = (Tutorial)Object.FindObjectOfType(typeof(Tutorial));
		UIPlayerHUD hud = (UIPlayerHUD)Match().Players[0].HUD;
		// Dropping unit 13 from the HUD menu at this HUD point must move the tutorial to its
		// second step within three seconds.
		Assert.True(Program.Drop(hud.menu.GetComponentsInChildren<UIMenuItemUnit>().First(i => i.unitDefinition.id == 13), new Vector2(0, 470)));
		Assert.True(EngineHost.RunUntil(() => tutorial.state == Tutorial.State.Step2, 3f));
		EngineHost.RunSeconds(3f);
		// After three more seconds the player's placed unit is on the field, and command 0 is
		// dropped on its HUD position to reach step three.
		BaseUnit unit = Program.Game().GetUnits().First(u => u.playerData.id == 0);
		UIMenuItemCommand charge = hud.menu.GetComponentsInChildren<UIMenuItemCommand>().First(i => i.commandDefinition.id == 0);
		Assert.True(Program.Drop(charge, Program.HudPoint(hud, unit.transform.position)));
		Assert.True(EngineHost.RunUntil(() => tutorial.state == Tutorial.State.Step3, 3f));
		// Skip destroys the tutorial, checked with == because a destroyed Unity object equals
		// null, and writes the Tutorial key back.
		Press(Shown<TutorialView>(), "SkipButton");
		Assert.True(tutorial == null);
		Assert.True(PlayerPrefs.HasKey("Tutorial"));
	}

	[Fact]
	public void SingleBattleSummaryShowsBothSidesFiguresAndLeadsToTheMenu()
	{
		PlaySingle();
		// Player one wins with the figures Finish writes.
		MatchData match = Finish(0);
		SingleBattleSummary view = Shown<SingleBattleSummary>();
		Assert.Equal("Victory", Label(view, "Outcome Label"));
		// The winner shows the map's target, the loser whatever its own summary held.
		Assert.Equal(match.CurrentMapDefinition.battlepoints.ToString(), Label(view, "Player1/BattlepointsLabel"));
		Assert.Equal(match.Players[1].summary.battlepoints.ToString(), Label(view, "Player2/BattlepointsLabel"));
		// Destroyed bunkers, First Aid used, victory locations, lines crossed.
		Assert.Equal(new[] { "2", "1", "3", "1" }, Amounts(view, "SummaryScrollPanel/Player1 List"));
		Press(view, "Footer/menubutton");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "FirstMenu", 2f));
	}

	[Fact]
	public void CampaignWinSavesTheMapShowsItsUnlocksAndDoneLeadsToTheNextBattle()
	{
		// The resumed campaign starts at map1 here.
		PlayerPrefs.SetInt("CampaignSide", 1);
		FromGameMenu("Resumecampaignbutton", "SingleCampaign");
		Assert.Equal("map1", PlayCampaign().Map.map);
		Finish(0);
		SingleSummary view = Shown<SingleSummary>();
		// A win stores the map just won as CampaignMap.
		Assert.Equal("map1", PlayerPrefs.GetString("CampaignMap"));
		Assert.Equal("Victory", Label(view, "Outcome Label"));
		Transform unlocks = view.transform.Find("UnlockScrollPanel/List");
		// The unlock list names one unit and one command by their localized names.
		Assert.Equal(new[] { Localization.Localize("name11"), Localization.Localize("commandname6") },
			unlocks.Cast<Transform>().Select(t => t.Find("Name").GetComponent<UILabel>().text));
		Press(view, "Footer/donebutton");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "SingleCampaign", 2f));
		// Done returns to the campaign view, now counting the second of 16 battles.
		Assert.Equal("2/16", Label(Shown<SingleSelectCampaignBattle>(), "Under/Battle Amount"));
	}

	[Fact]
	public void WinningTheLastCampaignMapShowsTheEndingThenTheGameMenu()
	{
		// GE side with map1 saved makes the resumed campaign go to map16.
		PlayerPrefs.SetInt("CampaignSide", 0);
		PlayerPrefs.SetString("CampaignMap", "map1");
		FromGameMenu("Resumecampaignbutton", "SingleCampaign");
		Assert.Equal("map16", PlayCampaign().Map.map);
		Finish(0);
		Press(Shown<SingleSummary>(), "Footer/donebutton");
		SingleCampaignEnding ending = Shown<SingleCampaignEnding>();
		Assert.NotNull(ending.transform.Find("GermanEnding(Clone)"));
		// The ending plays for 17 seconds of host time while the scene is still Summary, and
		// GameMenu follows within two more.
		EngineHost.RunSeconds(17f);
		Assert.Equal("Summary", Application.loadedLevelName);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "GameMenu", 2f));
	}

	[Fact]
	public void DuelSummaryShowsEachPlayerTheOutcomeFromTheirSide()
	{
		PlayDuel();
		MatchData match = Finish(1);
		// Both players are local humans, each with its own UIPlayerHUD.
		Assert.All(match.Players, p => Assert.True(p.isLocal && !p.bot && p.HUD is UIPlayerHUD));
		DuelSummary view = Shown<DuelSummary>();
		// Player two won, so each player's container shows the outcome from that player's side.
		Assert.Equal("Defeat", Label(view, "Player1Container/Outcome Label"));
		Assert.Equal("Victory", Label(view, "Player2Container/Outcome Label"));
		string target = match.CurrentMapDefinition.battlepoints.ToString();
		Assert.Equal(target, Label(view, "Player1Container/Player2/BattlepointsLabel"));
		Assert.Equal(target, Label(view, "Player2Container/Player1/BattlepointsLabel"));
		Assert.Equal(new[] { "2", "1", "3", "1" }, Amounts(view, "Player2Container/ListScrollPanel/Player1 SummaryGrid"));
		Press(view, "Player2Container/Donebutton");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "FirstMenu", 2f));
	}

	[Fact]
	public void SideDoneIsIgnoredUntilANationIsChosen()
	{
		FromGameMenu("Singlebattlebutton", "Single");
		SingleSelectSides sides = Shown<SingleSelectSides>();
		// Done without a nation does nothing: after five frames no battle view exists and the
		// button stays gray.
		Press(sides, "donebutton");
		EngineHost.RunFrames(5);
		Assert.Null(Object.FindObjectOfType(typeof(SingleSelectBattle)));
		Assert.Equal(Color.gray, sides.transform.Find("donebutton/Background").GetComponent<UISprite>().color);
		Press(sides, "NationScrollPanel/List", 1);
		Press(sides, "donebutton");
		Assert.NotNull(Shown<SingleSelectBattle>());
	}

	[Fact]
	public void DuelBattleReadyBeforeAnyMapIsChosenWaitsForTheMap()
	{
		// Player one takes the second nation this time.
		DuelSides(1, 0);
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType(typeof(DuelSelectBattle)) != null, 2f));
		DuelSelectBattle battle = (DuelSelectBattle)Object.FindObjectOfType(typeof(DuelSelectBattle));
		// The taps come one frame after the view appears, without Shown's settle time.
		EngineHost.Frame();
		// Both are ready while the map list is still loading: the map has no id yet.
		UICamera.Tap(battle.transform.Find("Player1/Over/Checkbox").gameObject);
		UICamera.Tap(battle.transform.Find("Player2/Over/Checkbox").gameObject);
		EngineHost.Frame();
		MatchSetup setup = (MatchSetup)Object.FindObjectOfType(typeof(MatchSetup));
		// The map has no name yet and no units view has appeared after a frame.
		Assert.Null(setup.Map.map);
		Assert.Null(Object.FindObjectOfType(typeof(DuelSelectUnits)));
		// The first map is chosen once the list is there, and with both ready that moves on.
		Assert.NotNull(Shown<DuelSelectUnits>());
		Assert.Equal("map1", setup.Map.map);
	}

	[Fact]
	public void UnitPicksStopAtTenTogether()
	{
		SingleBattleSelectUnits units = ToSingleUnits();
		// Automatic selection fills all ten slots.
		Press(units, "Cover/automaticbutton");
		Assert.Equal("10 / 10", Label(units, "Cover/Selected Amount"));
		Transform list = units.transform.Find("UnitScrollPanel/List");
		// The first entry left unchecked after automatic selection.
		int free = Enumerable.Range(0, list.childCount).First(i => !list.GetChild(i).GetComponent<UICheckbox>().isChecked);
		// Two taps would pick the entry, but with ten already picked it stays unchecked and the
		// count stays the same.
		Press(units, "UnitScrollPanel/List", free);
		Press(units, "UnitScrollPanel/List", free);
		Assert.False(list.GetChild(free).GetComponent<UICheckbox>().isChecked);
		Assert.Equal("10 / 10", Label(units, "Cover/Selected Amount"));
	}

	[Fact]
	public void UnitsDoneWithNoPickDoesNotStart()
	{
		SingleBattleSelectUnits units = ToSingleUnits();
		// Done with nothing picked keeps the units view up and the scene Single for five frames.
		Press(units, "Cover/DoneButton");
		EngineHost.RunFrames(5);
		Assert.Equal("Single", Application.loadedLevelName);
		// Two taps on entry 0 pick one unit, which is enough for done to start the match.
		Press(units, "UnitScrollPanel/List", 0);
		Press(units, "UnitScrollPanel/List", 0);
		Press(units, "Cover/DoneButton");
		Assert.Equal(GameMode.Single, Started().gameMode);
	}

	[Fact]
	public void DuelSidesWaitForTheSecondPlayersReady()
	{
		FromGameMenu("Ondeviceduelbutton", "SameDevice");
		DuelSelectSides sides = Shown<DuelSelectSides>();
		Press(sides, "Player1/NationScrollPanel/List", 0);
		Press(sides, "Player2/NationScrollPanel/List", 1);
		// Only player one ready: after five frames there is still no battle view.
		Press(sides, "Player1/Checkbox");
		EngineHost.RunFrames(5);
		Assert.Null(Object.FindObjectOfType(typeof(DuelSelectBattle)));
		Press(sides, "Player2/Checkbox");
		Assert.NotNull(Shown<DuelSelectBattle>());
	}

	// Single battle: GE on hard, the second map, a bunker and First Aid.
	static MatchSetup PlaySingle()
	{
		FromGameMenu("Singlebattlebutton", "Single");
		SingleSelectSides sides = Shown<SingleSelectSides>();
		Press(sides, "Difficulty/hardbutton");
		Press(sides, "NationScrollPanel/List", 0);
		Press(sides, "donebutton");
		SingleSelectBattle battle = Shown<SingleSelectBattle>();
		// Two battles are listed for this nation and difficulty; the child named 12 is tapped.
		Assert.Equal(2, battle.transform.Find("BattleScrollPanel/List").childCount);
		Press(battle, "BattleScrollPanel/List/12");
		Press(battle, "Over/donebutton");
		SingleBattleSelectUnits units = Shown<SingleBattleSelectUnits>();
		// A pick takes two taps: the first shows the details. 2 is the GE bunker, 5 + 3 First Aid.
		foreach (int entry in new[] { 2, 2, 8, 8 }) Press(units, "UnitScrollPanel/List", entry);
		Assert.Equal("2 / 10", Label(units, "Cover/Selected Amount"));
		Press(units, "Cover/DoneButton");
		return Started();
	}

	// The campaign's battle view (the next map) and its briefing.
	static MatchSetup PlayCampaign()
	{
		Press(Shown<SingleSelectCampaignBattle>(), "Over/donebutton");
		// The briefing takes no picks; its done starts the match.
		Press(Shown<SingleSelectUnits>(), "donebutton");
		return Started();
	}

	// Same-device duel: GE against US on the first map, each player's automatic picks.
	static MatchSetup PlayDuel()
	{
		DuelSides(0, 1);
		DuelSelectBattle battle = Shown<DuelSelectBattle>();
		Press(battle, "Player1/Over/Checkbox");
		Press(battle, "Player2/Over/Checkbox");
		DuelSelectUnits units = Shown<DuelSelectUnits>();
		foreach (string p in new[] { "Player1", "Player2" })
		{
			// Each player's automatic selection fills ten, then that player's checkbox marks them
			// ready.
			Press(units, p + "/Cover/Automatic Selection Button");
			Assert.Equal("10 / 10", Label(units, p + "/Cover/Selected Amount"));
			Press(units, p + "/Cover/Checkbox");
		}
		return Started();
	}

	/// <summary>
	/// Picks an entry of each player's nation list by index and marks both ready, which moves on to
	/// the battle view.
	/// </summary>
	static void DuelSides(int first, int second)
	{
		FromGameMenu("Ondeviceduelbutton", "SameDevice");
		DuelSelectSides sides = Shown<DuelSelectSides>();
		Press(sides, "Player1/NationScrollPanel/List", first);
		Press(sides, "Player2/NationScrollPanel/List", second);
		Press(sides, "Player1/Checkbox");
		Press(sides, "Player2/Checkbox");
	}

	/// <summary>
	/// Single battle with the second nation, the default difficulty and the map the battle view
	/// starts with, ending on the units view.
	/// </summary>
	static SingleBattleSelectUnits ToSingleUnits()
	{
		FromGameMenu("Singlebattlebutton", "Single");
		SingleSelectSides sides = Shown<SingleSelectSides>();
		Press(sides, "NationScrollPanel/List", 1);
		Press(sides, "donebutton");
		Press(Shown<SingleSelectBattle>(), "Over/donebutton");
		return Shown<SingleBattleSelectUnits>();
	}

	// The battle runs; the winner gets the map's battle points, two of the loser's first unit destroyed,
	// its first command used once, three victory location points and a line crossed. Runs on into Summary.
	static MatchData Finish(int winner)
	{
		Assert.True(Program.WaitForBattle(30f));
		MatchData match = Match();
		// The score goes into the winner's summary; 1 - winner picks the other of the two players.
		SummaryData score = match.Players[winner].summary;
		// Keys are the loser's first selected unit id and the winner's first selected command id.
		score.unitsDestroyed[match.Players[1 - winner].data.selectedUnits[0].id] = 2;
		score.commandsDeployed[match.Players[winner].data.selectedCommands[0].id] = 1;
		score.victoryLocations = 3;
		score.enemyLinesCrossed = 1;
		// Reaching the map's target is written last and ends the match.
		score.battlepoints = (uint)match.CurrentMapDefinition.battlepoints;
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Summary", 10f));
		return match;
	}

	static MatchData Match()
	{
		return (MatchData)Object.FindObjectOfType(typeof(MatchData));
	}

	// GameMenu (the tutorial already offered), then the mode's button.
	static void FromGameMenu(string button, string scene)
	{
		// A Tutorial value already stored is kept, so a test that set it itself keeps its choice.
		if (!PlayerPrefs.HasKey("Tutorial")) PlayerPrefs.SetInt("Tutorial", 1);
		Load("GameMenu");
		EngineHost.Frame();
		// The button is found by name alone, anywhere in the loaded scene.
		Assert.True(UICamera.Tap(GameObject.Find(button)));
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == scene, 2f));
	}

	// The view once shown and settled (its lists built).
	static T Shown<T>() where T : Component
	{
		// Up to five seconds of host time for the view to appear, then 0.3 seconds to settle,
		// failing on any exception recorded meanwhile.
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType(typeof(T)) != null, 5f));
		EngineHost.RunSeconds(0.3f);
		Assert.Null(EngineHost.LastException);
		return (T)Object.FindObjectOfType(typeof(T));
	}

	static void Press(Component view, string path, int child = -1)
	{
		// The path is relative to the view; with child given, that index under it is tapped, so
		// Press(units, "UnitScrollPanel/List", 2) taps the third entry.
		Transform t = view.transform.Find(path);
		if (child >= 0) t = t.GetChild(child);
		Assert.True(UICamera.Tap(t.gameObject), path);
		// One frame lets the tap's handler run before the next step.
		EngineHost.Frame();
	}

	static string Label(Component view, string path)
	{
		return view.transform.Find(path).GetComponent<UILabel>().text;
	}

	static string[] Amounts(Component view, string list)
	{
		// One Amount label text per row, in child order.
		return view.transform.Find(list).Cast<Transform>().Select(row => row.Find("Amount").GetComponent<UILabel>().text).ToArray();
	}

	// Runs until the controller has loaded the battle scene, and returns the setup it carries there.
	static MatchSetup Started()
	{
		// Up to three seconds for LevelInitialize; the MatchSetup found there is the one the
		// selection views filled.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelInitialize", 3f));
		Assert.Null(EngineHost.LastException);
		return (MatchSetup)Object.FindObjectOfType(typeof(MatchSetup));
	}

	static void AssertRegistered(params string[] names)
	{
		// The communication object is found by its tag, and its player names are listed in the
		// order getPlayerIds returns them.
		ICommunication comm = (ICommunication)GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
		Assert.Equal(names, comm.getPlayerIds().Select(comm.getPlayerName));
	}
}
