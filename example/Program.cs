// The start: the engine's part (scenes, data, frames, the player's finger) around the game's own scripts.
using System;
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

		Application.LoadLevel("Init");
		EngineHost.RunUntil(() => Application.loadedLevelName == "Intro", 5f);
		EngineHost.RunSeconds(1f);
		Console.WriteLine("Player taps the intro");
		UICamera.Tap(GameObject.Find("/UI Root (2D)/Camera/Panel/tap"));
		EngineHost.RunUntil(() => Application.loadedLevelName == "FirstMenu", 15f);
		EngineHost.RunSeconds(1f);
	}
}
