// The online duel's menus (Online) and the Others scene (rankings, statistics, archive), their view prefabs,
// and the Google Play stand-in's world: the game's achievements and other players' leaderboard scores.
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Registers the two scenes and seven view prefabs, each prefab built once here under a
	/// slash-separated key that the scene controllers' stateResource arrays name, then fills the
	/// game services' world with achievements and scores.
	/// </summary>
	static partial void RegisterOnline()
	{
		EngineHost.RegisterScene("Online", Online);
		EngineHost.RegisterScene("Others", Others);
		// The authenticating view is a bare prefab with only its script and no children.
		EngineHost.RegisterResource("Online/Authenticating", ViewWith<OnlineAuthenticating>("OnlineAuthenticating"));
		EngineHost.RegisterResource("Online/SelectSides", OnlineSelectSidesView());
		EngineHost.RegisterResource("Online/SelectUnits", OnlineSelectUnitsView());
		EngineHost.RegisterResource("Online/FindingMatch", OnlineFindingMatchView());
		EngineHost.RegisterResource("Others/Rankings", OthersRankingsView());
		EngineHost.RegisterResource("Others/Statistics", OthersStatisticsView());
		EngineHost.RegisterResource("Others/Archive", OthersArchiveView());
		GooglePlayWorld();
	}

	// Incremental achievements (steps); the others unlock at once.
	static readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int> {
		{ "achievement42", 16 }, { "achievement43", 16 }, { "achievement48", 1000 }, { "achievement49", 10000 },
		{ "achievement51", 10 }, { "achievement52", 10 }, { "achievement53", 100 }, { "achievement54", 900 },
		{ "achievement55", 100 }, { "achievement56", 900 }, { "achievement61", 100 }, { "achievement62", 25 },
		{ "achievement65", 100 }, { "achievement66", 100 } };

	static void GooglePlayWorld()
	{
		// Reads achievements.json as a JSON array of objects; each object needs string identifier
		// and googleidentifier entries, or the casts and dictionary lookups throw.
		foreach (object o in (List<object>)Json.Deserialize(Data("achievements.json").text))
		{
			Dictionary<string, object> a = (Dictionary<string, object>)o;
			int steps;
			// TryGetValue leaves steps at 0 for an identifier not in the table, so achievement42
			// is added with 16 steps and an identifier missing from the table with 0.
			achievementSteps.TryGetValue((string)a["identifier"], out steps);
			PlayGameServices.HostAddAchievement((string)a["googleidentifier"], steps);
		}
		// Two entries with scores 1250 and 420 go on the same leaderboard id.
		PlayGameServices.HostAddScore("CgkI6qbAhOwWEAIQNQ", "rival1", "Sgt. Baker", 1250);
		PlayGameServices.HostAddScore("CgkI6qbAhOwWEAIQNQ", "rival2", "Lt. Weber", 420);
	}

	/// <summary>
	/// Builds the online scene on each call. Unlike the offline mode scenes, it has a popup panel
	/// and a GooglePlayGameServicesComm instead of the loopback, and it reads maps.json and makes a
	/// new loading prefab every time.
	/// </summary>
	static void Online()
	{
		AddTransition();
		GameObject root = UIRoot();
		Add<UIPanel>("Camera/Anchor/Panel", root);
		Add<UIPanel>("Camera/Anchor/Popup", root);
		GameObject comm = Make("Communication");
		comm.tag = "Communication";
		comm.AddComponent<GooglePlayGameServicesComm>();
		global::Online online = Add<global::Online>("Online");
		online.mapDefinitionJson = Data("maps.json");
		online.loadingView = LoadingViewPrefab();
		// The four names match the resource keys registered in RegisterOnline, in the order given.
		online.stateResource = new[] { "Online/Authenticating", "Online/SelectSides", "Online/SelectUnits", "Online/FindingMatch" };
	}

	static void Others()
	{
		AddTransition();
		Add<UIPanel>("Camera/Anchor/Panel", UIRoot());
		// Others sets no data fields; its three views carry their own definition files.
		Add<global::Others>("Others").stateResource = new[] { "Others/Rankings", "Others/Statistics", "Others/Archive" };
	}

	static GameObject ViewWith<T>(string name, params string[] children) where T : Component
	{
		// Returns the prefab object rather than the component, so callers that need the script
		// fetch it with GetComponent.
		GameObject go = UIPrefab(name, children);
		go.AddComponent<T>();
		return go;
	}

	static void AddAll<T>(GameObject root, params string[] paths) where T : Component
	{
		// Each path goes through Add, so a component already on that object is reused, and an
		// empty list adds nothing.
		foreach (string path in paths) Add<T>(path, root);
	}

	static GameObject OnlineSelectSidesView()
	{
		GameObject view = UIPrefab("OnlineSelectSides", "DoneButton", "MenuButton");
		Add<UISprite>("DoneButton/Background", view);
		Add<UIGrid>("NationScrollPanel/List", view);
		// This nation poster comes from its own ViewWith call and is a different prefab object
		// from the offline poster.
		GameObject poster = ViewWith<UICheckbox>("NationPoster");
		Add<UISprite>("Background", poster);
		OnlineSelectSides sides = view.AddComponent<OnlineSelectSides>();
		sides.nationDefinitionJson = Data("nations.json");
		sides.nationPosterPrefab = poster;
		return view;
	}

	static GameObject OnlineSelectUnitsView()
	{
		// The three Cover buttons are passed as children to UIPrefab; the unit list is a draggable
		// panel with a grid under List and a stretched background.
		GameObject view = UIPrefab("OnlineSelectUnits", "Cover/DoneButton", "Cover/BackButton", "Cover/automaticbutton");
		Add<UISprite>("Cover/DoneButton/Background", view);
		AddAll<UILabel>(view, "Cover/BP Amount", "Cover/Selected Amount");
		Add<UIPanel>("UnitScrollPanel", view);
		Add<UIDraggablePanel>("UnitScrollPanel", view);
		Add<UIGrid>("UnitScrollPanel/List", view);
		Add<UIStretch>("UnitScrollPanel/Background", view);
		Add<UISprite>("TapAgainRoot/TapAgain", view);
		Add<UIFollow>("TapAgainRoot/TapAgain", view);

		// Each unit or command row is a checkbox prefab with lock, icon and background sprites and
		// two name labels.
		GameObject row = ViewWith<UICheckbox>("OnlineSelector");
		AddAll<UISprite>(row, "Lock", "Icon", "IconBG");
		AddAll<UILabel>(row, "TypeName", "Short Name");
		row.AddComponent<OnlineSelector>();

		OnlineSelectUnits units = view.AddComponent<OnlineSelectUnits>();
		// Besides the unit and command files, this view also gets achievements.json.
		units.achievementDefinitionJson = Data("achievements.json");
		units.unitDefinitionJson = Data("units.json");
		units.commandDefinitionJson = Data("commands.json");
		units.selectionPrefab = row;
		units.unitDataPrefab = DataViewPrefab<UnitDataView>("Hitpoints", "Range Soft", "Type Name", "Short Name");
		// PowerIcon is added through the field after the prefab is built, so only the unit panel
		// has it.
		Add<UISprite>("PowerIcon", units.unitDataPrefab);
		units.commandDataPrefab = DataViewPrefab<CommandDataView>("Health", "Rate");
		return view;
	}

	// The unit/command detail panel: the shared labels plus the given ones.
	static GameObject DataViewPrefab<T>(params string[] labels) where T : Component
	{
		// The prefab is named after T, for example CommandDataView, with the six shared labels,
		// the given extras and an Image sprite, and T is added last.
		GameObject view = UIPrefab(typeof(T).Name);
		AddAll<UILabel>(view, "Damage Hard", "Damage Soft", "Deployment", "Description", "Name", "Speed");
		AddAll<UILabel>(view, labels);
		Add<UISprite>("Image", view);
		view.AddComponent<T>();
		return view;
	}

	static GameObject OnlineFindingMatchView()
	{
		GameObject view = ViewWith<OnlineFindingMatch>("OnlineFindingMatch", "Button");
		// The popup prefab, with its three match buttons, is built here and stored on the
		// finding-match view rather than registered as a resource of its own.
		view.GetComponent<OnlineFindingMatch>().onlinePopupPrefab = ViewWith<OnlinePopup>("OnlinePopup", "QuickMatchButton", "InviteFriendButton", "ShowInvitesButton");
		return view;
	}

	static GameObject OthersRankingsView()
	{
		GameObject view = UIPrefab("OthersRankings", "Cover/statisticsbutton", "Cover/archivebutton", "Cover/menubutton");
		// The player's own name, rank and score are Cover labels; the row prefab given as
		// listItemPrefab has rank, name and score labels, a friend icon sprite and an Image
		// texture.
		AddAll<UILabel>(view, "Cover/Player Name", "Cover/Player Rank Number", "Cover/Player Score Amount");
		Add<UIGrid>("RankingsPanel/List", view);
		GameObject row = UIPrefab("RankingRow");
		AddAll<UILabel>(row, "Top", "Name", "Score");
		Add<UISprite>("Friend Icon", row);
		Add<UITexture>("Image", row);
		view.AddComponent<OthersRankings>().listItemPrefab = row;
		return view;
	}

	static GameObject OthersStatisticsView()
	{
		// The view has seven buttons, among them gebutton, usbutton and totalbutton, and eleven
		// summary labels; its list rows use a prefab with an icon and name and amount labels.
		GameObject view = UIPrefab("OthersStatistics", "archivebutton", "rankingsbutton", "menubutton", "backbutton", "gebutton", "usbutton", "totalbutton");
		AddAll<UILabel>(view, "Player Name", "Player Score Amount", "Summary Type Label", "Battles Amount", "Victories Amount", "Defeats Amount",
			"Time Amount", "Infantry Amount", "Tanks Amount", "Tankdestroyer Amount", "Commands Amount");
		Add<UIPanel>("StatsPanel", view);
		Add<UIDraggablePanel>("StatsPanel", view);
		Add<UIGrid>("StatsPanel/List", view);
		Add<UIStretch>("StatsPanel/Background", view);
		GameObject row = UIPrefab("StatisticsRow");
		Add<UISprite>("Icon", row);
		AddAll<UILabel>(row, "Name", "Amount");
		OthersStatistics statistics = view.AddComponent<OthersStatistics>();
		// Statistics reads the unit, command and nation files.
		statistics.unitDefinitionJson = Data("units.json");
		statistics.commandDefinitionJson = Data("commands.json");
		statistics.nationDefinitionJson = Data("nations.json");
		statistics.listItemPrefab = row;
		return view;
	}

	static GameObject OthersArchiveView()
	{
		GameObject view = UIPrefab("OthersArchive", "menubutton", "backbutton", "rankingsbutton", "statisticsbutton",
			"sort all button", "sort units button", "sort commands button", "sort achievements button");
		AddAll<UILabel>(view, "Player Name", "Player Commands Number", "Player Units Number", "Player Achievement Number", "listtitle", "Total Amount Number");
		Add<UIPanel>("ArchivePanel", view);
		Add<UIDraggablePanel>("ArchivePanel", view);
		Add<UIGrid>("ArchivePanel/List", view);
		Add<UIStretch>("ArchivePanel/Background", view);
		// The archive has two row prefabs: one for units and commands with name, price, icon and
		// lock, and one for achievements with name, description and image.
		GameObject unlock = UIPrefab("ArchiveUnlockRow");
		AddAll<UILabel>(unlock, "Name", "Price");
		AddAll<UISprite>(unlock, "Icon Holder/Icon", "Icon Holder/Lock");
		GameObject achievement = UIPrefab("ArchiveAchievementRow");
		AddAll<UILabel>(achievement, "Name", "Description");
		Add<UISprite>("Achievement Holder/Image", achievement);
		OthersArchive archive = view.AddComponent<OthersArchive>();
		// Each Data call here reads its file again and makes a new TextAsset, so this view shares
		// no asset object with the other views.
		archive.achievementDefinitionJson = Data("achievements.json");
		archive.unitDefinitionJson = Data("units.json");
		archive.commandDefinitionJson = Data("commands.json");
		archive.listUnitCommandPrefab = unlock;
		archive.listAchievementPrefab = achievement;
		return view;
	}
}
