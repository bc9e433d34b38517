// Stand-in for the Google Play Game Services plugin's GPGManager (sign-in and leaderboard callbacks), for running the game off-engine.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GPGManager : MonoBehaviour
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;

	static GPGManager()
	{
		EngineHost.Resetting += ResetState;
	}

	// Handlers of a previous run are dropped.
	static void ResetState()
	{
		authenticationSucceededEvent = null;
		authenticationFailedEvent = null;
		loadScoresSucceededEvent = null;
	}

	internal static void PostAuthenticationSucceeded(string playerId)
	{
		GPGDispatch.Post(() => { if (authenticationSucceededEvent != null) authenticationSucceededEvent(playerId); });
	}

	internal static void PostAuthenticationFailed(string error)
	{
		GPGDispatch.Post(() => { if (authenticationFailedEvent != null) authenticationFailedEvent(error); });
	}

	internal static void PostScoresLoaded(List<GPGScore> scores)
	{
		GPGDispatch.Post(() => { if (loadScoresSucceededEvent != null) loadScoresSucceededEvent(scores); });
	}
}
