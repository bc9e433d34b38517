using System;
using System.IO;
using UnityEngine;

// Each test starts the engine stand-in afresh, with its own saved-data folder and the example's scenes.
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
		EngineHost.Reset();
		Scenes.Register();
		// As GameInitialize sets it at the start, which a test that loads a later scene skips.
		Localization.instance.currentLanguage = "English";
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	protected static void Load(string scene)
	{
		Application.LoadLevel(scene);
		EngineHost.Frame();
	}

	// What the game and the plugins log while act runs.
	protected static string Log(Action act)
	{
		TextWriter was = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { act(); }
		finally { Console.SetOut(was); }
		return log.ToString();
	}

	protected static void Tap(string path)
	{
		GameObject go = GameObject.Find(path);
		if (go == null) throw new InvalidOperationException("nothing at " + path);
		UICamera.Tap(go);
		EngineHost.Frame();
	}
}
