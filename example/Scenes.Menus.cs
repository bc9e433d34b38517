// The engine's part for the screens outside the battle: the first scene (expansion download), Help, Store and Settings.
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterMenus()
	{
		EngineHost.RegisterScene("Start", Start);
		EngineHost.RegisterScene("Help", Help);
		EngineHost.RegisterScene("Store", Store);
		EngineHost.RegisterScene("Settings", Settings);
	}

	// The first scene: the expansion downloader, which loads Init.
	static void Start()
	{
		Add<OBBDownloader>("OBBDownloader");
	}

	static void Help()
	{
		GameObject view = UIPrefab("OthersHelp", "menubutton", "tutorialbutton", "welcomebutton", "gameplaybutton",
			"shoppingbutton", "rankingsbutton", "HelpScrollPanel/Background", "HelpScrollPanel/Help Text", "Instruction Label");
		Add<UIDraggablePanel>("HelpScrollPanel", view);
		Add<UIStretch>("HelpScrollPanel/Background", view);
		Add<UILabel>("HelpScrollPanel/Help Text", view);
		Add<UILabel>("Instruction Label", view);
		view.AddComponent<OthersHelp>();
		Add<UIPanel>("Camera/Anchor/Panel", UIRoot());
		Add<global::Help>("Help").statePrefab = view;
	}

	static void Store()
	{
		GameObject view = UIPrefab("OthersStore", "menubutton", "restorebutton");
		view.AddComponent<OthersStore>();
		Add<UIPanel>("Camera/Anchor/Panel", UIRoot());
		Add<global::Store>("Store").statePrefab = view;
	}

	// The settings view also holds the music on/off button.
	static void Settings()
	{
		GameObject view = UIPrefab("OthersSettings", "DoneButton", "MusicButton");
		Add<UISprite>("MusicButton", view);
		Add<MusicOnOff>("MusicButton", view);
		view.AddComponent<OthersSettings>();
		Add<UIPanel>("Camera/Anchor/Panel", UIRoot());
		Add<global::Settings>("Settings").statePrefab = view;
	}
}
