// Stand-in for the Google Play Game Services plugin's GPGMultiplayerManager (real-time room callbacks), for running the game off-engine.
using System;
using UnityEngine;

public class GPGMultiplayerManager : MonoBehaviour
{
	public static event Action<GPGRoom, GPGRoomUpdateStatus> onRoomCreatedEvent;
	public static event Action<GPGRoom, GPGRoomUpdateStatus> onJoinedRoomEvent;
	public static event Action<GPGRoom, GPGRoomUpdateStatus> onRoomConnectedEvent;
	public static event Action<bool> onWaitingRoomCompletedEvent;
	public static event Action<bool> onInvitationInboxCompletedEvent;
	public static event Action<bool> onInvitePlayersCompletedEvent;
	public static event Action onLeftRoomEvent;
	/// <summary>
	/// No Post method here raises this event, so it never fires in this stub, unlike the plugin,
	/// which raises it when the local client loses its connection to the room.
	/// </summary>
	public static event Action onDisconnectedFromRoomEvent;
	public static event Action<string> onPeerLeftEvent;
	public static event Action<string> onPeerDisconnectedEvent;
	public static event Action<string, byte[]> onRealTimeMessageReceivedEvent;

	static GPGMultiplayerManager()
	{
		EngineHost.Resetting += ResetState;
	}

	// Handlers of a previous run are dropped.
	static void ResetState()
	{
		onRoomCreatedEvent = null;
		onJoinedRoomEvent = null;
		onRoomConnectedEvent = null;
		onWaitingRoomCompletedEvent = null;
		onInvitationInboxCompletedEvent = null;
		onInvitePlayersCompletedEvent = null;
		onLeftRoomEvent = null;
		onDisconnectedFromRoomEvent = null;
		onPeerLeftEvent = null;
		onPeerDisconnectedEvent = null;
		onRealTimeMessageReceivedEvent = null;
	}

	internal static void PostRoomCreated(GPGRoom room)
	{
		// In this stub every room callback carries GPGRoomUpdateStatusOk, unlike the plugin, which
		// can also report failure statuses.
		GPGDispatch.Post(() => { if (onRoomCreatedEvent != null) onRoomCreatedEvent(room, GPGRoomUpdateStatus.GPGRoomUpdateStatusOk); });
	}

	internal static void PostJoinedRoom(GPGRoom room)
	{
		GPGDispatch.Post(() => { if (onJoinedRoomEvent != null) onJoinedRoomEvent(room, GPGRoomUpdateStatus.GPGRoomUpdateStatusOk); });
	}

	internal static void PostRoomConnected(GPGRoom room)
	{
		GPGDispatch.Post(() => { if (onRoomConnectedEvent != null) onRoomConnectedEvent(room, GPGRoomUpdateStatus.GPGRoomUpdateStatusOk); });
	}

	internal static void PostWaitingRoomCompleted(bool started)
	{
		GPGDispatch.Post(() => { if (onWaitingRoomCompletedEvent != null) onWaitingRoomCompletedEvent(started); });
	}

	internal static void PostInvitationInboxCompleted(bool joined)
	{
		GPGDispatch.Post(() => { if (onInvitationInboxCompletedEvent != null) onInvitationInboxCompletedEvent(joined); });
	}

	internal static void PostInvitePlayersCompleted(bool created)
	{
		GPGDispatch.Post(() => { if (onInvitePlayersCompletedEvent != null) onInvitePlayersCompletedEvent(created); });
	}

	internal static void PostLeftRoom()
	{
		GPGDispatch.Post(() => { if (onLeftRoomEvent != null) onLeftRoomEvent(); });
	}

	internal static void PostPeerLeft(string participantId, bool disconnected)
	{
		if (disconnected)
			GPGDispatch.Post(() => { if (onPeerDisconnectedEvent != null) onPeerDisconnectedEvent(participantId); });
		else
			GPGDispatch.Post(() => { if (onPeerLeftEvent != null) onPeerLeftEvent(participantId); });
	}

	internal static void PostMessageReceived(string senderParticipantId, byte[] data)
	{
		GPGDispatch.Post(() => { if (onRealTimeMessageReceivedEvent != null) onRealTimeMessageReceivedEvent(senderParticipantId, data); });
	}
}
