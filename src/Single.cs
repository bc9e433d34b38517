/*
 * Runs a single-player match setup through three views in order: side, battle and briefing. Start
 * parses nation definitions from JSON, builds a MatchSetup with one local player and one bot, and
 * registers both with the communication component found by tag. Each view's Done and Back events
 * change the state. A state change waits for the end of the frame, destroys the current view and
 * loads the next one. When communication starts, the level initialization scene loads; when it
 * stops, the game menu loads.
 */
using UnityEngine;
using System.Collections;

public class Single: MonoBehaviour {
	public enum State: byte {
		Side,
		Battle,
		Briefing
	}
	
	public TextAsset nationDefinitionJson;
	public GameObject loadingView;

	/// <summary>
	/// Indexed by the State byte value, so it needs one entry per enum member in declaration order:
	/// Side 0, Battle 1, Briefing 2.
	/// </summary>
	public string[] stateResource;
	private GameObject currentStatePrefab;
	private NationDefinition[] nationDefinitions;
	private ICommunication communication;
	private MatchSetup matchSetup;
	
	private State _state;
	
	public State state{
		get{
			return _state;
		}
		// The setter does not assign _state at once; the coroutine applies it after the frame
		// ends, so reading state right after setting it still returns the old value.
		private set{
			StartCoroutine(DelayedStateChange(value));
		}
	}
	
	void Awake(){
		// Awake runs before Start, so communication is set before Start registers players and
		// subscribes to its events.
		communication = (ICommunication) GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
	}
	
	void Start () {
		matchSetup = new GameObject("MatchSetup").AddComponent<MatchSetup>();
		matchSetup.gameMode = GameMode.Single;
		
		var nationDefinitionArray = MiniJSON.Json.Deserialize(nationDefinitionJson.text) as System.Collections.Generic.List<System.Object>;
		
		// One NationDefinition per element of the top-level JSON array, kept in the same order so
		// the opposite-nation lookup depends on that order.
		nationDefinitions = new NationDefinition[nationDefinitionArray.Count];
		for(var i = 0; i < nationDefinitions.Length; ++i){
			nationDefinitions[i] = new NationDefinition(nationDefinitionArray[i] as System.Collections.Generic.Dictionary<string, System.Object>);
		}
		
		//Create local players up here
		var player1 = new LocalPlayerSetup("Player1");
		matchSetup.localPlayers.Add(player1);
		communication.registerLocalPlayer(player1.uniqueId);
		
		var bot1 = new LocalPlayerSetup("ZBot1");
		matchSetup.localBots.Add(bot1);
		communication.registerLocalPlayer(bot1.uniqueId);
	
		communication.Started += CommunicationStartedHandler;
		communication.Stopped += CommunicationStoppedHandler;
	
		_state = State.Side;
		ShowState();
	}
	
	/// <summary>
	/// Unsubscribing keeps the communication object's events from holding and calling into this
	/// destroyed component.
	/// </summary>
	void OnDestroy(){
		communication.Started -= CommunicationStartedHandler;
		communication.Stopped -= CommunicationStoppedHandler;
		
		loadingView = null;
		currentStatePrefab = null;
		nationDefinitions = null;
		communication = null;
		matchSetup = null;
	}
	
	private void Cleanup(){
		var previouslyExistingMatchData = (MatchData) FindObjectOfType(typeof(MatchData));
		if(previouslyExistingMatchData != null){
			Destroy(previouslyExistingMatchData.gameObject);
		}
		
		var previouslyExistingMatchSetup = (MatchSetup) FindObjectOfType(typeof(MatchSetup));
		if(previouslyExistingMatchSetup != null){
			Destroy(previouslyExistingMatchSetup.gameObject);
		}
		
		var previouslyExistingCommunicationGo = GameObject.FindGameObjectWithTag("Communication");
		if(previouslyExistingCommunicationGo != null){
			Destroy(previouslyExistingCommunicationGo);
		}
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	void HideState(State nextState){
		if(currentStatePrefab != null){
			Destroy(currentStatePrefab);
			Resources.UnloadUnusedAssets();
		}
	}
	
	void ShowState(){
		var panel = GameObject.Find("Anchor/Panel");
		// True only when a view already existed, that is on every change after the first call from
		// Start, so LoadingComplete pairs with the TransitionForward in DelayedStateChange.
		var doTransition = currentStatePrefab != null;
		currentStatePrefab = null;
		
		if(stateResource[(int)_state] != null){
			currentStatePrefab = NGUITools.AddChild(panel, (GameObject) Resources.Load(stateResource[(int)_state]));
		}
		
		if(doTransition){
			TransitionController.LoadingComplete();
		}
		
		// Each load creates a new view instance, so these handlers are attached once per instance.
		var view = (IView) currentStatePrefab.GetComponent(typeof(IView));
		
		if(_state == State.Side){
			view.Done += () => {
				// With nation ids 1 and 2 and the player on 1, the bot gets nation 2.
				matchSetup.localBots[0].nation = GetOppositeNationDefinitionById(matchSetup.localPlayers[0].nation.id).Value;
				state = State.Battle;
			};
			view.Back += () => {
				TransitionController.TransitionBack();
				Application.LoadLevel("GameMenu");
			};
		}else if(_state == State.Battle){
			view.Done += () => {
				state = State.Briefing;
			};
			view.Back += () => {
				state = State.Side;
			};
		}else if(_state == State.Briefing){
			view.Done += () => {
				communication.setupPlayersAndStart();
			};
			view.Back += () => {
				state = State.Battle;
			};
		}
	}
	
	//EVENT HANDLERS
	private void CommunicationStartedHandler(){
		Instantiate(loadingView);
		Application.LoadLevel("LevelInitialize");
	}
	private void CommunicationStoppedHandler(){
		TransitionController.TransitionBack();
		Application.LoadLevel("GameMenu");
	}
	
	/// <summary>
	/// Returns the first definition whose id differs, in array order, or null when the array is
	/// empty or every id matches.
	/// </summary>
	public NationDefinition? GetOppositeNationDefinitionById(ushort id){
		for(var i = 0; i < nationDefinitions.Length; ++i){
			var nationDefinition = nationDefinitions[i];
			if(nationDefinition.id != id){
				return nationDefinition;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Order matters: the transition starts, the frame ends, the old view is destroyed, then the
	/// new state is stored and its view shown.
	/// </summary>
	IEnumerator DelayedStateChange(State value){
		if(currentStatePrefab != null){
			TransitionController.TransitionForward();
		}
		yield return new WaitForEndOfFrame();
		HideState(value);
		_state = value;
		ShowState();
	}
}
