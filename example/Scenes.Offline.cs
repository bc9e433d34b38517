// The offline modes' scenes (Single, SingleCampaign, SameDevice) and the views their controllers load
// from Resources, with the objects the views' scripts look up.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds every shared prefab and data asset once, then each select view, then registers the
	/// three mode scenes. The scene delegates capture these locals, so every build of a mode scene
	/// hands its controller the same TextAssets and the same loading prefab.
	/// </summary>
	static partial void RegisterOffline()
	{
		// The nation poster is one prefab given to both the single and the duel sides views, as is
		// each entry and detail prefab below, so a change here shows in every view that uses it.
		GameObject poster = UIPrefab("NationPoster");
		poster.AddComponent<BoxCollider>();
		poster.AddComponent<UICheckbox>();
		Sprites(poster, "Background");
		// Map rows and unit rows come from Entry, so each carries a collider, a checkbox, a Lock
		// sprite and an OnlineSelector, plus the labels added here.
		GameObject mapEntry = Entry("MapEntry");
		Labels(mapEntry, "Label");
		GameObject unitEntry = Entry("UnitEntry");
		Labels(unitEntry, "TypeName", "Short Name");
		Sprites(unitEntry, "Icon", "IconBG", "Selected");
		// DetailView adds the labels both panels share; these arguments are only the unit panel's
		// extra labels.
		GameObject unitData = DetailView<UnitDataView>("Hitpoints", "Range Soft", "Type Name", "Short Name");
		Sprites(unitData, "PowerIcon");
		GameObject commandData = DetailView<CommandDataView>("Health", "Rate");
		// Each file is read once here, and all views and scenes below are given these same four
		// TextAsset objects.
		TextAsset nations = Data("nations.json"), maps = Data("maps.json"), units = Data("units.json"), commands = Data("commands.json");

		// View registers the prefab under the script's type name, which is the string the
		// controllers' stateResource arrays list below.
		SingleSelectSides sides = View<SingleSelectSides>();
		Buttons(sides.gameObject, "donebutton", "menubutton", "Difficulty/easybutton", "Difficulty/hardbutton");
		// Only easy starts checked, so a new sides view opens with easy chosen; hard is added with
		// the checkbox's own default.
		Add<UICheckbox>("Difficulty/easybutton", sides.gameObject).startsChecked = true;
		Add<UICheckbox>("Difficulty/hardbutton", sides.gameObject);
		Sprites(sides.gameObject, "donebutton/Background");
		Add<UIGrid>("NationScrollPanel/List", sides.gameObject);
		sides.nationDefinitionJson = nations;
		sides.nationPosterPrefab = poster;

		SingleSelectBattle battle = View<SingleSelectBattle>();
		// An empty prefix puts the doors and the Under/ objects at the view's top level and picks
		// the single-player door animation; the duel view passes Player1/ or Player2/ instead.
		BattleChoice(battle.gameObject, "", "Side Character");
		Buttons(battle.gameObject, "Over/donebutton", "Over/storebutton", "Over/backbutton");
		ScrollList(battle.gameObject, "BattleScrollPanel");
		battle.mapDefinitionJson = maps;
		battle.selectionPrefab = mapEntry;

		// The unit pick view gets both definition files and both detail prefabs, the same set that
		// SingleSelectUnits and DuelSelectUnits get.
		SingleBattleSelectUnits pick = View<SingleBattleSelectUnits>();
		UnitChoice(pick.gameObject);
		Buttons(pick.gameObject, "Cover/DoneButton", "Cover/automaticbutton");
		Sprites(pick.gameObject, "Cover/DoneButton/Background");
		Add<UIStretch>("UnitScrollPanel/Background", pick.gameObject);
		pick.unitDefinitionJson = units;
		pick.commandDefinitionJson = commands;
		pick.unitDataPrefab = unitData;
		pick.commandDataPrefab = commandData;
		pick.selectionPrefab = unitEntry;

		SingleSelectCampaignBattle next = View<SingleSelectCampaignBattle>();
		BattleChoice(next.gameObject, "", "Side Character");
		Buttons(next.gameObject, "Over/donebutton", "Over/storebutton", "Over/backbutton");
		// The campaign battle view adds a battle count label under Under/ to the shared battle
		// choice layout.
		Labels(next.gameObject, "Under/Battle Amount");
		next.mapDefinitionJson = maps;

		SingleSelectUnits briefing = View<SingleSelectUnits>();
		Buttons(briefing.gameObject, "donebutton", "backbutton", "lookenemybutton");
		Labels(briefing.gameObject, "Map Name", "Map Date", "Map Description", "lookenemybutton/Label");
		Sprites(briefing.gameObject, "Map Image");
		// The briefing view lists own and enemy units in two separate grids.
		Add<UIGrid>("OwnUnitList", briefing.gameObject);
		Add<UIGrid>("EnemyUnitList", briefing.gameObject);
		briefing.unitDefinitionJson = units;
		briefing.commandDefinitionJson = commands;
		briefing.unitDataPrefab = unitData;
		briefing.commandDataPrefab = commandData;
		briefing.selectionPrefab = unitEntry;

		// The duel views hold one half per player, named by the player's unique id.
		DuelSelectSides duelSides = View<DuelSelectSides>();
		DuelSelectBattle duelBattle = View<DuelSelectBattle>();
		ScrollList(duelBattle.gameObject, "BattleScrollPanel");
		DuelSelectUnits duelUnits = View<DuelSelectUnits>();
		// Each pass builds one player's half in all three duel views, so both halves get identical
		// paths that differ only in the leading Player1/ or Player2/.
		foreach (string p in new[] { "Player1", "Player2" })
		{
			Buttons(duelSides.gameObject, p + "/Checkbox", p + "/MenuButton");
			Add<UICheckbox>(p + "/Checkbox", duelSides.gameObject);
			Sprites(duelSides.gameObject, p + "/Checkbox/Background");
			Add<UIGrid>(p + "/NationScrollPanel/List", duelSides.gameObject);

			// Here the portrait path is Character, so with p = Player1 the sprite sits at
			// Player1/Under/Character.
			BattleChoice(duelBattle.gameObject, p + "/", "Character");
			Buttons(duelBattle.gameObject, p + "/Over/Checkbox", p + "/Over/MenuButton", p + "/Over/storebutton");
			Add<UICheckbox>(p + "/Over/Checkbox", duelBattle.gameObject);

			// Make finds or creates the half's root, and the unit pick parts are built under it
			// instead of under the view itself.
			GameObject half = Make(p, duelUnits.gameObject);
			UnitChoice(half);
			Make("DataViewRoot", half);
			// Each half has its own doors animation with a doorshut state of 0.5 seconds.
			Add<Animation>("Doors", half).AddState("doorshut", 0.5f, false);
			Buttons(half, "Cover/Checkbox", "Cover/Automatic Selection Button");
			Add<UICheckbox>("Cover/Checkbox", half);
			Sprites(half, "Cover/Checkbox/Background");
		}
		// These fields are set after the loop, and the duel views take the same shared assets as
		// the single ones.
		duelSides.nationDefinitionJson = nations;
		duelSides.nationPosterPrefab = poster;
		duelBattle.mapDefinitionJson = maps;
		duelBattle.selectionPrefab = mapEntry;
		duelUnits.unitDefinitionJson = units;
		duelUnits.commandDefinitionJson = commands;
		duelUnits.unitDataPrefab = unitData;
		duelUnits.commandDataPrefab = commandData;
		duelUnits.selectionPrefab = unitEntry;

		// One loading prefab, built here, is shared by all three mode scenes.
		GameObject loading = LoadingViewPrefab();
		// Each delegate builds the scene with ModeScene first, then the controller, whose
		// stateResource lists the names of the views it uses, in order.
		EngineHost.RegisterScene("Single", delegate {
			ModeScene();
			global::Single single = Add<global::Single>("Single");
			single.nationDefinitionJson = nations;
			single.loadingView = loading;
			single.stateResource = new[] { "SingleSelectSides", "SingleSelectBattle", "SingleBattleSelectUnits" };
		});
		EngineHost.RegisterScene("SingleCampaign", delegate {
			ModeScene();
			SingleCampaign campaign = Add<SingleCampaign>("SingleCampaign");
			campaign.nationDefinitionJson = nations;
			campaign.loadingView = loading;
			campaign.stateResource = new[] { "SingleSelectSides", "SingleSelectCampaignBattle", "SingleSelectUnits" };
		});
		EngineHost.RegisterScene("SameDevice", delegate {
			ModeScene();
			SameDevice duel = Add<SameDevice>("SameDevice");
			duel.loadingView = loading;
			duel.stateResource = new[] { "DuelSelectSides", "DuelSelectBattle", "DuelSelectUnits" };
		});
	}

	// A mode scene's common part: the transition, the loopback communication and the panel the views go into.
	static void ModeScene()
	{
		// The three offline mode scenes use AddLoopback for their communication; the online scene
		// adds a different component instead.
		AddTransition();
		AddLoopback();
		Add<UIPanel>("Camera/Anchor/Panel", UIRoot());
	}

	// A view prefab, registered under its script's name for Resources.Load.
	static T View<T>() where T : Component
	{
		// The type name serves as both the prefab's name and its resource key, for example
		// SingleSelectSides for View<SingleSelectSides>(). The method returns the added component,
		// whose gameObject is the prefab.
		GameObject view = UIPrefab(typeof(T).Name);
		EngineHost.RegisterResource(typeof(T).Name, view);
		return view.AddComponent<T>();
	}

	// A list entry: a checkbox with a lock icon (OnlineSelector).
	static GameObject Entry(string name)
	{
		GameObject entry = UIPrefab(name);
		entry.AddComponent<BoxCollider>();
		Sprites(entry, "Lock");
		entry.AddComponent<UICheckbox>();
		entry.AddComponent<OnlineSelector>();
		return entry;
	}

	// The unit or command detail panel: the labels both have plus the given ones.
	static GameObject DetailView<T>(params string[] labels) where T : Component
	{
		// The prefab is named after T, for example UnitDataView, and gets the six shared labels,
		// the given extras and an Image sprite before T is added.
		GameObject view = UIPrefab(typeof(T).Name);
		Labels(view, "Damage Hard", "Damage Soft", "Deployment", "Description", "Name", "Speed");
		Labels(view, labels);
		Sprites(view, "Image");
		view.AddComponent<T>();
		return view;
	}

	/// <summary>
	/// The panel and draggable panel go on the object at path and the grid on its List child;
	/// because Add reuses a component already there, repeating a call adds no duplicates.
	/// </summary>
	static void ScrollList(GameObject view, string path)
	{
		Add<UIPanel>(path, view);
		Add<UIDraggablePanel>(path, view);
		Add<UIGrid>(path + "/List", view);
	}

	// The pick list of units and commands with its count, back button and tap-again hint.
	static void UnitChoice(GameObject view)
	{
		// Used for the single pick view itself and for each duel half, so every path is relative
		// to the object passed in.
		ScrollList(view, "UnitScrollPanel");
		Labels(view, "Cover/Selected Amount");
		Buttons(view, "Cover/BackButton");
		Sprites(view, "TapAgainRoot/TapAgain");
		Add<UIFollow>("TapAgainRoot/TapAgain", view);
	}

	// A battle choice under prefix: the doors, the side icon, map name and date, and the opponent's
	// portrait and words.
	static void BattleChoice(GameObject view, string prefix, string character)
	{
		// An empty prefix selects SingleSelectBattleDoors and any other DuelSelectBattleDoors;
		// with the prefix Player2/ the component goes on Player2/Doors.
		Add<Animation>(prefix + "Doors", view).AddState(prefix == "" ? "SingleSelectBattleDoors" : "DuelSelectBattleDoors", 0.5f, false);
		// under keeps its trailing slash so the names below append directly, for example
		// Player1/Under/Map Name.
		string under = prefix + "Under/";
		Sprites(view, under + "Icon", under + character);
		Labels(view, under + "Map Name", under + "Side Character Name Text", under + "Side Character Text", under + "Date/Day", under + "Date/Month");
		// The character portrait gets both a position tween and an alpha tween on the same object
		// as its sprite.
		Add<TweenPosition>(under + character, view);
		Add<TweenAlpha>(under + character, view);
	}
}
