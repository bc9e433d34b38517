/*
 * Signs the user in to Play Games Services. It raises Done on success, skipping the sign-in call
 * when already signed in, and raises Back on failure.
 */
using UnityEngine;
using System;
using LanreLio;

public class OnlineAuthenticating : MonoBehaviour, IView {
	
	public event Action Done;
	public event Action Back;
	
	void Start () {
		GPGManager.authenticationSucceededEvent += playerAuthenticated;
		GPGManager.authenticationFailedEvent += playerFailedToAuthenticate;
				
		if(PlayGameServices.isSignedIn()) {
			// When already signed in no event will come, so the success handler is called directly
			// with an empty user id.
			playerAuthenticated(string.Empty);
		} else {
			PlayGameServices.authenticate();
		}
	}
	
	void OnDestroy () {
		GPGManager.authenticationSucceededEvent -= playerAuthenticated;
		GPGManager.authenticationFailedEvent -= playerFailedToAuthenticate;
	}
	
	private void playerAuthenticated(string userId) {
		
		// Unsubscribes right away so that later authentication events cannot raise Done a second
		// time.
		OnDestroy ();
		FlurryAndroid.setUserID(userId);
		if(Done != null) {
			Done();
		}
	}
	
	private void playerFailedToAuthenticate(string error) {
		if(Back != null) {
			Back();
		}
	}
}
