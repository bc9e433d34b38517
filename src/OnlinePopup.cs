/*
 * Three-button popup; each button raises its matching event, and nothing happens for a button
 * whose event has no subscribers.
 */
using UnityEngine;
using System;

public class OnlinePopup : MonoBehaviour {
	
	public event Action QuickMatch;
	public event Action InviteFriends;
	public event Action ShowInvites;
	
	void Start () {
		UIEventListener.Get(transform.Find("QuickMatchButton").gameObject).onClick += QuickMatchButtonClick;
		UIEventListener.Get(transform.Find("InviteFriendButton").gameObject).onClick += InviteFriendButtonClick;
		UIEventListener.Get(transform.Find("ShowInvitesButton").gameObject).onClick += ShowInvitesButtonClick;
	}
	
	private void QuickMatchButtonClick(GameObject go) {
		if(QuickMatch != null) {
			QuickMatch();
		}
	}
	
	private void InviteFriendButtonClick(GameObject go) {
		if(InviteFriends != null) {
			InviteFriends();
		}
	}
	
	private void ShowInvitesButtonClick(GameObject go) {
		if(ShowInvites != null) {
			ShowInvites();
		}
	}
}
