/*
 * Shows the post-match summary screen that matches the finished match's game mode, which is read
 * from the MatchData object in the scene. Each screen is a prefab chosen by the index of its State
 * value, and its Done and Back events load the next scene. The campaign screen can instead move on
 * to a final campaign-end screen. Cleanup removes the match objects and the communication object
 * before an online rematch or the next campaign battle.
 */
using System;
using System.Collections;

using UnityEngine;

public class Summary : MonoBehaviour {

    /// <summary>
    /// The order matches the statePrefabs indexes: Single=0 through SingleCampaignEnd=4.
    /// </summary>
    public enum State : byte {
        Single,
        SingleCampaign,
        Multiplayer,
        SameDevice,
        SingleCampaignEnd
    }

    public GameObject[] statePrefabs;
    private GameObject currentStatePrefab;

    private MatchData matchData;

    // State
    private State _state;
    public State state {
        get {
            return( _state );
        }
        private set {
            StartCoroutine(DelayedStateChange(value));
        }
    }

    /*
     * MonoBehavior
     */

    private void Start() {
        // A game mode outside the four checked leaves state unset, so no summary screen is shown.
        matchData = (MatchData)FindObjectOfType(typeof(MatchData));

        // Get current state from matchdata info
        if(matchData.gameMode == GameMode.Online) {
            state = State.Multiplayer;
        } else if(matchData.gameMode == GameMode.SameDevice) {
            state = State.SameDevice;
        } else if(matchData.gameMode == GameMode.Single) {
            state = State.Single;
        } else if(matchData.gameMode == GameMode.SingleCampaign) {
            state = State.SingleCampaign;
        }

        MusicController.Play("assaultwave");

        // Count finished games
        int appPlayed = PlayerPrefs.GetInt("RateAppPlayed", 1);
        PlayerPrefs.SetInt("RateAppPlayed", appPlayed + 1);
    }

    /// <summary>
    /// Destroys the match data, the match setup and the Communication-tagged object, each only if
    /// it is present. It then unloads unreferenced assets and forces a collection, so none of these
    /// objects is carried into the next scene.
    /// </summary>
    private void Cleanup() {
        MatchData md = (MatchData)FindObjectOfType(typeof(MatchData));
        if(md != null) {
            Destroy(md.gameObject);
        }

        MatchSetup ms = (MatchSetup)FindObjectOfType(typeof(MatchSetup));
        if(ms != null) {
            Destroy(ms.gameObject);
        }

        GameObject communicationHandler = GameObject.FindGameObjectWithTag("Communication");
        if(communicationHandler != null) {
            Destroy(communicationHandler);
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /*
     * State Handling
     */

    private void HideState(State nextState) {
        // Remove current state
		if(currentStatePrefab != null) {
			Destroy(currentStatePrefab);
		}
    }

    private void ShowState() {
        Transform panel = GameObject.Find("Anchor/Panel").transform;

        // Destroy is deferred, so a screen replaced by HideState still reads non-null here, and
        // LoadingComplete closes the forward transition.
        bool wasLoading = (currentStatePrefab != null);

        // Create instance of new gui prefab and its logic
        currentStatePrefab = null;
        if(statePrefabs[(byte)_state] != null) {
            currentStatePrefab = NGUITools.AddChild(panel.gameObject, statePrefabs[(byte)_state]);
        }

        // Complete loading if needed
        if(wasLoading == true) {
            TransitionController.LoadingComplete();
        }

        // Setup events callback
        IView startedState = (IView)currentStatePrefab.GetComponent(typeof(IView));
        // Single, SameDevice and both campaign screens subscribe no Back handler, so their Back
        // event has no effect.
        switch(_state) {
            case State.Single:
                startedState.Done += delegate {
                    TransitionController.TransitionBack();
                    Application.LoadLevel("FirstMenu");
                };
                break;

            case State.Multiplayer:
                startedState.Done += delegate {
                    TransitionController.TransitionBack();
                    Application.LoadLevel("FirstMenu");
                };
                startedState.Back += delegate {
                    Cleanup();

                    TransitionController.TransitionForward();
                    Application.LoadLevel("Online");
                };
                break;

            case State.SameDevice:
                startedState.Done += delegate {
                    TransitionController.TransitionBack();
                    Application.LoadLevel("FirstMenu");
                };
                break;

            case State.SingleCampaign:
                startedState.Done += delegate {
                    // When the saved campaign map is map16, the end screen is shown. Any other
                    // map, or no saved map, cleans up and returns to the campaign menu for the
                    // next battle.
                    if(PlayerPrefs.HasKey("CampaignMap") && PlayerPrefs.GetString("CampaignMap") == "map16") {
                        state = State.SingleCampaignEnd;
                    } else {
                        Cleanup();

                        TransitionController.TransitionBack();
                        Application.LoadLevel("SingleCampaign");
                    }
                };
                break;
            case State.SingleCampaignEnd:
                startedState.Done += delegate {
                    TransitionController.TransitionBack();
                    Application.LoadLevel("GameMenu");
                };
                break;
        }
    }

    /*
     * Coroutines
     */

    private IEnumerator DelayedStateChange(State value) {
        // The forward transition is started only when an existing screen is replaced; ShowState
        // closes it.
        if(currentStatePrefab != null) {
            TransitionController.TransitionForward();
        }
        yield return new WaitForEndOfFrame();

        HideState(value);

        _state = value;

        ShowState();
    }

}
