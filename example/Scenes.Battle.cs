// The engine's part for the battle: the game menu, quick play, the battle scene (LevelInitialize) with its maps,
// the summary and the map preview, with the blank prefabs the scripts load or instantiate.
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public static partial class Scenes
{
	// The battlefield: ground from -500 to 500 on x and z, the lines at 430, the camera straight above the
	// middle. The UI hangs far below the ground, out of the way of the rays into the battlefield.
	public const float BorderDistance = 430f;
	/// <summary>
	/// LevelInitialize and SummaryScene move the UI root here as their last step. The ground's box
	/// spans y from -10 to 0 (center -5, height 10), so a ray cast down from the camera at y 780
	/// meets the ground about a thousand units before it could reach anything of the UI.
	/// </summary>
	static readonly Vector3 UIPlace = new Vector3(0, -1000, 0);

	/// <summary>
	/// Each builder runs under the name given here, which is the name Program passes to
	/// Application.LoadLevel or waits for in loadedLevelName. RegisterBattlePrefabs fills the
	/// prefabs dictionary that LevelInitialize, InGameMenuObject, MapScene and SummaryScene index
	/// into, so any of them that ran before it would throw on the null dictionary.
	/// </summary>
	static partial void RegisterBattle()
	{
		LayerMask.SetLayerName(UILayer, "UILayer");
		LayerMask.SetLayerName(9, "PlayerUnits");
		LayerMask.SetLayerName(10, "PlayerUnits2");
		EngineHost.RegisterScene("GameMenu", GameMenuScene);
		// TutorialPlay satisfies the QuickPlay constraint, so both modes share one builder and
		// differ only in the component type it adds.
		EngineHost.RegisterScene("QuickPlay", QuickPlayScene<QuickPlay>);
		EngineHost.RegisterScene("TutorialPlay", QuickPlayScene<TutorialPlay>);
		EngineHost.RegisterScene("LevelInitialize", LevelInitialize);
		// Each map scene passes its victory location positions: map1 has one at the origin, and
		// map16 has two on the diagonal at (120, 0, 120) and (-120, 0, -120). Both names match the
		// sprites listed in LoadingViewPrefab's atlas.
		EngineHost.RegisterScene("map1", () => MapScene("map1", new Vector3(0, 0, 0)));
		EngineHost.RegisterScene("map16", () => MapScene("map16", new Vector3(120, 0, 120), new Vector3(-120, 0, -120)));
		EngineHost.RegisterScene("Summary", SummaryScene);
		EngineHost.RegisterScene("BattleSelection", BattleSelectionScene);
		RegisterBattlePrefabs();
	}

	// The transition object that menu scenes carry (the first one stays; later copies remove themselves).
	public static void AddTransition()
	{
		// The Find on the next line expects this path under the prefab; if the path were missing,
		// reading gameObject from the null result would throw.
		GameObject transition = Prefab("MenuTransition", "Camera/Panel/snapshotTexture");
		transition.transform.Find("Camera/Panel/snapshotTexture").gameObject.AddComponent<UITexture>();
		transition.AddComponent<Animation>().AddState("transition", 0.5f, false);
		Add<TransitionController>("TransitionController").menuTransitionPrefab = transition;
	}

	// NGUI's root as the battle and summary scenes use it: 1024 units high, seen by an orthographic camera.
	// The scene moves it to its place once its children are made (Make keeps their world positions).
	static GameObject BattleUIRoot()
	{
		GameObject root = UIRoot();
		// NGUI scales the root by 2 divided by the manual height, so 1024 UI units become 2 world
		// units. An orthographic size of 1 shows exactly 2 world units of height, so the screen is
		// 1024 UI units high. Program.HudPoint and Program.Carry convert between these units and
		// screen points through this camera.
		root.GetComponent<UIRoot>().manualHeight = 1024;
		root.transform.Find("Camera").GetComponent<Camera>().orthographicSize = 1f;
		return root;
	}

	// A blank prefab on the UI layer.
	static GameObject UIPrefab(string name, params string[] children)
	{
		GameObject go = EngineHost.Prefab(new GameObject(name));
		// The layer is set on the root only. Program.HudPoint and Program.Carry pass the layer of
		// the HUD or of the item to NGUITools.FindCameraForLayer to reach the UI camera.
		go.layer = UILayer;
		foreach (string child in children) Make(child, go);
		return go;
	}

	static void Buttons(GameObject parent, params string[] paths)
	{
		// NGUI's UICamera sends presses and clicks only to objects with a collider, so the box
		// collider is what makes each path act as a button.
		foreach (string path in paths) Add<BoxCollider>(path, parent);
	}

	static void Labels(GameObject parent, params string[] paths)
	{
		foreach (string path in paths) Add<UILabel>(path, parent);
	}

	static void Sprites(GameObject parent, params string[] paths)
	{
		foreach (string path in paths) Add<UISprite>(path, parent);
	}

	public static GameObject AlarmPopupPrefab()
	{
		GameObject popup = UIPrefab("AlarmPopup");
		Buttons(popup, "YesButton", "NoButton");
		Labels(popup, "Alarm Text");
		popup.AddComponent<AlarmPopup>();
		return popup;
	}

	static void GameMenuScene()
	{
		AddTransition();
		GameObject ui = UIRoot();
		GameObject menu = Make("Camera/Anchor/GameMenu", ui);
		Buttons(menu, "Onlineduelbutton", "Ondeviceduelbutton", "Singlebattlebutton", "mainmenubutton", "buygamestorebutton",
			"Newcampaignbutton", "Resumecampaignbutton", "Quickplaybutton", "REC Button");
		Add<UICheckbox>("REC Button", menu);
		Add<UIPanel>("Camera/Anchor/Popup", ui);
		// The global:: prefix makes the name resolve to the top-level GameMenu type, not to any
		// member of Scenes spelled the same.
		global::GameMenu gameMenu = menu.AddComponent<global::GameMenu>();
		gameMenu.alarmPopupPrefab = AlarmPopupPrefab();
		gameMenu.ratePopupPrefab = RatePopupPrefab();
	}

	// The loopback communication object the offline modes register their players with; kept into the battle.
	public static void AddLoopback()
	{
		GameObject comm = new GameObject("LoopbackComm");
		comm.tag = "Communication";
		comm.AddComponent<LoopbackComm>();
	}

	static void QuickPlayScene<T>() where T : QuickPlay
	{
		AddLoopback();
		T play = Add<T>("QuickPlay");
		// The loading view prefab is built anew each time this scene loads; it is not taken from
		// the prefabs dictionary.
		play.loadingView = LoadingViewPrefab();
		play.mapDefinitionJson = Data("maps.json");
		play.nationDefinitionJson = Data("nations.json");
		play.unitDefinitionJson = Data("units.json");
		play.commandDefinitionJson = Data("commands.json");
	}

	// The overlay every mode instantiates before it loads LevelInitialize.
	public static GameObject LoadingViewPrefab()
	{
		GameObject view = UIPrefab("LoadingView");
		Sprites(view, "Camera/Anchor/Background/blackbg", "Camera/Anchor/Panel/Loading View/ImageHolder/MapImage");
		Labels(view, "Camera/Anchor/Panel/Loading View/MapName", "Camera/Anchor/Panel/Loading View/MapNameTip");
		Add<Animation>("Camera/Anchor/Panel", view).AddState("loadingview", 1f, false);
		UIAtlas maps = view.AddComponent<UIAtlas>();
		// There is one blank sprite per map scene registered in RegisterBattle, each under the
		// same name as its scene.
		foreach (string map in new[] { "map1", "map16" }) maps.spriteList.Add(new UIAtlas.Sprite { name = map });
		view.AddComponent<LoadingView>().mapImageAtlases = new[] { maps };
		return view;
	}

	static void LevelInitialize()
	{
		GameObject ui = BattleUIRoot();
		GameObject camera = ui.transform.Find("Camera").gameObject;
		// Together with "4 Menu" added by InGameMenuObject, these give the UI camera children
		// numbered 1 to 5.
		foreach (string panel in new[] { "1 Dynamic", "2 UI", "3 Tutorial", "5 Views" })
			Add<UIPanel>(panel, camera);

		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		Camera view = main.AddComponent<Camera>();
		// With the camera at y 780, the ground's top face at y 0 is 780 units away, well inside
		// the clip range from 1 to 3000.
		view.nearClipPlane = 1f;
		view.farClipPlane = 3000f;
		main.transform.position = new Vector3(0, 780, 0);
		// Rotating 90 degrees about x turns the camera's forward (0, 0, 1) into (0, -1, 0), which
		// points straight down. Its up (0, 1, 0) becomes (0, 0, 1), so screen up runs along +z.
		main.transform.rotation = Quaternion.AngleAxis(90f, Vector3.right);
		main.AddComponent<CameraShake>();

		GameObject game = new GameObject("Game");
		game.tag = "GameController";
		GameController controller = game.AddComponent<GameController>();
		game.AddComponent<GameLoop>();
		// The same HUD prefab fills both the normal and the widescreen slot, so whichever slot the
		// controller picks, the local player gets the HUD from PlayerHUDPrefab with the strip that
		// Program.ReadyItems reads.
		controller.playerUIPrefab = controller.playerUIPrefabWidescreen = prefabs["PlayerHUD"];
		controller.inactivePlayerUIPrefab = controller.inactivePlayerUIPrefabWidescreen = prefabs["InactivePlayerHUD"];
		controller.unitStatusIndicatorPrefab = prefabs["UnitIndicators"];
		controller.unitStatusIndicatorFlippedPrefab = prefabs["UnitIndicatorsFlipped"];
		controller.terrainDefinitionJson = Data("terrain.json");
		controller.victoryViewPrefab = prefabs["VictoryView"];
		controller.bpIndicatorPrefab = prefabs["BPIndicator"];
		controller.commandDeployedSound = new AudioClip("command deployed", 1f);

		// The lines each side has to cross, named by the attack direction that scores there, on both axes
		// since the battle runs along z or x; the outer limits lie beyond them.
		for (int i = 0; i < 4; i++)
		{
			// For i = 0 the box stays at (0, 50, 430), 1000 wide on x and 40 deep on z, and is
			// named "North border 0". For i = 1 it turns to (430, 50, 0). For i = 2 it becomes
			// "South border 2" at (0, 50, -430), and for i = 3 it sits at (-430, 50, 0). The outer
			// limits lie 60 further out, at 490, and are 1200 long.
			Quaternion turn = Quaternion.AngleAxis(90f * i, Vector3.up);
			Trigger((i < 2 ? "North border " : "South border ") + i, turn * new Vector3(0, 50, BorderDistance), turn * new Vector3(1000, 100, 40))
				.AddComponent<Border>();
			Trigger("Outer limit " + i, turn * new Vector3(0, 50, BorderDistance + 60), turn * new Vector3(1200, 100, 40))
				.AddComponent<OuterLimit>();
		}

		InGameMenuObject(camera);
		ui.transform.position = UIPlace;
	}

	// An invisible trigger box on the Ignore Raycast layer, so the deploy rays pass it.
	static GameObject Trigger(string name, Vector3 position, Vector3 size, GameObject parent = null)
	{
		GameObject go = Make(name, parent);
		go.layer = 2;
		// The position is set after Make as a world position, so it holds whether the parent is
		// null or a map object.
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		// The turned size can come out negative. For i = 1 in LevelInitialize, (1000, 100, 40)
		// turns into (40, 100, -1000), and the absolute values give a 40 by 100 by 1000 box.
		box.size = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z));
		box.isTrigger = true;
		return go;
	}

	static void InGameMenuObject(GameObject camera)
	{
		GameObject menu = Make("4 Menu/InGameMenu", camera);
		GameObject holder = Make("Holder", menu);
		Buttons(holder, "HelpButton", "PauseResumeButton", "StartStopButton", "MenuButton", "StartMenuButton");
		Labels(holder, "PauseResumeButton/Label", "StartStopButton/Label");
		Sprites(holder, "PauseResumeButton/Icon", "StartStopButton/Icon", "StartMenuButton/Background", "engineup", "enginelower");
		InGameMenu inGameMenu = menu.AddComponent<InGameMenu>();
		// The array is indexed by InGameMenu.State cast to int. Only the Help and Menu slots are
		// filled, the Menu slot with the alarm popup; the other four entries stay null.
		inGameMenu.statePrefabs = new GameObject[6];
		inGameMenu.statePrefabs[(int)InGameMenu.State.Help] = prefabs["HelpView"];
		inGameMenu.statePrefabs[(int)InGameMenu.State.Menu] = prefabs["AlarmPopup"];
	}

	// A map scene: ground, a forest and a mud patch, the victory locations, a collectible spawner, and the
	// tutorial, which looks up the match when it wakes.
	static void MapScene(string name, params Vector3[] locations)
	{
		GameObject map = new GameObject(name);
		BoxCollider ground = Add<BoxCollider>("Terrain", map);
		// A center of -5 with a height of 10 puts the top face at y 0 and the bottom at y -10. The
		// 1000 by 1000 size spans -500 to 500 on x and z.
		ground.center = new Vector3(0, -5, 0);
		ground.size = new Vector3(1000, 10, 1000);
		// The forest and the mud patch mirror each other through the origin, at (-150, -60) and
		// (150, 60) on x and z, and each is 120 by 80.
		Trigger("Forest", new Vector3(-150, 10, -60), new Vector3(120, 20, 80), map).AddComponent<TerrainModifier>().terrainModifierId = 0;
		Trigger("Mud", new Vector3(150, 10, 60), new Vector3(120, 20, 80), map).AddComponent<TerrainModifier>().terrainModifierId = 1;

		for (int i = 0; i < locations.Length; i++)
		{
			GameObject location = Make("VictoryLocation" + i, map);
			// Like the triggers, the location sits on layer 2 so deploy rays pass through it. With
			// radius 40, map16's two locations, about 339 apart, do not touch.
			location.layer = 2;
			location.transform.position = locations[i];
			SphereCollider sphere = location.AddComponent<SphereCollider>();
			sphere.radius = 40f;
			sphere.isTrigger = true;
			Add<UISprite>("Counter", location);
			Add<Renderer>("Flag", location);
			VictoryLocation victory = location.AddComponent<VictoryLocation>();
			victory.id = i;
			victory.seedTime = 5f;
			victory.bpIndicatorPrefab = prefabs["BPIndicator"];
			// Each flag texture stands at the same index as its nation.
			victory.nations = new List<string> { "GE", "US" };
			victory.textures = new List<Texture2D> { new Texture2D(64, 64) { name = "ge_flag" }, new Texture2D(64, 64) { name = "us_flag" } };
		}

		CollectibleSpawner spawner = Add<CollectibleSpawner>("CollectibleSpawner", map);
		spawner.collectibleDefinitionJson = Data("collectibles.json");
		spawner.respawnSeconds = 15f;
		// The bounds are centred at (0, 100, 0) with no height, so they cover x from -150 to 150
		// and z from -100 to 100 on the plane y = 100.
		spawner.area = new Bounds(new Vector3(0, 100, 0), new Vector3(300, 0, 200));

		// All five tutorial states use the one shared TutorialStep prefab.
		Add<Tutorial>("Tutorial", map).statePrefabs = new[] { prefabs["TutorialStep"], prefabs["TutorialStep"],
			prefabs["TutorialStep"], prefabs["TutorialStep"], prefabs["TutorialStep"] };
	}

	static void SummaryScene()
	{
		AddTransition();
		GameObject ui = BattleUIRoot();
		Add<UIPanel>("Camera/Anchor/Panel", ui);
		ui.transform.position = UIPlace;
		Add<Achievements>("Achievements").achievementsDefinitionJson = Data("achievements.json");
		Summary summary = Add<Summary>("Summary");
		// These are the five views built in SummaryPrefabs, in this order. After a quick play,
		// Program.PrintSummary waits for a SingleBattleSummary object and reads its labels.
		summary.statePrefabs = new[] { prefabs["SingleBattleSummary"], prefabs["SingleSummary"], prefabs["OnlineSummary"],
			prefabs["DuelSummary"], prefabs["SingleCampaignEnding"] };
	}

	// The map preview the battle selection screens load: a camera for each mode, the bouncing spot and a spot
	// on each map's victory location.
	static void BattleSelectionScene()
	{
		GameObject root = new GameObject("BattleSelectionRoot");
		BattleSelection selection = Add<BattleSelection>("BattleSelection", root);
		selection.singleplayerCamera = Make("BattleSelection/SingleplayerCamera", root);
		selection.multiplayerCamera = Make("BattleSelection/MultiplayerCamera", root);
		Make("static/VLSpot", root);
		// Integer division lays the spots on a grid four wide with 40 between them. i = 1 to 3 go
		// to x 40, 80 and 120 on z 0, i = 4 to 7 go to x 0 to 120 on z 40, and i = 16 sits alone
		// at (0, 0, 160).
		for (int i = 1; i <= 16; i++)
			Make("static/victoryLocation" + i, root).transform.position = new Vector3(40 * (i % 4), 0, 40 * (i / 4));
	}

	static Dictionary<string, GameObject> prefabs;

	static void RegisterBattlePrefabs()
	{
		// A new dictionary replaces any earlier one, so a second call rebuilds every prefab.
		prefabs = new Dictionary<string, GameObject>();
		prefabs["BPIndicator"] = UIPrefab("BPIndicator");
		Labels(prefabs["BPIndicator"], "Label");
		prefabs["BPIndicator"].AddComponent<BPIndicator>();
		prefabs["AlarmPopup"] = AlarmPopupPrefab();
		prefabs["HelpView"] = ViewPrefab("HelpView");
		prefabs["TutorialStep"] = ViewPrefab("TutorialStep");
		Add<UISpriteAnimation>("Tutorial Face", prefabs["TutorialStep"]);
		Sprites(prefabs["TutorialStep"], "marker", "markerGE");
		prefabs["PlayerHUD"] = PlayerHUDPrefab();
		prefabs["InactivePlayerHUD"] = UIPrefab("InactivePlayerHUD");
		BattlePoints(prefabs["InactivePlayerHUD"]);
		prefabs["InactivePlayerHUD"].AddComponent<UIInactivePlayerHUD>();
		prefabs["UnitIndicators"] = IndicatorsPrefab("UnitIndicators");
		prefabs["UnitIndicatorsFlipped"] = IndicatorsPrefab("UnitIndicatorsFlipped");
		prefabs["VictoryView"] = UIPrefab("VictoryView", "VictoryTexts", "DefeatTexts");
		Add<UISpriteAnimation>("FlagHolder/Flag", prefabs["VictoryView"]);
		Sprites(prefabs["VictoryView"], "SideIcon", "Character");
		SummaryPrefabs();

		// MiniJSON turns units.json into a list of dictionaries. Each entry needs string "prefab"
		// and "type" values, or the casts and lookups throw. Type "Infantry" builds a squad,
		// "Stationary" builds a bunker, and any other type builds a vehicle; each result is
		// registered under "#Units/" plus the prefab name.
		foreach (object o in (List<object>)Json.Deserialize(Data("units.json").text))
		{
			Dictionary<string, object> unit = (Dictionary<string, object>)o;
			string prefab = (string)unit["prefab"], type = (string)unit["type"];
			EngineHost.RegisterResource("#Units/" + prefab, type == "Infantry" ? Infantry(prefab)
				: type == "Stationary" ? Armour(prefab, false) : Armour(prefab, true));
		}

		// The three command prefabs go under "#Commands/". The firstaid and clear effects go under
		// "#Effects/" and, since Blast builds them, they carry a two-second DelayedDestroy.
		// Program.Target aims a command whose prefab is "firstaid" at the most hurt own unit.
		GameObject artillery = Prefab("artystrike");
		artillery.AddComponent<Artillery>().explosion = Blast("artillery explosion");
		EngineHost.RegisterResource("#Commands/artystrike", artillery);
		GameObject mortar = Prefab("mortar");
		mortar.AddComponent<Mortar>().explosion = Blast("mortar explosion");
		EngineHost.RegisterResource("#Commands/mortar", mortar);
		GameObject airstrike = Prefab("airstrike");
		Airstrike strike = airstrike.AddComponent<Airstrike>();
		strike.explosion = Blast("bomb explosion");
		strike.usPlane = Prefab("us plane");
		strike.gePlane = Prefab("ge plane");
		EngineHost.RegisterResource("#Commands/airstrike", airstrike);
		EngineHost.RegisterResource("#Effects/firstaid", Blast("firstaid"));
		EngineHost.RegisterResource("#Effects/clear", Blast("clear"));

		// Each collectible in collectibles.json, the same data MapScene gives the spawner, gets a
		// trigger sphere of radius 15 on layer 2 and is registered under "#Collectibles/" plus its
		// prefab name.
		foreach (object o in (List<object>)Json.Deserialize(Data("collectibles.json").text))
		{
			string prefab = (string)((Dictionary<string, object>)o)["prefab"];
			GameObject crate = Prefab(prefab);
			crate.layer = 2;
			SphereCollider sphere = crate.AddComponent<SphereCollider>();
			sphere.radius = 15f;
			sphere.isTrigger = true;
			crate.AddComponent<Collectible>();
			EngineHost.RegisterResource("#Collectibles/" + prefab, crate);
		}
	}

	// A view with a done (step) and a back (skip) button.
	static GameObject ViewPrefab(string name)
	{
		// Both HelpView and TutorialStep are built here, so both carry TutorialView with the same
		// two buttons.
		GameObject view = UIPrefab(name);
		Buttons(view, "StepButton", "SkipButton");
		view.AddComponent<TutorialView>();
		return view;
	}

	static void BattlePoints(GameObject hud)
	{
		// The bar is scaled to 400 by 24, and the next line moves it left by -200, half of that
		// width.
		Add<UIFilledSprite>("BattlePoints/Bar", hud).transform.localScale = new Vector3(400, 24, 1);
		hud.transform.Find("BattlePoints/Bar").localPosition = new Vector3(-200, 0, 0);
		Labels(hud, "BattlePoints/Points");
		Sprites(hud, "BattlePoints/Glow Effect", "BattlePoints/Victory Text", "BattlePoints/Side Icon Holder/Side Icon");
		hud.transform.Find("BattlePoints").localPosition = new Vector3(0, 980, 0);
	}

	// The local player's HUD: battle points, the deploy line, the scrolling strip of units and commands at the
	// bottom and the deploy area above it (the lower half of the screen).
	static GameObject PlayerHUDPrefab()
	{
		GameObject hud = UIPrefab("PlayerHUD");
		BattlePoints(hud);
		Sprites(hud, "DeployLine");
		UIScrollMenu menu = Add<UIScrollMenu>("Menu", hud);
		// The cell height of 150 equals the deploy area's y of 150. Program.PlayBattle picks
		// deploy spots with y from 170 to 470, which lies inside the band from 150 to 150 plus the
		// areaHeight of 350.
		menu.cellWidth = 120f;
		menu.cellHeight = 150f;
		menu.unitSlotPrefab = SlotPrefab("UnitSlot", true);
		menu.commandSlotPrefab = SlotPrefab("CommandSlot", false);
		UIDeployementArea area = Add<UIDeployementArea>("DeployArea", hud);
		area.transform.localPosition = new Vector3(0, 150, 0);
		area.areaHeight = 350f;
		hud.AddComponent<UIPlayerHUD>();
		return hud;
	}

	static GameObject SlotPrefab(string name, bool unit)
	{
		GameObject slot = UIPrefab(name);
		// The UIMenuItem goes onto the Icon child, not onto the slot itself. Program.ReadyItems
		// finds it with GetComponentsInChildren from the HUD's menu, and Program.Drop presses that
		// Icon object.
		Labels(slot, "Arrow/Icon Label");
		slot.AddComponent<UIMenuSlot>();
		GameObject icon = Make("Icon", slot);
		Add<UISprite>("Sprite/Icon Sprite", icon).transform.localScale = new Vector3(100, 100, 1);
		Sprites(icon, "Sprite/Outline Sprite", "Sprite/cooldownGO/Cooldown Sprite", "Selection Indicator/Arrows", "Selection Indicator/Circle");
		if (unit)
		{
			Labels(icon, "Shortname Label");
			UIMenuItemUnit item = icon.AddComponent<UIMenuItemUnit>();
			item.tankCooldownSound = new AudioClip("tank ready", 1f);
			item.infantryCooldownSound = new AudioClip("infantry ready", 1f);
		}
		else
		{
			UIMenuItemCommand item = icon.AddComponent<UIMenuItemCommand>();
			item.cooldownSound = new AudioClip("command ready", 1f);
			// Each command slot builds its own selector prefabs. The unit selector has a circle
			// and a label, and the location selector has only a target and a line.
			item.unitSelectorPrefab = UIPrefab("UnitSelector");
			Sprites(item.unitSelectorPrefab, "Target", "UnitCircle", "Line");
			Labels(item.unitSelectorPrefab, "Label");
			item.unitSelectorPrefab.AddComponent<UnitSelector>();
			item.locationSelectorPrefab = UIPrefab("LocationSelector");
			Sprites(item.locationSelectorPrefab, "Target", "Line");
			item.locationSelectorPrefab.AddComponent<LocationSelector>();
		}
		return slot;
	}

	static GameObject IndicatorsPrefab(string name)
	{
		GameObject indicators = UIPrefab(name);
		Sprites(indicators, "Own command", "Enemy command", "Cover indicator", "Sideholder/Side");
		Add<UIFilledSprite>("Health", indicators);
		Labels(indicators, "Short Name");
		indicators.AddComponent<UIUnitIndicators>();
		return indicators;
	}

	static GameObject Fx(string name)
	{
		GameObject fx = Prefab(name);
		fx.AddComponent<DummyFX>();
		return fx;
	}

	// A passing effect that removes itself.
	static GameObject Blast(string name)
	{
		GameObject blast = Fx(name);
		blast.AddComponent<DelayedDestroy>().delaySeconds = 2f;
		return blast;
	}

	static void UnitAnimations(GameObject go)
	{
		// Soldiers and armour share these six states: firing and dying, each in a soft and a hard
		// form, besides idle and run.
		Animation animation = go.AddComponent<Animation>();
		animation.AddState("idle", 2f, true);
		animation.AddState("run", 1f, true);
		animation.AddState("fire soft", 0.5f, false);
		animation.AddState("fire hard", 0.5f, false);
		animation.AddState("die soft", 2f, false);
		animation.AddState("die hard", 2f, false);
	}

	// A squad of three soldiers moved by a character controller.
	static GameObject Infantry(string name)
	{
		GameObject unit = Prefab(name, "Squad");
		unit.AddComponent<InfantryUnit>();
		// The controller is read back right after InfantryUnit is added and is configured at once,
		// so it must exist by then. Its capsule is 14 high and centred at y 7, so it runs from y 0
		// to 14 and stands on the ground's top face.
		CharacterController controller = unit.GetComponent<CharacterController>();
		controller.radius = 6f;
		controller.height = 14f;
		controller.center = new Vector3(0, 7, 0);
		for (int i = 0; i < 3; i++)
		{
			GameObject man = Make("Squad/Soldier" + i, unit);
			// For i = 0, 1 and 2 the soldiers sit at x -4, 0 and 4 along the squad's local x.
			man.transform.localPosition = new Vector3(4 * (i - 1), 0, 0);
			Make("weaponSoftFX", man);
			Make("weaponHardFX", man);
			Soldier soldier = man.AddComponent<Soldier>();
			soldier.weaponSoftEffectPrefab = Fx("rifle fire");
			soldier.weaponHardEffectPrefab = Fx("grenade throw");
			soldier.softHitEffectPrefab = Fx("rifle hit");
			soldier.hardHitEffectPrefab = Fx("grenade hit");
			// The chained assignment makes all three death-sound fields share one empty array.
			soldier.dieSoftSound = soldier.dieHardSound = soldier.dieFlameSound = new AudioClip[0];
			UnitAnimations(man);
		}
		return unit;
	}

	// A vehicle on a rigidbody with its back wheels (tanks carry a turret), or a bunker that drops into place.
	static GameObject Armour(string name, bool vehicle)
	{
		GameObject unit = Prefab(name, "weaponSoftFX", "destroyedSmokeFX");
		unit.AddComponent<Rigidbody>();
		BoxCollider box = unit.AddComponent<BoxCollider>();
		// A vehicle's box is longer on z (18) than on x (12), while a bunker's is square at 14 by
		// 14. With center y 4 and height 8, both boxes reach from y 0 to 8 in local space.
		box.size = vehicle ? new Vector3(12, 8, 18) : new Vector3(14, 8, 14);
		box.center = new Vector3(0, 4, 0);
		// String.EndsWith(string) compares by the current culture, which Program.Main sets to
		// invariant. A vehicle whose prefab name ends in "_tank", and every bunker, puts the hard
		// weapon effect under Visual/turret; other vehicles keep it on the unit itself.
		Make(name.EndsWith("_tank") || !vehicle ? "Visual/turret/weaponHardFX" : "weaponHardFX", unit);
		UnitAnimations(unit);
		if (vehicle)
		{
			// Only the two back wheels get wheel colliders.
			Add<WheelCollider>("Visual/Wheels/Left/Back", unit);
			Add<WheelCollider>("Visual/Wheels/Right/Back", unit);
			VehicleUnit v = unit.AddComponent<VehicleUnit>();
			v.weaponSoftEffectPrefab = Fx("machine gun fire");
			v.weaponHardEffectPrefab = Fx("cannon fire");
			v.softHitEffectPrefab = Fx("machine gun hit");
			v.hardHitEffectPrefab = Fx("shell hit");
			v.destroyedSmokeEffectPrefab = Fx("smoke");
		}
		else
		{
			// The bunker gets the same five effects as a vehicle, set on a StationaryUnit instead
			// of a VehicleUnit.
			StationaryUnit s = unit.AddComponent<StationaryUnit>();
			s.weaponSoftEffectPrefab = Fx("machine gun fire");
			s.weaponHardEffectPrefab = Fx("cannon fire");
			s.softHitEffectPrefab = Fx("machine gun hit");
			s.hardHitEffectPrefab = Fx("shell hit");
			s.destroyedSmokeEffectPrefab = Fx("smoke");
		}
		return unit;
	}

	// The summary views with the objects their scripts look up.
	static void SummaryPrefabs()
	{
		// The list item and unlock item prefabs are shared by the summary views below; the duel
		// view takes only the list item.
		GameObject listItem = UIPrefab("SummaryListItem");
		Sprites(listItem, "Icon Holder/Icon");
		Labels(listItem, "Amount", "TypeName");
		GameObject unlock = UIPrefab("UnlockItem");
		Sprites(unlock, "Icon");
		Labels(unlock, "Name", "Description");

		GameObject battle = UIPrefab("SingleBattleSummary");
		// Program.PrintSummary reads "Outcome Label" and both "BattlepointsLabel" texts from the
		// shown SingleBattleSummary through these paths.
		Labels(battle, "Outcome Label", "Player1/BattlepointsLabel", "Player2/BattlepointsLabel");
		Buttons(battle, "Footer/menubutton", "Footer/ShareButton");
		Add<UIGrid>("SummaryScrollPanel/Player1 List", battle);
		Add<UIGrid>("SummaryScrollPanel/Player2 List", battle);
		SingleBattleSummary battleView = battle.AddComponent<SingleBattleSummary>();
		battleView.listItemPrefab = listItem;
		battleView.achievementUnlockPrefab = battleView.unitCommandUnlockPrefab = unlock;
		prefabs["SingleBattleSummary"] = battle;

		GameObject single = UIPrefab("SingleSummary");
		Labels(single, "Outcome Label", "Player1/BattlepointsLabel", "Player2/BattlepointsLabel");
		Buttons(single, "Footer/donebutton", "Footer/menubutton", "Footer/ShareButton");
		Add<UIGrid>("Player1/SummaryGrid", single);
		Add<UIGrid>("Player2/SummaryGrid", single);
		Add<UIGrid>("UnlockScrollPanel/List", single);
		SingleSummary singleView = single.AddComponent<SingleSummary>();
		singleView.listItemPrefab = listItem;
		singleView.achievementUnlockPrefab = singleView.unitCommandUnlockPrefab = unlock;
		prefabs["SingleSummary"] = single;

		GameObject online = UIPrefab("OnlineSummary");
		Labels(online, "Outcome Label", "Player1/BattlepointsLabel", "Player1/playerNameLabel", "Player2/BattlepointsLabel",
			"Player2/playerNameLabel");
		Buttons(online, "Footer/menubutton", "Footer/againbutton", "Footer/ShareButton");
		Add<UIGrid>("SummaryScrollPanel/Player1 List", online);
		Add<UIGrid>("SummaryScrollPanel/Player2 List", online);
		Add<UIGrid>("UnlockScrollPanel/List", online);
		OnlineSummary onlineView = online.AddComponent<OnlineSummary>();
		onlineView.listItemPrefab = listItem;
		onlineView.achievementUnlockPrefab = onlineView.unitCommandUnlockPrefab = unlock;
		prefabs["OnlineSummary"] = online;

		GameObject duel = UIPrefab("DuelSummary");
		Buttons(duel, "ShareButton", "Player1Container/Donebutton", "Player2Container/Donebutton");
		// The duel view repeats the outcome label, the battle point labels and the grids under
		// each of its two player containers.
		foreach (string container in new[] { "Player1Container", "Player2Container" })
		{
			Labels(duel, container + "/Outcome Label", container + "/Player1/BattlepointsLabel", container + "/Player2/BattlepointsLabel");
			Add<UIGrid>(container + "/ListScrollPanel/Player1 SummaryGrid", duel);
			Add<UIGrid>(container + "/ListScrollPanel/Player2 SummaryGrid", duel);
		}
		duel.AddComponent<DuelSummary>().listItemPrefab = listItem;
		prefabs["DuelSummary"] = duel;

		GameObject ending = UIPrefab("SingleCampaignEnding");
		SingleCampaignEnding endingView = ending.AddComponent<SingleCampaignEnding>();
		// The ending view holds one prefab per side's ending, and each is an empty object on the
		// UI layer.
		endingView.germanEnding = UIPrefab("GermanEnding");
		endingView.usEnding = UIPrefab("USEnding");
		prefabs["SingleCampaignEnding"] = ending;
	}
}
