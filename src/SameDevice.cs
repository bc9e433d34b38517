/*
 * Sets up a two-player match on one device. It creates a MatchSetup in same-device mode, registers
 * two local players with the communication component, and walks through side, battle and unit
 * selection views loaded from Resources. State changes are deferred to the end of the frame, as in
 * the online flow. The communication component's Started event loads the level initializer, and
 * its Stopped event returns to the game menu.
 */
using System;
using System.Collections;
using UnityEngine;

public class SameDevice : MonoBehaviour
{
    /// <summary>
    /// Values index stateResource, so its entries must follow this order: Side at 0, Battle at 1,
    /// Units at 2.
    /// </summary>
    public enum State : byte
    {
        Side,
		Battle,
		Units
	}

    public GameObject loadingView;

    public string[] stateResource;
    GameObject currentStatePrefab = null;
    ICommunication communication;
    State _state;

	void Awake()
	{
		communication = (ICommunication)GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
	}

    void Start()
    {
		MatchSetup matchSetup = (new GameObject("MatchSetup")).AddComponent<MatchSetup>();
		matchSetup.gameMode = GameMode.SameDevice;

		LocalPlayerSetup localPlayerSetup;

		// Both player ids are registered in Start, before any view can call setupPlayersAndStart.
		localPlayerSetup = new LocalPlayerSetup("Player1");
		matchSetup.localPlayers.Add(localPlayerSetup);
		communication.registerLocalPlayer(localPlayerSetup.uniqueId);

		localPlayerSetup = new LocalPlayerSetup("Player2");
		matchSetup.localPlayers.Add(localPlayerSetup);
		communication.registerLocalPlayer(localPlayerSetup.uniqueId);

		communication.Started += CommunicationStartedHandler;
		communication.Stopped += CommunicationStoppedHandler;

        state = State.Side;
    }
	
	void OnDestroy()
	{
		communication.Started -= CommunicationStartedHandler;
		communication.Stopped -= CommunicationStoppedHandler;

        loadingView = null;
        currentStatePrefab = null;
        communication = null;
	}

    /// <summary>
    /// Destroys any MatchData, MatchSetup and Communication-tagged objects found in the scene,
    /// skipping any that are absent. It then unloads unused assets and forces a garbage collection.
    /// </summary>
    void Cleanup()
    {
        MatchData matchData = (MatchData)FindObjectOfType(typeof(MatchData));

        if (matchData != null)
        {
            Destroy(matchData.gameObject);
        }

        MatchSetup matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));

        if (matchSetup != null)
        {
            Destroy(matchSetup.gameObject);
        }

		GameObject commObj = GameObject.FindGameObjectWithTag("Communication");

        if (commObj != null)
        {
            Destroy(commObj);
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    void HideState(State nextState)
    {
        if (currentStatePrefab != null)
        {
            Destroy(currentStatePrefab);
            Resources.UnloadUnusedAssets();
        }
    }

    void ShowState()
	{
        GameObject panel = GameObject.Find("Anchor/Panel");

        bool statePrefabHadValue = currentStatePrefab != null;
        currentStatePrefab = null;
		
		if (stateResource[(byte)_state] != null) {															   
			currentStatePrefab = NGUITools.AddChild(panel, (GameObject)Resources.Load(stateResource[(byte)_state]));
        }

        if (statePrefabHadValue) {
            TransitionController.LoadingComplete();
        }

		IView view = (IView)currentStatePrefab.GetComponent(typeof(IView));
		
		// Back from the first view leaves the scene, while later views step back one state.
		if (_state == State.Side) {
			view.Done += delegate() {
				state = State.Battle;
			};
			
			view.Back += delegate() {
                TransitionController.TransitionBack();
				Application.LoadLevel("GameMenu");
			};
		}
		else if (_state == State.Battle) {
			view.Done += delegate() {
				state = State.Units;
			};
			
			view.Back += delegate() {
				state = State.Side;
			};
		}
		else if (_state == State.Units) {
			// The last step changes no state; it hands control to the communication component's
			// setupPlayersAndStart.
			view.Done += delegate() {
				communication.setupPlayersAndStart();
			};
			
			view.Back += delegate() {
				state = State.Battle;
			};
		}
	}

    #region Event Handlers

    void CommunicationStartedHandler()
    {
        Instantiate(loadingView);
        Application.LoadLevel("LevelInitialize");
    }
	
	void CommunicationStoppedHandler()
	{
        TransitionController.TransitionBack();
        Application.LoadLevel("GameMenu");
	}

    #endregion Event Handlers

    #region Delayed State Change

    /// <summary>
    /// TransitionForward is called before the end-of-frame wait and before the old view is
    /// destroyed; ShowState later closes it with LoadingComplete.
    /// </summary>
    IEnumerator DelayedStateChange(
        State value
    )
    {
        if (currentStatePrefab != null)
        {
            TransitionController.TransitionForward();
        }

        yield return new WaitForEndOfFrame();

        HideState(value);

        _state = value;

        ShowState();
    }

    #endregion Delayed State Change

    #region State Property

    public State state
    {
        get { return _state; }
        private set
        {
            StartCoroutine(DelayedStateChange(value));
        }
    }

    #endregion State Property
}
