// The engine's part for the start: builds each scene's objects (blank, no art) as the scenes' scripts look them up,
// sets their inspector fields and registers the prefabs they instantiate.
using System;
using System.IO;
using UnityEngine;

public static partial class Scenes
{
	public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "Data");

	public static void Register()
	{
		EngineHost.RegisterScene("Init", Init);
		EngineHost.RegisterScene("Intro", Intro);
		EngineHost.RegisterScene("FirstMenu", FirstMenu);
		RegisterBattle();
		RegisterOffline();
		RegisterOnline();
		RegisterMenus();
		// The language file, as a TextAsset under Resources would be (GameInitialize sets "English").
		EngineHost.RegisterResource("English", Data("English.txt"));
	}

	// Each part of the game registers its own scenes in its own file (Scenes.Battle.cs, Scenes.Offline.cs, ...).
	static partial void RegisterBattle();
	static partial void RegisterOffline();
	static partial void RegisterOnline();
	static partial void RegisterMenus();

	// The object at a slash-separated path under parent (or at the root), made where it is missing.
	public static GameObject Make(string path, GameObject parent = null)
	{
		foreach (string part in path.Split('/'))
		{
			Transform found = parent != null ? parent.transform.Find(part) : null;
			if (found == null)
			{
				GameObject go = new GameObject(part);
				if (parent != null)
				{
					go.transform.parent = parent.transform;
					go.layer = parent.layer;
				}
				found = go.transform;
			}
			parent = found.gameObject;
		}
		return parent;
	}

	public static T Add<T>(string path, GameObject parent = null) where T : Component
	{
		GameObject go = Make(path, parent);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// A blank prefab with the given children.
	public static GameObject Prefab(string name, params string[] children)
	{
		GameObject go = EngineHost.Prefab(new GameObject(name));
		foreach (string child in children) Make(child, go);
		return go;
	}

	// NGUI's root with its camera, on the UI layer; the finger reaches what lies under it.
	public static GameObject UIRoot()
	{
		GameObject root = GameObject.Find("/UI Root (2D)");
		if (root != null) return root;
		root = new GameObject("UI Root (2D)");
		root.layer = UILayer;
		root.AddComponent<UIRoot>();
		Add<Camera>("Camera", root).orthographic = true;
		Add<UICamera>("Camera", root);
		return root;
	}

	public const int UILayer = 8;

	public static TextAsset Data(string file)
	{
		return new TextAsset(File.ReadAllText(Path.Combine(DataFolder, file)));
	}

	static void Init()
	{
		GameInitialize init = Add<GameInitialize>("GameInitialize");
		foreach (var field in typeof(GameInitialize).GetFields())
			if (field.FieldType == typeof(UIFont)) field.SetValue(init, Add<UIFont>("Fonts/" + field.Name));

		GameObject transition = Prefab("MenuTransition", "Camera/Panel/snapshotTexture");
		transition.transform.Find("Camera/Panel/snapshotTexture").gameObject.AddComponent<UITexture>();
		transition.AddComponent<Animation>().AddState("transition", 0.5f, false);
		Add<TransitionController>("TransitionController").menuTransitionPrefab = transition;

		Add<MusicController>("MusicController").music = new[] {
			new AudioClip("assaultwave", 60f), new AudioClip("allied", 60f), new AudioClip("axis", 60f) };
	}

	static void Intro()
	{
		Make("Camera/Panel/tap", UIRoot()).AddComponent<BoxCollider>();
		Add<global::Intro>("Intro");
	}

	static void FirstMenu()
	{
		GameObject menu = Make("Camera/Anchor/Menu", UIRoot());
		foreach (string button in new[] { "Onsamedeviceplay", "Helpbutton", "RankingsButton", "OtherButton", "StoreButton",
			"SettingsButton", "GameCenterButton", "GooglePlayButton", "EveryPlayButton" })
			Make(button, menu).AddComponent<BoxCollider>();
		Add<UIPanel>("Camera/Anchor/Popup", UIRoot());
		menu.AddComponent<global::FirstMenu>().ratePopupPrefab = RatePopupPrefab();
	}

	static GameObject RatePopupPrefab()
	{
		GameObject popup = UIPrefab("RatePopup", "RateNow", "RateLater", "NoThanks", "Alarm Text");
		popup.transform.Find("Alarm Text").gameObject.AddComponent<UILabel>();
		popup.AddComponent<RatePopup>();
		return popup;
	}
}
