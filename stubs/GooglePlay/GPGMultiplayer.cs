// Stand-in for the Google Play Game Services plugin's GPGMultiplayer (real-time rooms and messages), for running the game off-engine.
using System;
using System.Collections.Generic;
using UnityEngine;

// One room at a time. The peers are played by the host: HostAddPeer makes a player available
// for matching, HostInvite puts an invitation in the inbox, HostDeliver sends a peer's bytes.
// Room callbacks arrive through GPGMultiplayerManager's events on the next frame.
public static class GPGMultiplayer
{
	// The local player's participant id in every room (the game sorts ids to number players).
	const string LocalParticipantId = "p_local";
	// Host-side: raised at once for every message the game sends (to participant id, null = all; data; reliable).
	public static event Action<string, byte[], bool> HostMessageSent;

	static readonly List<GPGMultiplayerParticipant> available = new List<GPGMultiplayerParticipant>();
	static readonly List<GPGMultiplayerParticipant> invitations = new List<GPGMultiplayerParticipant>();
	static readonly List<GPGMultiplayerParticipant> peers = new List<GPGMultiplayerParticipant>();
	static GPGRoom room;
	static int minPeers, maxPeers;
	static bool waitingRoomOpen;
	static int roomCount;

	static GPGMultiplayer()
	{
		EngineHost.Resetting += ResetState;
	}

	static void ResetState()
	{
		HostMessageSent = null;
		available.Clear();
		invitations.Clear();
		peers.Clear();
		room = null;
		waitingRoomOpen = false;
		roomCount = 0;
	}

	static GPGMultiplayerParticipant Participant(string participantId, string displayName)
	{
		GPGMultiplayerParticipant p = new GPGMultiplayerParticipant();
		p.participantId = participantId;
		p.displayName = displayName;
		return p;
	}

	// Host-side: a player looking for a match; joins a matching room now or when one opens.
	public static void HostAddPeer(string participantId, string displayName)
	{
		available.Add(Participant(participantId, displayName));
		Fill();
	}

	// Host-side: an invitation from that player waits in the inbox.
	public static void HostInvite(string participantId, string displayName)
	{
		invitations.Add(Participant(participantId, displayName));
	}

	// Host-side: the peer leaves (onPeerLeftEvent) or loses its connection (onPeerDisconnectedEvent).
	public static void HostPeerLeaves(string participantId, bool disconnected = false)
	{
		available.RemoveAll(p => p.participantId == participantId);
		int i = peers.FindIndex(p => p.participantId == participantId);
		if (i < 0)
			return;
		peers.RemoveAt(i);
		GPGMultiplayerManager.PostPeerLeft(participantId, disconnected);
	}

	// Host-side: a peer in the connected room sends bytes to the local player.
	public static void HostDeliver(string senderParticipantId, byte[] data)
	{
		if (room == null || room.status != GPGRoom.StatusActive || !peers.Exists(p => p.participantId == senderParticipantId)) {
			GPGDispatch.Log("message from " + senderParticipantId + " dropped: not in a connected room");
			return;
		}
		GPGMultiplayerManager.PostMessageReceived(senderParticipantId, (byte[])data.Clone());
	}

	// A new room replaces the current one without callbacks.
	static void OpenRoom(int status, int min, int max)
	{
		if (room != null)
			CloseRoom();
		room = new GPGRoom();
		room.roomId = "room" + (++roomCount);
		room.status = status;
		minPeers = min;
		maxPeers = max;
	}

	static void CloseRoom()
	{
		room.status = GPGRoom.StatusDeleted;
		room = null;
		peers.Clear();
		waitingRoomOpen = false;
	}

	// Moves available players into a matching room; it connects once it has enough.
	static void Fill()
	{
		if (room == null || room.status == GPGRoom.StatusActive)
			return;
		while (peers.Count < maxPeers && available.Count > 0) {
			peers.Add(available[0]);
			available.RemoveAt(0);
		}
		if (peers.Count >= minPeers)
			Connect();
	}

	static void Connect()
	{
		room.status = GPGRoom.StatusActive;
		GPGDispatch.Log("room " + room.roomId + " connected with " + peers.Count + " peer(s)");
		GPGMultiplayerManager.PostRoomConnected(room);
		if (waitingRoomOpen) {
			waitingRoomOpen = false;
			GPGMultiplayerManager.PostWaitingRoomCompleted(true);
		}
	}

	public static void createRoomProgrammatically(int minAutoMatchPlayers, int maxAutoMatchPlayers, long exclusiveBitmask)
	{
		OpenRoom(GPGRoom.StatusAutoMatching, minAutoMatchPlayers, maxAutoMatchPlayers);
		GPGMultiplayerManager.PostRoomCreated(room);
		Fill();
	}

	// No UI: the first waiting invitation is accepted; with none the inbox closes empty.
	public static void showInvitationInbox()
	{
		if (invitations.Count == 0) {
			GPGMultiplayerManager.PostInvitationInboxCompleted(false);
			return;
		}
		GPGMultiplayerParticipant inviter = invitations[0];
		invitations.RemoveAt(0);
		OpenRoom(GPGRoom.StatusConnecting, 1, 1);
		peers.Add(inviter);
		GPGMultiplayerManager.PostInvitationInboxCompleted(true);
		GPGMultiplayerManager.PostJoinedRoom(room);
		Connect();
	}

	// No UI: invites available players (they accept); with too few the selector closes empty.
	public static void showPlayerSelector(int minPlayersToPick, int maxPlayersToPick)
	{
		if (available.Count < minPlayersToPick || available.Count == 0) {
			GPGMultiplayerManager.PostInvitePlayersCompleted(false);
			return;
		}
		GPGMultiplayerManager.PostInvitePlayersCompleted(true);
		OpenRoom(GPGRoom.StatusInviting, minPlayersToPick, maxPlayersToPick);
		GPGMultiplayerManager.PostRoomCreated(room);
		Fill();
	}

	// Completes (true) once the room is connected; false without a room.
	public static void showWaitingRoom(int minParticipantsToStart)
	{
		if (room == null)
			GPGMultiplayerManager.PostWaitingRoomCompleted(false);
		else if (room.status == GPGRoom.StatusActive)
			GPGMultiplayerManager.PostWaitingRoomCompleted(true);
		else
			waitingRoomOpen = true;
	}

	public static void leaveRoom()
	{
		if (room == null)
			return;
		CloseRoom();
		GPGMultiplayerManager.PostLeftRoom();
	}

	// Null outside a room.
	public static string getCurrentPlayerParticipantId()
	{
		return room != null ? LocalParticipantId : null;
	}

	// The other participants in the room (not the local player).
	public static List<GPGMultiplayerParticipant> getParticipants()
	{
		List<GPGMultiplayerParticipant> list = new List<GPGMultiplayerParticipant>();
		foreach (GPGMultiplayerParticipant p in peers)
			list.Add(Participant(p.participantId, p.displayName));
		return list;
	}

	public static void sendReliableRealtimeMessageToAll(byte[] data)
	{
		if (room == null || room.status != GPGRoom.StatusActive || peers.Count == 0) {
			GPGDispatch.Log("message dropped: not in a connected room");
			return;
		}
		if (HostMessageSent != null)
			HostMessageSent(null, (byte[])data.Clone(), true);
	}
}
