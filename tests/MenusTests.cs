/*
 * Drives the menu scenes through the engine host, tapping buttons by their scene path and checking
 * the scene that loads, the PlayerPrefs written, log text and music sources. Open starts from
 * Init, waits for it to reach Intro and then loads the wanted screen; Click taps and runs two
 * frames. Battle goes through quick play to a running match for the in-game menu and recording
 * tests. Several tests set PlayerPrefs keys first, such as Tutorial, RateAppPlayed,
 * EveryplayRecord and CampaignSide, to choose which path a screen takes.
 */
using System;
using UnityEngine;
using Xunit;

// The screens around the battle: the menus, help, store, settings and music, the rate popup, the in-game
// menu and recording.
public class MenusTests : EngineTest
{
	/// <summary>
	/// Root path of the 2D UI camera's anchor; most button paths in these tests are built on it.
	/// </summary>
	const string Ui = "/UI Root (2D)/Camera/Anchor/";

	// Init makes the kept transition and music controllers the menus use; then the screen is loaded and its views started.
	static void Open(string scene)
	{
		Load("Init");
		// Init must move on to Intro by itself within one second of host time, or the test fails
		// here.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Intro", 1f));
		Load(scene);
		EngineHost.RunFrames(2);
	}

	// A tap that must reach its button; two frames let a scene it loads build and start.
	static void Click(string path)
	{
		// A tap that does not reach the found object fails with the path in the message.
		Assert.True(UICamera.Tap(GameObject.Find(path)), "tap missed " + path);
		EngineHost.RunFrames(2);
	}

