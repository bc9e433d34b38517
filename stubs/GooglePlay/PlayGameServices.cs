// Stand-in for the Google Play Game Services plugin's PlayGameServices (sign-in, achievements, leaderboards), for running the game off-engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// One local player; achievements and leaderboards live in memory, results arrive through
// GPGManager's events on the next frame.
public static class PlayGameServices
{
	class ScoreEntry
	{
		public string playerId;
		public string displayName;
		public long score;
		public long seq;
	}

	// The one local player; host-side: whether sign-in fails.
	const string LocalPlayerId = "player1";
	const string LocalPlayerName = "Player";
	public static bool HostFailSignIn;

	static bool signedIn;
	// Set by an interactive sign-in; a silent one succeeds only afterwards.
	static bool authorized;
	static readonly List<GPGAchievementMetadata> achievements = new List<GPGAchievementMetadata>();
	static readonly Dictionary<string, List<ScoreEntry>> leaderboards = new Dictionary<string, List<ScoreEntry>>();
	static long scoreSeq;

	static PlayGameServices()
	{
		EngineHost.Resetting += ResetState;
	}

	static void ResetState()
	{
		HostFailSignIn = false;
		signedIn = false;
		authorized = false;
		achievements.Clear();
		leaderboards.Clear();
		scoreSeq = 0;
	}

	public static void enableDebugLog(bool shouldEnable)
	{
		GPGDispatch.debugLog = shouldEnable;
	}

	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
	{
		GPGDispatch.Log("init " + clientId);
	}

	public static void authenticate()
	{
		if (HostFailSignIn) {
			GPGDispatch.Log("sign-in failed");
			GPGManager.PostAuthenticationFailed("Sign-in failed");
			return;
		}
		signedIn = true;
		authorized = true;
		GPGDispatch.Log("signed in " + LocalPlayerId);
		GPGManager.PostAuthenticationSucceeded(LocalPlayerId);
	}

	// No UI: signs in only a player who signed in before; otherwise nothing is raised.
	public static void attemptSilentAuthentication()
	{
		if (signedIn || !authorized || HostFailSignIn)
			return;
		signedIn = true;
		GPGManager.PostAuthenticationSucceeded(LocalPlayerId);
	}

	public static bool isSignedIn()
	{
		return signedIn;
	}

	// Null while signed out.
	public static GPGPlayerInfo getLocalPlayerInfo()
	{
		if (!signedIn)
			return null;
		GPGPlayerInfo info = new GPGPlayerInfo();
		info.playerId = LocalPlayerId;
		info.name = LocalPlayerName;
		return info;
	}

	// Host-side: defines an achievement, revealed and not started. numberOfSteps > 0 makes it incremental.
	public static void HostAddAchievement(string achievementId, int numberOfSteps)
	{
		GPGAchievementMetadata a = FindAchievement(achievementId);
		if (a == null) {
			a = new GPGAchievementMetadata();
			a.achievementId = achievementId;
			achievements.Add(a);
		}
		a.type = numberOfSteps > 0 ? 1 : 0;
		a.numberOfSteps = numberOfSteps;
		a.completedSteps = 0;
		a.state = AchievementState.Revealed;
	}

	static GPGAchievementMetadata FindAchievement(string achievementId)
	{
		foreach (GPGAchievementMetadata a in achievements)
			if (a.achievementId == achievementId)
				return a;
		return null;
	}

	// Copies, as the service hands them out; empty while signed out.
	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		List<GPGAchievementMetadata> list = new List<GPGAchievementMetadata>();
		if (!signedIn)
			return list;
		foreach (GPGAchievementMetadata a in achievements) {
			GPGAchievementMetadata c = new GPGAchievementMetadata();
			c.achievementId = a.achievementId;
			c.type = a.type;
			c.state = a.state;
			c.completedSteps = a.completedSteps;
			c.numberOfSteps = a.numberOfSteps;
			list.Add(c);
		}
		return list;
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		GPGAchievementMetadata a = FindAchievement(achievementId);
		if (!signedIn || a == null) {
			GPGDispatch.Log("unlock ignored: " + achievementId);
			return;
		}
		a.state = AchievementState.Unlocked;
		if (a.type == 1)
			a.completedSteps = a.numberOfSteps;
		GPGDispatch.Log("unlocked " + achievementId);
	}

	// Steps add up to numberOfSteps, which unlocks the achievement.
	public static void incrementAchievement(string achievementId, int numSteps)
	{
		GPGAchievementMetadata a = FindAchievement(achievementId);
		if (!signedIn || a == null || a.type != 1 || numSteps <= 0) {
			GPGDispatch.Log("increment ignored: " + achievementId);
			return;
		}
		if (a.state == AchievementState.Unlocked)
			return;
		a.completedSteps = Math.Min(a.completedSteps + numSteps, a.numberOfSteps);
		a.state = a.completedSteps == a.numberOfSteps ? AchievementState.Unlocked : AchievementState.Revealed;
		GPGDispatch.Log("incremented " + achievementId + " to " + a.completedSteps + "/" + a.numberOfSteps);
	}

	// Always current in memory; nothing to fetch.
	public static void reloadAchievementAndLeaderboardData()
	{
		GPGDispatch.Log("reload data");
	}

	// Host-side: another player's best score on a leaderboard.
	public static void HostAddScore(string leaderboardId, string playerId, string displayName, long score)
	{
		PutScore(leaderboardId, playerId, displayName, score);
	}

	// Keeps the local player's best (highest) score.
	public static void submitScore(string leaderboardId, long score)
	{
		if (!signedIn) {
			GPGDispatch.Log("submitScore ignored: signed out");
			return;
		}
		PutScore(leaderboardId, LocalPlayerId, LocalPlayerName, score);
	}

	static void PutScore(string leaderboardId, string playerId, string displayName, long score)
	{
		List<ScoreEntry> board;
		if (!leaderboards.TryGetValue(leaderboardId, out board))
			leaderboards[leaderboardId] = board = new List<ScoreEntry>();
		ScoreEntry e = board.Find(x => x.playerId == playerId);
		if (e == null) {
			e = new ScoreEntry();
			e.playerId = playerId;
			board.Add(e);
		} else if (score <= e.score) {
			return;
		}
		e.displayName = displayName;
		e.score = score;
		e.seq = scoreSeq++;
		GPGDispatch.Log("score " + leaderboardId + " " + playerId + " " + score);
	}

	// Ranks every score on the board, highest first (earlier score first on ties). No friend
	// graph or time windows: isSocial, personalWindow and the scope don't narrow the list.
	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
	{
		if (!signedIn) {
			GPGDispatch.Log("loadScores ignored: signed out");
			return;
		}
		List<ScoreEntry> board;
		List<ScoreEntry> sorted = leaderboards.TryGetValue(leaderboardId, out board) ? new List<ScoreEntry>(board) : new List<ScoreEntry>();
		sorted.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : a.seq.CompareTo(b.seq));
		List<GPGScore> scores = new List<GPGScore>();
		for (int i = 0; i < sorted.Count; i++) {
			GPGScore s = new GPGScore();
			s.playerId = sorted[i].playerId;
			s.displayName = sorted[i].displayName;
			s.formattedRank = (i + 1).ToString(CultureInfo.InvariantCulture);
			s.formattedScore = sorted[i].score.ToString(CultureInfo.InvariantCulture);
			s.avatarUrl = "";
			scores.Add(s);
		}
		GPGManager.PostScoresLoaded(scores);
	}
}
