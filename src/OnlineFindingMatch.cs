/*
 * Online matchmaking screen. Start subscribes to the multiplayer events and shows the popup. Each
 * popup choice destroys the popup and starts a quick match, the invitation inbox or the player
 * selector. A created room leads to the waiting room, and a joined room counts as found at once.
 * Update then polls the stored Room until it reaches status 3 with one participant listed, and
 * raises Done once. Cancelling or failing disconnects the communication object and raises Back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanreLio;

public class OnlineFindingMatch : MonoBehaviour, IView {
	
	public GameObject onlinePopupPrefab;
	private ICommunication communication;
	/// <summary>
	/// Set only by matchmakerFoundMatch. While it is true, Update polls Room, and it is cleared
	/// once Done fires or on cancel.
	/// </summary>
	private bool readyForStarting;
	
	public GPGRoom Room;
	public event Action Done;
	public event Action Back;
	
	void Awake() {
		// Needs a GameObject tagged "Communication" with an ICommunication component before this
		// view wakes.
		communication = (ICommunication)GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
	}
	
	void Start () {
		readyForStarting = false;
		
		UIEventListener.Get(transform.Find("Button").gameObject).onClick += new UIEventListener.VoidDelegate(CancelButtonClick);
		
		GPGMultiplayerManager.onRoomCreatedEvent += HandleRoomCreated;
		GPGMultiplayerManager.onJoinedRoomEvent += HandleRoomJoined;
		GPGMultiplayerManager.onWaitingRoomCompletedEvent += matchmakerFoundMatch;
		GPGMultiplayerManager.onRoomConnectedEvent += HandleRoomConnected;
	
		GPGMultiplayerManager.onInvitationInboxCompletedEvent += HandleInvitationInboxCompleted;
		GPGMultiplayerManager.onInvitePlayersCompletedEvent += HandleInvitePlayersCompleted;
		
		ShowOnlinePopup();
	}
	
	void OnDestroy () {
		GPGMultiplayerManager.onRoomCreatedEvent -= HandleRoomCreated;
		GPGMultiplayerManager.onJoinedRoomEvent -= HandleRoomJoined;
		GPGMultiplayerManager.onWaitingRoomCompletedEvent -= matchmakerFoundMatch;
		GPGMultiplayerManager.onRoomConnectedEvent -= HandleRoomConnected;
		
		GPGMultiplayerManager.onInvitationInboxCompletedEvent -= HandleInvitationInboxCompleted;
		GPGMultiplayerManager.onInvitePlayersCompletedEvent -= HandleInvitePlayersCompleted;
	}
	
	private void HandleRoomCreated(GPGRoom room, GPGRoomUpdateStatus status) {
		Debug.Log("!!!! HandleRoomCreated id: " + room.roomId + " status: " + status + " room: " + room.statusString);
		
		// Any status other than OK aborts matchmaking the same way the cancel button does.
		if (status != GPGRoomUpdateStatus.GPGRoomUpdateStatusOk) {
			matchmakerCancelled();
		} else {
			Room = room;
			// A successful room is kept in Room. Completing the waiting room later calls
			// matchmakerFoundMatch through onWaitingRoomCompletedEvent.
			GPGMultiplayer.showWaitingRoom(2);
		}
	}
	
	private void HandleRoomJoined(GPGRoom room, GPGRoomUpdateStatus status) {
		Debug.Log("!!!! HandleRoomJoined id: " + room.roomId + " status: " + status + " room: " + room.statusString);
		
		if (status != GPGRoomUpdateStatus.GPGRoomUpdateStatusOk) {
			matchmakerCancelled();
		} else {
			Room = room;
			// Joining a room skips the waiting room and goes straight to polling in Update.
			matchmakerFoundMatch(true);
		}
	}
	
	private void HandleRoomConnected(GPGRoom room, GPGRoomUpdateStatus status) {
		Debug.Log("!!!! HandleRoomConnected id: " + room.roomId + " status: " + status + " room: " + room.statusString);
		Room = room;
	}
	
	private void HandleInvitationInboxCompleted(bool roomJoined) {
		// When the inbox closes without joining a room, the popup is shown again so the user can
		// pick another route.
		if(!roomJoined) {
			ShowOnlinePopup();
		}
	}
	
	private void HandleInvitePlayersCompleted(bool roomCreated) {
		if(!roomCreated) {
			ShowOnlinePopup();
		}
	}
	
	private void ShowOnlinePopup() {
		UIPanel popupPanel = GameObject.Find("Anchor/Popup").GetComponent<UIPanel>();
		GameObject onlinePopupGO = NGUITools.AddChild(popupPanel.gameObject, onlinePopupPrefab);
		OnlinePopup onlinePopup = onlinePopupGO.GetComponent<OnlinePopup>();
		// Each handler destroys the popup before starting its flow, so only one choice is acted
		// on.
		onlinePopup.QuickMatch += () => {
			Destroy(onlinePopupGO);
			GPGMultiplayer.createRoomProgrammatically(1, 1, 0);
		};
		onlinePopup.ShowInvites += () => {
			Destroy (onlinePopupGO);
			GPGMultiplayer.showInvitationInbox();
		};
		
		onlinePopup.InviteFriends += () => {
		
			Destroy(onlinePopupGO);
			GPGMultiplayer.showPlayerSelector(1, 1);
		};
	}
	
	void Update () {
		if(readyForStarting && Room.status != 3) {
			Debug.Log("Update: " + Room.statusString);
		}
		// Done is raised once: the flag is cleared in the same frame, which stops further polling.
		if(readyForStarting && Room.status == 3) {
			List<GPGMultiplayerParticipant> participants = GPGMultiplayer.getParticipants();
			if(participants.Count == 1) {
				if(Done != null) {
					Done();
				}
				readyForStarting = false;
			}
		}
	}
	
	private void CancelButtonClick(GameObject go) {
		matchmakerCancelled();
	}
	
	/// <summary>
	/// Public, and also called for failed room statuses and an unsuccessful waiting room.
	/// </summary>
	public void matchmakerCancelled() {
		Debug.Log("matchmakerCancelled");
		communication.disconnect();
		if(Back != null) {
			Back();
		}
		readyForStarting = false;
	}
	
	/// <summary>
	/// Not subscribed here. It does the same as matchmakerCancelled but also logs the error.
	/// </summary>
	public void matchmakerFailedEvent(string error) {
		Debug.Log("matchmakerFailedEvent: " + error);
		communication.disconnect();
		if(Back != null) {
			Back();
		}
		readyForStarting = false;
	}
	
	private void matchmakerFoundMatch(bool succeeded) {
		Debug.Log("matchmakerFoundMatch " + succeeded);
		readyForStarting = succeeded;
		if(!succeeded) {
			matchmakerCancelled();
		}
	}
}
