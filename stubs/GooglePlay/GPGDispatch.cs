// Stand-in for the Google Play Game Services plugin's callback delivery (service results arrive on a later frame), for running the game off-engine.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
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

	// Callbacks posted while delivering wait for the next frame. Each is a separate message: one
	// that throws doesn't stop the rest, and the first error goes on to the engine's log.
	static void Deliver()
	{
		if (pending.Count == 0)
			return;
		Action[] now = pending.ToArray();
		pending.Clear();
		Exception error = null;
		foreach (Action a in now) {
			try { a(); }
			catch (Exception e) { if (error == null) error = e; }
		}
		if (error != null)
			ExceptionDispatchInfo.Capture(error).Throw();
	}

	internal static void Log(string message)
	{
		if (debugLog)
			Debug.Log("[GPG] " + message);
	}
}
