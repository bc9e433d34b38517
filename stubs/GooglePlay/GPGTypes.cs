// Stand-in for the Google Play Game Services plugin's data types, for running the game off-engine.
using System;

public class GPGPlayerInfo
{
	public string playerId;
	public string name;
}

// Achievement states as ints, the way GPGAchievementMetadata.state holds them.
public static class AchievementState
{
	public const int Unlocked = 0;
	public const int Revealed = 1;
}

public class GPGAchievementMetadata
{
	public string achievementId;
	// 0 standard, 1 incremental.
	public int type;
	public int state;
	public int completedSteps;
	public int numberOfSteps;

	// Percent done, 0..100.
	public float progress
	{
		get
		{
			if (type == 1)
				return numberOfSteps > 0 ? completedSteps * 100f / numberOfSteps : 0f;
			return state == AchievementState.Unlocked ? 100f : 0f;
		}
	}
}

public enum GPGLeaderboardTimeScope
{
	AllTime
}

public class GPGScore
{
	public string playerId;
	public string displayName;
	public string formattedRank;
	public string formattedScore;
	// No avatars off-device: always empty.
	public string avatarUrl;
}

public enum GPGRoomUpdateStatus
{
	GPGRoomUpdateStatusOk
}

public class GPGRoom
{
	internal const int StatusInviting = 0;
	internal const int StatusAutoMatching = 1;
	internal const int StatusConnecting = 2;
	internal const int StatusActive = 3;
	internal const int StatusDeleted = 4;

	static readonly string[] statusNames = { "ROOM_STATUS_INVITING", "ROOM_STATUS_AUTO_MATCHING", "ROOM_STATUS_CONNECTING", "ROOM_STATUS_ACTIVE", "ROOM_STATUS_DELETED" };

	public string roomId;
	public int status;

	public string statusString
	{
		get { return statusNames[status]; }
	}
}

public class GPGMultiplayerParticipant
{
	public string participantId;
	public string displayName;
}
