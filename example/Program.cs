// The start: the engine's part (scenes, data, frames, the player's finger) around the game's own scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		EngineHost.SceneLoaded += name => Console.WriteLine("== scene " + name);
		Scenes.Register();
		UnityEngine.Random.generator = new System.Random(7);

		Application.LoadLevel("Start");
		EngineHost.RunUntil(() => Application.loadedLevelName == "Intro", 5f);
		EngineHost.RunSeconds(1f);
		Console.WriteLine("Player taps the intro");
		UICamera.Tap(GameObject.Find("/UI Root (2D)/Camera/Panel/tap"));
		EngineHost.RunUntil(() => Application.loadedLevelName == "FirstMenu", 15f);
		EngineHost.RunSeconds(1f);

		// As after a first run, the tutorial prompt has been seen.
		PlayerPrefs.SetInt("Tutorial", 1);
		Console.WriteLine("Player taps Start");
		UICamera.Tap(GameObject.Find("Anchor/Menu/Onsamedeviceplay"));
		EngineHost.RunUntil(() => Application.loadedLevelName == "GameMenu", 5f);
		EngineHost.RunSeconds(1f);
		Console.WriteLine("Player taps Quick play");
		UICamera.Tap(GameObject.Find("Anchor/GameMenu/Quickplaybutton"));
		PlayBattle();
		PrintSummary();
	}

	public static GameController Game()
	{
		GameObject go = GameObject.FindGameObjectWithTag("GameController");
		return go != null ? go.GetComponent<GameController>() : null;
	}

	// Waits until the battle runs and the loading view has gone (touch is on again).
	public static bool WaitForBattle(float maxSeconds)
	{
		return EngineHost.RunUntil(delegate {
			GameController game = Game();
			UICamera ui = UnityEngine.Object.FindObjectOfType(typeof(UICamera)) as UICamera;
			return game != null && game.gameState == GameController.GameState.Running && ui != null && ui.useTouch;
		}, maxSeconds);
	}

	// The player plays: every two seconds each ready unit is dragged onto the deploy area, and each ready
	// command onto the unit or place it suits.
	static void PlayBattle()
	{
		if (!WaitForBattle(60f)) throw new InvalidOperationException("the battle did not start");
		MatchData match = (MatchData)UnityEngine.Object.FindObjectOfType(typeof(MatchData));
		Player me = Array.Find(match.Players, p => p.isLocal && !p.bot);
		UIPlayerHUD hud = (UIPlayerHUD)me.HUD;
		Console.WriteLine("Battle on " + match.CurrentMapDefinition.map + " to " + match.CurrentMapDefinition.battlepoints
			+ " BP: " + me.data.nation.nation + " (player) against " + match.GetOppositePlayer(me.data.id).data.nation.nation + " (computer)");
		float report = 0f;
		while (Application.loadedLevelName == "LevelInitialize" && Game().gameState == GameController.GameState.Running && Time.time < 1200f)
		{
			foreach (UIMenuItemUnit item in ReadyItems<UIMenuItemUnit>(hud, i => i.unitDefinition.id))
			{
				Vector2 spot = new Vector2(UnityEngine.Random.Range(-400f, 400f), UnityEngine.Random.Range(170f, 470f));
				if (Drop(item, spot))
					Console.WriteLine("t=" + (int)Time.time + "s  player deploys " + item.unitDefinition.name);
			}
			foreach (UIMenuItemCommand item in ReadyItems<UIMenuItemCommand>(hud, i => i.commandDefinition.id))
			{
				BaseUnit target = Target(me, item.commandDefinition);
				if (target != null && Drop(item, HudPoint(hud, target.transform.position)))
					Console.WriteLine("t=" + (int)Time.time + "s  player orders " + item.commandDefinition.name + " on " + target.unitDefinition.name);
			}
			EngineHost.RunSeconds(2f);
			if (Time.time >= report)
			{
				report = Time.time + 20f;
				string line = "t=" + (int)Time.time + "s  score";
				foreach (Player p in match.Players)
					line += "  " + p.data.nation.nation + " " + p.summary.battlepoints;
				Console.WriteLine(line + "  (" + Game().GetUnits().Count + " units on the field)");
			}
		}
	}

	// One ready item of each kind in the HUD's strip (the strip may hold copies of an item).
	static List<T> ReadyItems<T>(UIPlayerHUD hud, Func<T, int> kind) where T : UIMenuItem
	{
		List<T> ready = new List<T>();
		HashSet<int> kinds = new HashSet<int>();
		foreach (T item in hud.menu.GetComponentsInChildren<T>())
			if (!item.cooldown && kinds.Add(kind(item))) ready.Add(item);
		return ready;
	}

	// What a command suits: a place or an enemy unit near the own side, or the own unit worst hurt (most ahead
	// for the others).
	static BaseUnit Target(Player me, CommandDefinition command)
	{
		BaseUnit best = null;
		float bestScore = float.MinValue;
		foreach (BaseUnit unit in Game().GetUnits())
		{
			bool own = unit.playerData.id == me.data.id;
			if (!unit.alive || (own ? command.toenemyunit || command.selector != "unit" : command.selector == "unit" && !command.toenemyunit))
				continue;
			Vector3 screen = Camera.main.WorldToViewportPoint(unit.transform.position);
			float score = own ? (command.prefab == "firstaid" ? -unit.health : screen.y) : -screen.y;
			if (screen.y > 0.45f && score > bestScore)
			{
				bestScore = score;
				best = unit;
			}
		}
		return best;
	}

	// The point of the HUD's plane (in its own units) over a point of the battlefield.
	public static Vector2 HudPoint(UIPlayerHUD hud, Vector3 world)
	{
		Camera ui = NGUITools.FindCameraForLayer(hud.gameObject.layer);
		Vector3 onUI = ui.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(world));
		Vector3 local = hud.transform.worldToLocalMatrix.MultiplyPoint3x4(onUI);
		return new Vector2(local.x, local.y);
	}

	// The finger: presses a HUD item and drags it so that its drop point lands on the spot (HUD units). A
	// command's target marker runs ahead of the finger by 4.33 times its height over 100 units, so the finger
	// stops short of the spot.
	public static void Carry(UIMenuItem item, Vector2 spot)
	{
		UIPlayerHUD hud = NGUITools.FindInParents<UIPlayerHUD>(item.gameObject);
		Vector2 finger = item is UIMenuItemCommand ? new Vector2(spot.x, (spot.y + 433f) / 5.33f) : spot;
		Camera ui = NGUITools.FindCameraForLayer(item.gameObject.layer);
		Vector3 viewport = ui.WorldToViewportPoint(hud.transform.localToWorldMatrix.MultiplyPoint3x4(finger));
		Rect r = ui.pixelRect;
		UICamera.Press(item.gameObject, true);
		UICamera.DragTo(item.gameObject, new Vector2(r.x + viewport.x * r.width, r.y + viewport.y * r.height), 6);
	}

	// Carries the item to the spot and lets go; true when the HUD took the drop (the item went into cooldown).
	public static bool Drop(UIMenuItem item, Vector2 spot)
	{
		bool cooling = item.cooldown;
		Carry(item, spot);
		UICamera.Press(item.gameObject, false);
		EngineHost.Frame();
		return !cooling && item.cooldown;
	}

	// The summary scene's figures, read from the match's players and from the summary view's labels.
	static void PrintSummary()
	{
		if (!EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(SingleBattleSummary)) != null, 20f))
			throw new InvalidOperationException("no summary was shown");
		EngineHost.Frame();
		MatchData match = (MatchData)UnityEngine.Object.FindObjectOfType(typeof(MatchData));
		Transform view = ((SingleBattleSummary)UnityEngine.Object.FindObjectOfType(typeof(SingleBattleSummary))).transform;
		SummaryData a = match.GetPlayerById(0).summary, b = match.GetPlayerById(1).summary;
		Console.WriteLine("Summary of the battle on " + match.CurrentMapDefinition.map + " (" + match.CurrentMapDefinition.battlepoints + " BP to win)");
		Row("", Side(match.GetPlayerById(0)), Side(match.GetPlayerById(1)));
		Row("battle points", a.battlepoints + " (label " + Label(view, "Player1/BattlepointsLabel") + ")",
			b.battlepoints + " (label " + Label(view, "Player2/BattlepointsLabel") + ")");
		Row("units deployed", Count(a.unitsDeployed), Count(b.unitsDeployed));
		Row("enemy units destroyed", Count(a.unitsDestroyed), Count(b.unitsDestroyed));
		Row("commands used", Count(a.commandsDeployed), Count(b.commandsDeployed));
		Row("victory location BP", a.victoryLocations.ToString(), b.victoryLocations.ToString());
		Row("enemy lines crossed", a.enemyLinesCrossed.ToString(), b.enemyLinesCrossed.ToString());
		Player winner = null;
		foreach (Player p in match.Players)
			if (p.summary.battlepoints >= match.CurrentMapDefinition.battlepoints) winner = p;
		Console.WriteLine("  winner: " + Side(winner) + "; outcome label \"" + Label(view, "Outcome Label") + "\"");
	}

	static string Side(Player p)
	{
		return p.data.nation.nation + (p.bot ? " (computer)" : " (player)");
	}

	static string Label(Transform view, string path)
	{
		return view.Find(path).GetComponent<UILabel>().text;
	}

	static string Count(Dictionary<ushort, uint> counts)
	{
		uint total = 0;
		foreach (uint n in counts.Values) total += n;
		return total.ToString();
	}

	static void Row(string what, string first, string second)
	{
		Console.WriteLine(string.Format("  {0,-22}{1,-16}{2}", what, first, second));
	}
}
