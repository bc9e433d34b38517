/*
 * Runs the main menu. Start wires each button to a scene load or an action, destroys objects left
 * over from a previous match, starts the menu music and adds the rate popup. OnEnable and
 * OnDisable pair the subscription to the sign-in events, and those events keep the sign-in button
 * visible only while the player is signed out. Every button that loads a scene plays the forward
 * transition first.
 */
using UnityEngine;

public class FirstMenu : MonoBehaviour {

	public GameObject ratePopupPrefab;

    void Start() {
        UIEventListener.Get(transform.Find("Onsamedeviceplay").gameObject).onClick += StartButtonClick;
        UIEventListener.Get(transform.Find("Helpbutton").gameObject).onClick += HelpButtonClick;
        UIEventListener.Get(transform.Find("RankingsButton").gameObject).onClick += RankingsButtonClick;
		UIEventListener.Get(transform.Find("OtherButton").gameObject).onClick += OtherButtonClick;
        UIEventListener.Get(transform.Find("StoreButton").gameObject).onClick += StoreButtonClick;
        UIEventListener.Get(transform.Find("SettingsButton").gameObject).onClick += SettingsButtonClick;

        UIEventListener.Get(transform.Find("GameCenterButton").gameObject).onClick += GameCenterButtonClick;
        // Both sign-in buttons share one handler, and OnEnable always hides the first of them.
        UIEventListener.Get(transform.Find("GooglePlayButton").gameObject).onClick += GameCenterButtonClick;

        Transform epbtn = transform.Find("EveryPlayButton");
        // The button is shown only where the recording service reports support, but its click
        // handler is attached either way.
        NGUITools.SetActive(epbtn.gameObject, Everyplay.IsSupported());
        UIEventListener.Get(epbtn.gameObject).onClick += EveryPlayButtonClick;

        Cleanup();
        MusicController.Play("assaultwave");

        UIPanel panel = GameObject.Find("Anchor/Popup").GetComponent<UIPanel>();
        NGUITools.AddChild(panel.gameObject, ratePopupPrefab);
    }

    void OnEnable() {
        NGUITools.SetActive(transform.Find("GameCenterButton").gameObject, false);
        NGUITools.SetActive(transform.Find("GooglePlayButton").gameObject, !PlayGameServices.isSignedIn());

        GPGManager.authenticationSucceededEvent += playerAuthenticationChanged;
        GPGManager.authenticationFailedEvent += playerAuthenticationChanged;
    }

    void OnDisable() {
        GPGManager.authenticationSucceededEvent -= playerAuthenticationChanged;
        GPGManager.authenticationFailedEvent -= playerAuthenticationChanged;
    }

    /// <summary>
    /// Success and failure both arrive here with a user id that is passed to analytics. Button
    /// visibility is re-read from the sign-in state rather than inferred from which event fired.
    /// </summary>
    void playerAuthenticationChanged(string userId) {
        FlurryAndroid.setUserID(userId);
        NGUITools.SetActive(transform.Find("GooglePlayButton").gameObject, !PlayGameServices.isSignedIn());
    }

	void Cleanup () {
		// Each lookup is optional: a missing MatchData, MatchSetup or Communication-tagged object
		// is simply skipped.
		MatchData matchData = (MatchData) FindObjectOfType(typeof(MatchData));
			
		if(matchData != null) {
			Destroy(matchData.gameObject);
		}
		
		MatchSetup matchSetup = (MatchSetup) FindObjectOfType(typeof(MatchSetup));
			
		if(matchSetup != null) {
			Destroy(matchSetup.gameObject);
		}
		
		GameObject go = GameObject.FindGameObjectWithTag("Communication");

		if(go != null) {
		    Destroy(go);
		}
		
		// Frees assets that are no longer referenced and forces a managed garbage collection.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	void StartButtonClick (GameObject go) {
		TransitionController.TransitionForward();
        Application.LoadLevel("GameMenu");
	}
	void HelpButtonClick (GameObject go) {
		TransitionController.TransitionForward();
        Application.LoadLevel("Help");
	}
	void RankingsButtonClick (GameObject go) {
		TransitionController.TransitionForward();
        Application.LoadLevel("Others");
	}
	void OtherButtonClick (GameObject go) {    
        Application.OpenURL ("market://search?q=pub:Zalvato.com,+Inc.");
   	}
	void StoreButtonClick (GameObject go) {
		TransitionController.TransitionForward();
        Application.LoadLevel("Store");
	}
	void SettingsButtonClick (GameObject go) {
		TransitionController.TransitionForward();
        Application.LoadLevel("Settings");
	}

    void GameCenterButtonClick(GameObject go) {
        // Hides the sign-in button while authentication runs; playerAuthenticationChanged shows it
        // again if the player is still signed out afterward.
        NGUITools.SetActive(transform.Find("GooglePlayButton").gameObject, false);
        PlayGameServices.authenticate();
    }

    void EveryPlayButtonClick(GameObject go) {
        Everyplay.Show();
    }

}