	[Fact]
	public void FirstMenuClearsTheLastMatchAndLeadsToEachScreen()
	{
		Open("Intro");
		// A MatchSetup left from an earlier match and a tagged Communication object kept across
		// loads with DontDestroyOnLoad; loading FirstMenu must destroy both.
		GameObject setup = new GameObject("MatchSetup");
		setup.AddComponent<MatchSetup>();
		GameObject comm = new GameObject("Communication");
		comm.tag = "Communication";
		UnityEngine.Object.DontDestroyOnLoad(comm);
		Load("FirstMenu");
		EngineHost.RunFrames(2);
		// A destroyed Unity object compares equal to null through the overloaded ==, so this check
		// passes after destruction where Assert.Null would not.
		Assert.True(setup == null && comm == null);

		// These two buttons are checked through the log text captured while they are tapped.
		Assert.Contains("OpenURL: market://search", Log(() => Click(Ui + "Menu/OtherButton")));
		Assert.Contains("Everyplay: Show", Log(() => Click(Ui + "Menu/EveryPlayButton")));

		// Each pair is a button name under Menu and the scene it must load; FirstMenu is reloaded
		// every time because the tap leaves it.
		foreach (string[] go in new[] { new[] { "Onsamedeviceplay", "GameMenu" }, new[] { "Helpbutton", "Help" },
			new[] { "RankingsButton", "Others" }, new[] { "StoreButton", "Store" } })
		{
			Load("FirstMenu");
			EngineHost.Frame();
			Click(Ui + "Menu/" + go[0]);
			Assert.Equal(go[1], Application.loadedLevelName);
		}
		// The taps above must not have left any exception recorded by the host.
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void HelpSwapsItsPagesAndPlaysTheTutorial()
	{
		Open("Help");
		// The help view is an instantiated copy under Panel, so its name ends in (Clone).
		string view = Ui + "Panel/OthersHelp(Clone)/";
		UILabel page = GameObject.Find(view + "Instruction Label").GetComponent<UILabel>();
		UILabel text = GameObject.Find(view + "HelpScrollPanel/Help Text").GetComponent<UILabel>();
		// Each page button swaps the heading label, and the body text is checked on two pages to
		// show it changes with it.
		Assert.Equal("Welcome", page.text);
		Click(view + "gameplaybutton");
		Assert.Equal("Commands", page.text);
		Assert.Contains("* Cover fire *", text.text);
		Click(view + "shoppingbutton");
		Assert.Equal("Collectables", page.text);
		Click(view + "rankingsbutton");
		Assert.StartsWith("TACTICAL TIPS", text.text);
		Click(view + "welcomebutton");
		Assert.Equal("Welcome", page.text);

		Click(view + "menubutton");
		Assert.Equal("FirstMenu", Application.loadedLevelName);

		// The menu button left Help, so it is loaded again before the tutorial button is tried.
		Load("Help");
		EngineHost.RunFrames(2);
		// The tutorial button must log HelpTutorial and load the tutorial scene.
		Assert.Contains("HelpTutorial", Log(() => Tap(view + "tutorialbutton")));
		Assert.Equal("TutorialPlay", Application.loadedLevelName);
	}

	[Fact]
	public void StoreGoesBackToTheMenu()
	{
		Open("Store");
		// Counts completions of the kept TransitionController's transition, subscribed before the
		// store is left.
		int ended = 0;
		((TransitionController)UnityEngine.Object.FindObjectOfType(typeof(TransitionController))).OnTransitionComplete += () => ended++;
		Click(Ui + "Panel/OthersStore(Clone)/menubutton");
		Assert.Equal("FirstMenu", Application.loadedLevelName);
		// The transition plays once over the new screen and ends once.
		EngineHost.RunSeconds(2f);
		// Exactly one: a second completion would mean the transition ran again over FirstMenu.
		Assert.Equal(1, ended);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void MenuTrackPlaysOnAcrossMenusAndSettingsMutesItAndGoesBack()
	{
		Open("FirstMenu");
		// One second of host time lets the menu track start and reach full volume.
		EngineHost.RunSeconds(1f);
		AudioSource menu = GameObject.Find("Music: assaultwave").GetComponent<AudioSource>();
		Assert.True(menu.isPlaying && menu.volume == 1f);
		Load("GameMenu");
		EngineHost.RunSeconds(1f);
		// The same source object after GameMenu loads, so the track is not restarted between menu
		// screens.
		Assert.Same(menu, GameObject.Find("Music: assaultwave").GetComponent<AudioSource>());
		Assert.Equal(1f, menu.volume);

		Load("FirstMenu");
		EngineHost.Frame();
		Click(Ui + "Menu/SettingsButton");
		Assert.Equal("Settings", Application.loadedLevelName);
		string button = Ui + "Panel/OthersSettings(Clone)/MusicButton";
		// The first tap mutes: the preference becomes 1, the track's object is gone once 1.2
		// seconds have run, and the button is tinted red.
		Click(button);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(1, PlayerPrefs.GetInt("MusicControllerMuted"));
		Assert.True(menu == null);
		Assert.Equal(new Color(1, 0, 0, 0.65f), GameObject.Find(button).GetComponent<UISprite>().color);

		// A second tap unmutes: the preference returns to 0, the track's object comes back and the
		// tint returns to white.
		Click(button);
		Assert.Equal(0, PlayerPrefs.GetInt("MusicControllerMuted"));
		Assert.NotNull(GameObject.Find("Music: assaultwave"));
		Assert.Equal(new Color(1, 1, 1, 0.65f), GameObject.Find(button).GetComponent<UISprite>().color);
		Click(Ui + "Panel/OthersSettings(Clone)/DoneButton");
		Assert.Equal("FirstMenu", Application.loadedLevelName);
	}

	[Fact]
	public void MusicCrossFadesIntoTheNextTrack()
	{
		// Only Init is loaded, which makes the music controller; no menu screen asks for a track.
		Load("Init");
		MusicController.Play("allied");
		// After 1.1 seconds the first track has reached full volume, compared to three decimals.
		EngineHost.RunSeconds(1.1f);
		AudioSource allied = GameObject.Find("Music: allied").GetComponent<AudioSource>();
		Assert.Equal(1f, allied.volume, 3);
		Assert.True(allied.isPlaying);

		MusicController.Play("axis");
		// Halfway through the cross-fade both tracks sit near half volume, between 0.4 and 0.6.
		EngineHost.RunSeconds(0.5f);
		AudioSource axis = GameObject.Find("Music: axis").GetComponent<AudioSource>();
		Assert.InRange(axis.volume, 0.4f, 0.6f);
		Assert.InRange(allied.volume, 0.4f, 0.6f);
		// By 1.1 seconds after the second call the old track's object is destroyed and the new one
		// is at full volume.
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(1f, axis.volume, 3);
		Assert.True(allied == null);
		Assert.Null(EngineHost.LastException);
	}

	static int Today()
	{
		// Whole days since DateTime.MinValue in local time: ticks are 100 ns, so dividing by
		// TicksPerDay (864,000,000,000) drops the time of day.
		return (int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay);
	}

	static bool RatePopupShown()
	{
		// FirstMenu is reloaded so the popup decision runs again against the current PlayerPrefs;
		// the result is whether a popup clone exists.
		Load("FirstMenu");
		EngineHost.RunFrames(2);
		return GameObject.Find(Ui + "Popup/RatePopup(Clone)") != null;
	}

	[Fact]
	public void RatePopupStoresEachAnswer()
	{
		Open("Intro");
		// Nine played matches are enough for the popup, while
		// RatePopupWaitsForEnoughMatchesAndItsDay shows eight are not.
		PlayerPrefs.SetInt("RateAppPlayed", 9);
		Assert.True(RatePopupShown());
		Click(Ui + "Popup/RatePopup(Clone)/RateLater");
		// Later stores a day five days ahead: if Today() returns 100, the key holds 105, and the
		// popup closes.
		Assert.Equal(Today() + 5, PlayerPrefs.GetInt("RateAppAskAgain"));
		Assert.Null(GameObject.Find(Ui + "Popup/RatePopup(Clone)"));

		// An ask-again day already past shows the popup again, and showing it removes the key.
		PlayerPrefs.SetInt("RateAppAskAgain", Today() - 1);
		Assert.True(RatePopupShown());
		Assert.False(PlayerPrefs.HasKey("RateAppAskAgain"));
		Click(Ui + "Popup/RatePopup(Clone)/NoThanks");
		// With RateApp stored at all, 0 here and 1 below, the popup stays away; deleting the key
		// brings it back.
		Assert.Equal(0, PlayerPrefs.GetInt("RateApp"));
		Assert.False(RatePopupShown());

		PlayerPrefs.DeleteKey("RateApp");
		Assert.True(RatePopupShown());
		Assert.Contains("OpenURL: market://details", Log(() => Click(Ui + "Popup/RatePopup(Clone)/RateNow")));
		Assert.Equal(1, PlayerPrefs.GetInt("RateApp"));
		Assert.False(RatePopupShown());
	}

	[Fact]
	public void RatePopupWaitsForEnoughMatchesAndItsDay()
	{
		Open("Intro");
		PlayerPrefs.SetInt("RateAppPlayed", 8);
		Assert.False(RatePopupShown());
		PlayerPrefs.SetInt("RateAppPlayed", 9);
		// A stored day equal to today does not show the popup yet and leaves the key unchanged;
		// only a past day does.
		PlayerPrefs.SetInt("RateAppAskAgain", Today());
		Assert.False(RatePopupShown());
		Assert.Equal(Today(), PlayerPrefs.GetInt("RateAppAskAgain"));
	}

	[Fact]
	public void GameMenuButtonsLeadToTheirScreensAndRecIsStored()
	{
		// With Tutorial set the first-run tutorial prompt counts as already offered, so mode
		// buttons leave GameMenu at once.
		PlayerPrefs.SetInt("Tutorial", 1);
		Open("GameMenu");
		// REC toggles the EveryplayRecord key: the first tap creates it and the second removes it.
		Click(Ui + "GameMenu/REC Button");
		Assert.True(PlayerPrefs.HasKey("EveryplayRecord"));
		Click(Ui + "GameMenu/REC Button");
		Assert.False(PlayerPrefs.HasKey("EveryplayRecord"));

		// Quick play last: its scene moves on to the battle at once.
		foreach (string[] go in new[] { new[] { "Onlineduelbutton", "Online" }, new[] { "Ondeviceduelbutton", "SameDevice" },
			new[] { "Singlebattlebutton", "Single" }, new[] { "Newcampaignbutton", "SingleCampaign" },
			new[] { "Resumecampaignbutton", "SingleCampaign" }, new[] { "mainmenubutton", "FirstMenu" },
			new[] { "buygamestorebutton", "Store" }, new[] { "Quickplaybutton", "QuickPlay" } })
		{
			// Each button is tapped on a freshly loaded GameMenu, and the pair's second name is
			// the scene it must load.
			Load("GameMenu");
			EngineHost.Frame();
			Tap(Ui + "GameMenu/" + go[0]);
			Assert.Equal(go[1], Application.loadedLevelName);
		}
	}

	static AlarmPopup ShownPopup()
	{
		// Only a popup whose object is active counts as shown; an inactive one left in the scene
		// gives null.
		AlarmPopup popup = (AlarmPopup)UnityEngine.Object.FindObjectOfType(typeof(AlarmPopup));
		return popup != null && NGUITools.GetActive(popup.gameObject) ? popup : null;
	}

	[Fact]
	public void TutorialPromptComesOnlyOnceAndNoLeadsToTheChosenMode()
	{
		// Tutorial is not set here, so the first mode button shows the tutorial prompt instead of
		// leaving GameMenu.
		Open("GameMenu");
		Click(Ui + "GameMenu/Singlebattlebutton");
		Assert.Equal(Localization.Localize("tutorialpopup1"), GameObject.Find(Ui + "Popup/AlarmPopup(Clone)/Alarm Text").GetComponent<UILabel>().text);
		Assert.Equal("GameMenu", Application.loadedLevelName);
		// No declines the tutorial and carries on to the mode that was tapped.
		Tap(Ui + "Popup/AlarmPopup(Clone)/NoButton");
		Assert.Equal("Single", Application.loadedLevelName);

		Load("GameMenu");
		EngineHost.RunFrames(2);
		// The second mode button goes straight to its scene, so the prompt is offered only once.
		Click(Ui + "GameMenu/Ondeviceduelbutton");
		Assert.Equal("SameDevice", Application.loadedLevelName);
	}

	[Fact]
	public void NewCampaignPromptNoKeepsTheSavedCampaign()
	{
		// A stored campaign side makes New campaign ask before replacing the saved campaign.
		PlayerPrefs.SetInt("CampaignSide", 1);
		Open("GameMenu");
		Click(Ui + "GameMenu/Newcampaignbutton");
		Assert.Equal(Localization.Localize("alarmpopup1"), GameObject.Find(Ui + "Popup/AlarmPopup(Clone)/Alarm Text").GetComponent<UILabel>().text);
		Click(Ui + "Popup/AlarmPopup(Clone)/NoButton");
		Assert.Null(ShownPopup());
		Assert.Equal("GameMenu", Application.loadedLevelName);
		// No leaves the saved side unchanged.
		Assert.Equal(1, PlayerPrefs.GetInt("CampaignSide"));
		// Yes to the tutorial prompt afterwards plays the tutorial only.
		Click(Ui + "GameMenu/Singlebattlebutton");
		// Yes plays the tutorial and also leaves CampaignSide unchanged.
		Tap(Ui + "Popup/AlarmPopup(Clone)/YesButton");
		Assert.Equal("TutorialPlay", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("CampaignSide"));
	}

	/// <summary>
	/// Path of the in-game menu's button holder in the battle scene's UI.
	/// </summary>
	const string InGame = "/UI Root (2D)/Camera/4 Menu/InGameMenu/Holder/";

	// Quick play from the start, the tutorial already offered, until the battle runs and takes touches.
	static MatchData Battle()
	{
		PlayerPrefs.SetInt("Tutorial", 1);
		Open("QuickPlay");
		// Up to 60 seconds of host time for the quick-play battle to be running.
		Assert.True(Program.WaitForBattle(60f));
		return (MatchData)UnityEngine.Object.FindObjectOfType(typeof(MatchData));
	}

	[Fact]
	public void InGameMenuShowsHelpRecordsAndQuitsOnlyWhenConfirmed()
	{
		Battle();
		// StartMenuButton opens the in-game menu; its help button shows the help view, and the
		// same StartMenuButton closes it.
		Click(InGame + "StartMenuButton");
		Click(InGame + "HelpButton");
		Assert.NotNull(GameObject.Find("Camera/5 Views/HelpView(Clone)"));
		Click(InGame + "StartMenuButton");
		Assert.Null(GameObject.Find("Camera/5 Views/HelpView(Clone)"));

		Click(InGame + "StartMenuButton");
		// Start and then pause: recording is on but paused, and the button labels then offer
		// resume and stop.
		Click(InGame + "StartStopButton");
		Click(InGame + "PauseResumeButton");
		Assert.True(Everyplay.IsRecording() && Everyplay.IsPaused());
		Assert.Equal("resume", GameObject.Find(InGame + "PauseResumeButton/Label").GetComponent<UILabel>().text);
		Assert.Equal("stop", GameObject.Find(InGame + "StartStopButton/Label").GetComponent<UILabel>().text);

		// Leaving the battle asks first: No closes the popup and stays in the battle scene, Yes
		// loads FirstMenu and recording has stopped.
		Click(InGame + "MenuButton");
		string popup = "Camera/5 Views/AlarmPopup(Clone)/";
		Assert.Equal(Localization.Localize("endbattlepopup1"), GameObject.Find(popup + "Alarm Text").GetComponent<UILabel>().text);
		Click(popup + "NoButton");
		Assert.Null(GameObject.Find(popup + "Alarm Text"));
		Assert.Equal("LevelInitialize", Application.loadedLevelName);
		Click(InGame + "MenuButton");
		Click(popup + "YesButton");
		Assert.Equal("FirstMenu", Application.loadedLevelName);
		Assert.False(Everyplay.IsRecording());
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void RecordingStartsWithTheMatchAndIsSharedFromTheSummary()
	{
		// With EveryplayRecord set, recording starts with the match and its metadata names the
		// game mode.
		PlayerPrefs.SetInt("EveryplayRecord", 1);
		MatchData match = Battle();
		Assert.True(Everyplay.IsRecording());
		Assert.Equal("Single battle", Everyplay.Metadata["gameMode"]);

		// The player reaches the map's target at once, and the match ends.
		match.Players[0].summary.battlepoints = match.CurrentMapDefinition.battlepoints;
		// Summary must load within 15 seconds of host time once the target is reached.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Summary", 15f));
		EngineHost.RunFrames(3);
		// The rate popup's played-match counter holds 2 once this match has ended.
		Assert.Equal(2, PlayerPrefs.GetInt("RateAppPlayed"));
		Assert.Contains("ShowSharingModal", Log(() => Click(Ui + "Panel/SingleBattleSummary(Clone)/Footer/ShareButton")));
		Assert.False(Everyplay.IsRecording());
		Assert.Null(EngineHost.LastException);
	}
}
