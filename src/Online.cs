/*
 * Runs the online match setup screens. It creates a MatchSetup in online mode and loads map
 * definitions from JSON, then steps through authentication, side selection, unit selection and
 * match finding, with one view prefab per step loaded from Resources. State changes are deferred
 * by a coroutine to the end of the frame, with a forward transition around each swap. When the
 * communication component raises Started, the level initializer scene loads; when it raises
 * Stopped, the game returns to the game menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class Online : MonoBehaviour
{
    public enum State : byte
    {
        Authenticating,
        SelectSides,
        SelectUnits,
        FindingMatch
    }

    MatchSetup matchSetup;

    public TextAsset mapDefinitionJson;
    MapDefinition[] mapDefinitions;
    public GameObject loadingView;

    public string[] stateResource;
    GameObject currentStatePrefab = null;
    ICommunication communication;
    State _state;

    private LocalPlayerSetup localPlayer;

    /// <summary>
    /// Fetched in Awake, which runs before Start, so the component is ready when Start subscribes
    /// to its events.
    /// </summary>
    void Awake()
    {
        communication = (ICommunication)GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
    }

	void Start ()
    {
        matchSetup = (new GameObject("MatchSetup")).AddComponent<MatchSetup>();
        matchSetup.gameMode = GameMode.Online;

        // The JSON must be a top-level array of objects; each element becomes one MapDefinition,
        // in the same order.
        List<object> mapObjs = Json.Deserialize(mapDefinitionJson.text) as List<object>;

        mapDefinitions = new MapDefinition[mapObjs.Count];

        for (int i = 0; i < mapDefinitions.Length; i++)
        {
            mapDefinitions[i] = new MapDefinition(mapObjs[i] as Dictionary<string, object>);
        }

        matchSetup.MapDefinitions = mapDefinitions;

        communication.Started += CommunicationStartedHandler;
        communication.Stopped += CommunicationStoppedHandler;

        state = State.Authenticating;
	}

    /// <summary>
    /// Removes the two handlers Start added, so the communication object no longer calls into this
    /// destroyed component.
    /// </summary>
    void OnDestroy()
    {
        communication.Started -= CommunicationStartedHandler;
        communication.Stopped -= CommunicationStoppedHandler;

        loadingView = null;
        mapDefinitionJson = null;
        currentStatePrefab = null;
        communication = null;
        matchSetup = null;
    }

    /// <summary>
    /// Registers the signed-in Play Games player id as the local player; the FindingMatch step
    /// later replaces it with the match participant id.
    /// </summary>
    void SetupPlayer()
    {
        this.localPlayer = new LocalPlayerSetup(PlayGameServices.getLocalPlayerInfo().playerId);
        matchSetup.localPlayers.Add(this.localPlayer);
        communication.registerLocalPlayer(this.localPlayer.uniqueId);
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

        // Resource paths are indexed by (byte)State, so stateResource needs four entries in enum
        // order.
        if (stateResource[(byte)_state] != null)
        {
            currentStatePrefab = NGUITools.AddChild(panel, (GameObject)Resources.Load(stateResource[(byte)_state]));
        }

        // LoadingComplete pairs with the TransitionForward in DelayedStateChange, which runs only
        // when a view already existed; the first view is shown with neither call.
        if (statePrefabHadValue)
        {
            TransitionController.LoadingComplete();
        }

        IView view = (IView)currentStatePrefab.GetComponent(typeof(IView));

        if (_state == State.Authenticating)
        {
            view.Done += delegate()
            {
                SetupPlayer();
                state = State.SelectSides;
            };

            view.Back += delegate()
            {
                TransitionController.TransitionBack();
                Application.LoadLevel("GameMenu");
            };
        }
        else if (_state == State.SelectSides)
        {
            view.Done += delegate()
            {
                state = State.SelectUnits;
            };

            view.Back += delegate()
            {
                TransitionController.TransitionBack();
                Application.LoadLevel("GameMenu");
            };
        }
        else if (_state == State.SelectUnits)
        {
            view.Done += delegate()
            {
                state = State.FindingMatch;
            };

            view.Back += delegate()
            {
                state = State.SelectSides;
            };
        }
        else if (_state == State.FindingMatch)
        {
            // Once a match is found, the local id switches to the participant id and is registered
            // again before setupPlayersAndStart runs.
            view.Done += delegate()
            {
                this.localPlayer.SetUniqueId(GPGMultiplayer.getCurrentPlayerParticipantId());
                communication.registerLocalPlayer(GPGMultiplayer.getCurrentPlayerParticipantId());
                communication.setupPlayersAndStart();
            };

            view.Back += delegate()
            {
                state = State.SelectUnits;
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
    /// TransitionForward starts before the end-of-frame wait and before the old view is destroyed.
    /// Until the coroutine resumes, the getter still returns the old state.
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
