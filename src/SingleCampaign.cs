/*
 * Runs the single-player campaign menu as three screens: side choice, battle choice and briefing.
 * Each screen is a prefab loaded from Resources by the index of its State value. Start reads the
 * nation list from JSON and registers one local player and one bot with the communication object.
 * It then opens on Battle when a side was saved earlier, otherwise on Side. Setting state starts a
 * coroutine that waits for the frame to end, destroys the old screen, builds the new one and wires
 * its Done and Back events to the next step. Briefing's Done hands over to communication, whose
 * Started event loads the level and whose Stopped event returns to the game menu.
 */
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using UnityEngine;

public class SingleCampaign : MonoBehaviour {

    /// <summary>
    /// The values are used as indexes into stateResource, so Side=0, Battle=1 and Briefing=2 must
    /// line up with that array's entries.
    /// </summary>
    public enum State : byte {
        Side,
        Battle,
        Briefing
    }

    // Startup
    public TextAsset nationDefinitionJson;
    public GameObject loadingView;

    // Prefabs to load
    public string[] stateResource;
    /// <summary>
    /// Holds the screen currently under the panel. A non-null value tells DelayedStateChange and
    /// ShowState that an earlier screen is being replaced.
    /// </summary>
    private GameObject currentStatePrefab;

    // Cache Configs
    private NationDefinition[] nationDefinitions;

    // Match
    private MatchSetup matchSetup;

    // Communication
    private ICommunication communication;

    // Internal state
    private State _state;
    public State state {
        get {
            return( _state );
        }
        // The change is deferred to a coroutine, so reading state right after assigning it still
        // returns the old value until the frame ends.
        private set {
            StartCoroutine(DelayedStateChange(value));
        }
    }

    /*
     * MonoBehavior Methods
     */

    private void Awake() {
        // Locate on singleton communication gameobject
        communication = (ICommunication)GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
    }

    private void Start() {
        // Create match setup
        matchSetup = new GameObject("MatchSetup").AddComponent<MatchSetup>();
        matchSetup.gameMode = GameMode.SingleCampaign;

        // Load nation defitions
        List<object> nationDefinitionRawList = Json.Deserialize(nationDefinitionJson.text) as List<object>;
        // The JSON must be an array of objects, and each element becomes one NationDefinition in
        // file order. GetOppositeNationDefinitionById depends on that order.
        nationDefinitions = new NationDefinition[nationDefinitionRawList.Count];
        for (int x = 0; x < nationDefinitions.Length; x++) {
            nationDefinitions[x] = new NationDefinition(nationDefinitionRawList[x] as Dictionary<string, object>);
        }

        LocalPlayerSetup player = new LocalPlayerSetup("Player1");
        matchSetup.localPlayers.Add(player);
        communication.registerLocalPlayer(player.uniqueId);

        LocalPlayerSetup bot = new LocalPlayerSetup("ZBot1");
        matchSetup.localBots.Add(bot);
        communication.registerLocalPlayer(bot.uniqueId);

        // Register callback when all participants are registered
        communication.Started += CommunicationStartedHandler;
        communication.Stopped += CommunicationStoppedHandler;

        // Begin navigation by selecting campaign and battle
        if(PlayerPrefs.HasKey("CampaignSide")) {
            // A saved side skips the Side screen: the player gets the nation with the saved id,
            // and the bot gets the first other nation in the list.
            player.nation = GetNationDefinitionById((ushort)PlayerPrefs.GetInt("CampaignSide")).Value;
            bot.nation = GetOppositeNationDefinitionById((ushort)PlayerPrefs.GetInt("CampaignSide")).Value;

            matchSetup.NationDefinitions = nationDefinitions;

            if(player.nation.nation == "US") {
                MusicController.Play("allied");
            } else {
                MusicController.Play("axis");
            }

            state = State.Battle;
        } else {
            state = State.Side;
        }
    }

