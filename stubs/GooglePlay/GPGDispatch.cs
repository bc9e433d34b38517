// Stand-in for the Google Play Game Services plugin's callback delivery (service results arrive on a later frame), for running the game off-engine.
using System;
using System.Collections.Generic;
using UnityEngine;

// Service callbacks are queued and raised after the next frame's Update, like the plugin's
// native-to-Unity messages; a reset drops the undelivered ones.
internal static class GPGDispatch
{
	static readonly List<Action> pending = new List<Action>();
	internal static bool debugLog;

	static GPGDispatch()
	{
		EngineHost.AfterUpdate += Deliver;
		EngineHost.Resetting += ResetState;
	}

	static void ResetState()
	{
		pending.Clear();
		debugLog = false;
	}

	internal static void Post(Action callback)
	{
		pending.Add(callback);
	}

	// Callbacks posted while delivering wait for the next frame.
	static void Deliver()
	{
		if (pending.Count == 0)
			return;
		Action[] now = pending.ToArray();
		pending.Clear();
		foreach (Action a in now)
			a();
	}

	internal static void Log(string message)
	{
		if (debugLog)
			Debug.Log("[GPG] " + message);
	}
}