    private void OnDestroy() {
        // The handlers are detached because the communication component lives on a separately
        // found object and is not destroyed together with this component.
        communication.Started -= CommunicationStartedHandler;
        communication.Stopped -= CommunicationStoppedHandler;

        nationDefinitionJson = null;
        loadingView = null;
        currentStatePrefab = null;
        matchSetup = null;
        communication = null;
    }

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
     * State
     */

    private void HideState(State nextState) {
        // Remove current state
        if(currentStatePrefab != null) {
            Destroy(currentStatePrefab);
            Resources.UnloadUnusedAssets();
        }
    }

    private void ShowState() {
        GameObject panel = GameObject.Find("Anchor/Panel");

        // Destroy is deferred to the end of the frame, so after HideState the old instance still
        // reads non-null here. That marks the forward transition that LoadingComplete has to
        // close.
        bool wasLoading = (currentStatePrefab != null);

        // Create instance of new gui prefab and its logic
        currentStatePrefab = null;
        if(stateResource[(byte)_state] != null) {
            currentStatePrefab = NGUITools.AddChild(panel, (GameObject)Resources.Load(stateResource[(byte)_state]));
        }

        // Complete loading if needed
        if(wasLoading == true) {
            TransitionController.LoadingComplete();
        }

        // Setup events callback
        IView startedState = (IView)currentStatePrefab.GetComponent(typeof(IView));
        switch(_state) {
            case State.Side:
                startedState.Done += delegate {
                    // Reads the nation set on the first local player and saves its id so later
                    // visits open straight on Battle. The bot then gets the first other nation.
                    PlayerPrefs.SetInt("CampaignSide", matchSetup.localPlayers[0].nation.id);
                    PlayerPrefs.Save();
                    matchSetup.localBots[0].nation = GetOppositeNationDefinitionById(matchSetup.localPlayers[0].nation.id).Value;
                    state = State.Battle;
                };
                startedState.Back += delegate {
                    TransitionController.TransitionBack();
                    Application.LoadLevel("GameMenu");
                };
                break;

            case State.Battle:
                startedState.Done += delegate {
                    state = State.Briefing;
                };
                startedState.Back += delegate {
                    TransitionController.TransitionBack();
                    Application.LoadLevel("GameMenu");
                };
                break;

            case State.Briefing:
                startedState.Done += delegate {
                    // No state change happens here; the scene changes only when communication
                    // raises Started or Stopped.
                    communication.setupPlayersAndStart();
                };
                startedState.Back += delegate {
                    state = State.Battle;
                };
                break;
        }
    }

    /*
     * Event Handlers
     */

    private void CommunicationStartedHandler() {
        Instantiate(loadingView);
        Application.LoadLevel("LevelInitialize");
    }

    private void CommunicationStoppedHandler() {
        TransitionController.TransitionBack();
        Application.LoadLevel("GameMenu");
    }

    /*
     * Util
     */

    public NationDefinition? GetNationDefinitionById(ushort id) {
        // The first definition with the same id wins, and the method returns null when none
        // matches.
        for(int x = 0; x < nationDefinitions.Length; x++) {
            NationDefinition def = nationDefinitions[x];
            if(def.id == id) {
                return def;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first definition whose id differs from the one given. With ids 1 and 2 in that
    /// order, id 1 yields 2 and id 2 yields 1. With more nations, the result is always the earliest
    /// non-matching entry, and it is null when the list is empty.
    /// </summary>
    public NationDefinition? GetOppositeNationDefinitionById(ushort id) {
        for(int x = 0; x < nationDefinitions.Length; x++) {
            NationDefinition def = nationDefinitions[x];
            if(def.id != id) {
                return def;
            }
        }

        return null;
    }

    /*
     * Coroutines
     */

    private IEnumerator DelayedStateChange(State value) {
        // A forward transition starts only when an existing screen is being left, and ShowState
        // ends it with LoadingComplete. The very first screen gets neither.
        if(currentStatePrefab != null) {
            TransitionController.TransitionForward();
        }

        yield return new WaitForEndOfFrame();

        HideState(value);

        _state = value;

        ShowState();
    }

}
