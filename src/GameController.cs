/*
 * Runs a match scene: it loads the map additively, builds HUDs and bot players, and turns locally
 * raised events (deploys, attacks, destruction, border crossings, unit state) into packets sent
 * through the communication object. The game loop hands each turn's packet list back to
 * ProcessTurn, which applies the packets on every peer, spawns units and commands, and drives
 * local AI, spawners and victory locations. Setup is a handshake: SetupGame and the LoadMap
 * coroutine each set a flag, the later one broadcasts Ready, and Update switches to Running once
 * every player's Ready has arrived. The match ends when GameOver packets from all players are in;
 * the victory view then shows, and Cleanup runs before the summary level loads.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MiniJSON;

/// <summary>
/// Game loop, loads maps and handles units and commands.
/// </summary>
[AddComponentMenu("Evtabex/Engine/Game Controller")]
public class GameController : MonoBehaviour
{
	#region serialized properties
	
	public GameObject playerUIPrefab;
	public GameObject unitStatusIndicatorPrefab;
	public GameObject unitStatusIndicatorFlippedPrefab;
	public GameObject inactivePlayerUIPrefab;
	public GameObject playerUIPrefabWidescreen;
	public GameObject inactivePlayerUIPrefabWidescreen;
	public TextAsset terrainDefinitionJson;
	public GameObject victoryViewPrefab;
	public GameObject bpIndicatorPrefab;
	
	public AudioClip commandDeployedSound;
	
	#endregion
	
	/// <summary>
	/// Bitmask with one bit per player layer, built in SetupGame from each player's layer number
	/// masked to 0–31.
	/// </summary>
	[HideInInspector]
	public int unitLayersMask;
	/// <summary>
	/// Footprint per unit definition, indexed like matchData.UnitDefinitions; filled in SetupGame
	/// and read through GetUnitSizeByDefinitionId.
	/// </summary>
	[HideInInspector]
	public Vector3[] unitSizes;
	
	/// <summary>
	/// Moves Initializing (Start) → WaitReady (PlayerReady) → Running (Update, once all players are
	/// ready) → Over (CheckGameOver); PauseGame and ResumeGame act only in Running, and
	/// CheckGameOver does nothing in any other state.
	/// </summary>
	public enum GameState {
		Initializing,
		Running,
		WaitReady,
		Over
	}
	
	[HideInInspector]
	public GameState gameState { get; private set; }
	
	MatchData matchData;
	
	ICommunication communication;
	
	GameLoop gameLoop;
	
	/// <summary>
	/// Live artillery, mortar and airstrike commands; each one removes itself in its OnDestroyed
	/// handler, which is why ProcessTurn iterates over a copy.
	/// </summary>
	List<IAI> commands;
	
	/// <summary>
	/// Every spawned unit, local and remote; GetUnitById searches it linearly, and HandleDestroy
	/// and HandleBorderCrossed remove from it.
	/// </summary>
	List<BaseUnit> units;
	
	/// <summary>
	/// Indexed by the modifier id that TerrainModifier events pass, so an id must equal the
	/// definition's position in the terrain JSON list.
	/// </summary>
	TerrainModifierDefinition[] terrainModifiers;
	Transform dynamicUI;
	
	CollectibleSpawner[] collectibleSpawners;
    VictoryLocation[] victoryLocations;

	/// <summary>
	/// Keyed by player id, and only the presence of a key counts, so a duplicate Ready or GameOver
	/// packet just overwrites the same entry.
	/// </summary>
	Dictionary<byte, bool> playerReady;
	Dictionary<byte, bool> playerGameOver;

    /// <summary>
    /// Reused floating battle-point labels created under the tutorial panel and destroyed in
    /// Cleanup.
    /// </summary>
    Pool<BPIndicator> bpIndicatorPool;
	
	float matchStartTime;
	
	/// <summary>
	/// setupComplete and mapLoaded are the two halves of the ready handshake; whichever of
	/// SetupGame or LoadMap sets its flag second calls PlayerReady.
	/// </summary>
	bool setupComplete;
	bool mapLoaded;

	/// <summary>
	/// Set and cleared by the OnPauseGame and OnResumeGame messages that PauseGame and ResumeGame
	/// broadcast to every GameObject, this one included.
	/// </summary>
	bool paused;

	LoadingView loadingView;

	UICamera uiCamera;

	/// <summary>
	/// Passed to NotificationFlip whenever the scene is enabled, resumed or set up;
	/// LoadLevelDelayed passes false instead before leaving.
	/// </summary>
	bool needNotificationFlip;

	void Awake ()
	{
		setupComplete = false;
		mapLoaded = false;

		// Found by absolute scene path, so the UI root and its camera must already exist when
		// Awake runs.
		uiCamera = transform.Find("/UI Root (2D)/Camera").GetComponent<UICamera>();
	}
	
	void Start ()
	{
		communication = GameObject.FindGameObjectWithTag ("Communication").GetComponent(typeof(ICommunication)) as ICommunication;
		
		gameLoop = GetComponent<GameLoop>();
		
		gameState = GameState.Initializing;

		needNotificationFlip = true;

		// Input stays off while loading; HandleAnimationComplete turns touch back on when the
		// loading view's animation ends, and mouse input is not re-enabled anywhere in this class.
		uiCamera.useMouse = false;
		uiCamera.useTouch = false;

		loadingView = (LoadingView) FindObjectOfType(typeof(LoadingView));
		loadingView.OnAnimationComplete += HandleAnimationComplete;
		
		dynamicUI = GameObject.Find("Camera/1 Dynamic").transform;
		
		var tutorialPanel = GameObject.Find("Camera/3 Tutorial");
		
		// Factory the pool uses to create new indicators, each parented to the tutorial panel
		// found just above.
		bpIndicatorPool = new Pool<BPIndicator>(()=> {
			return NGUITools.AddChild(tutorialPanel, bpIndicatorPrefab).GetComponent<BPIndicator>();
		});
		
		// Parse terrain definition.
		var terrainRoot = Json.Deserialize(terrainDefinitionJson.text) as List<object>;
		
		// One definition per element of the JSON array, in array order; each element must
		// deserialize to a string-keyed dictionary.
		terrainModifiers = new TerrainModifierDefinition[terrainRoot.Count];
		
		for (int i = 0; i < terrainModifiers.Length; i++) {
			terrainModifiers[i] = new TerrainModifierDefinition(terrainRoot[i] as Dictionary<string, object>);
		}

		// Only borders and outer limits that exist when Start runs get subscribed here.
		foreach (Border border in FindObjectsOfType(typeof(Border)) as Border[]) {
			border.OnCrossed += HandleBorderOnCrossed;
		}
		
		foreach (OuterLimit outerLimit in FindObjectsOfType(typeof(OuterLimit)) as OuterLimit[]) {
			outerLimit.OnCrossed += HandleOuterLimitOnCrossed;
		}
		
		units = new List<BaseUnit>();
		commands = new List<IAI>();
		
		// A dropped connection routes to CommunicationFailure until ShowVictoryView unsubscribes
		// it before disconnecting.
		communication.Stopped += CommunicationFailure;
	}

	/// <summary>
	/// Drops every reference and destroys the pooled indicators and the loading view so memory can
	/// be reclaimed; LoadLevelDelayed calls it just before the level change, and the controller is
	/// unusable afterwards.
	/// </summary>
	void Cleanup()
	{
		playerUIPrefab = null;
		unitStatusIndicatorPrefab = null;
		unitStatusIndicatorFlippedPrefab = null;
		inactivePlayerUIPrefab = null;
		playerUIPrefabWidescreen = null;
		inactivePlayerUIPrefabWidescreen = null;
		terrainDefinitionJson = null;
		victoryViewPrefab = null;
		bpIndicatorPrefab = null;
		commandDeployedSound = null;
		unitSizes = null;

		matchData = null;
		communication = null;
		gameLoop = null;
		commands = null;
		units = null;
		terrainModifiers = null;
		dynamicUI = null;
		
		collectibleSpawners = null;
    	victoryLocations = null;

		playerReady = null;
		playerGameOver = null;

		foreach (var indicator in bpIndicatorPool.Items) {
			GameObject.Destroy(indicator.gameObject);
		}

		bpIndicatorPool = null;

		if (loadingView != null) {
			loadingView.OnAnimationComplete -= HandleAnimationComplete;
			Destroy(loadingView.gameObject);
		}
		loadingView = null;

		uiCamera = null;

		// Unused assets are unloaded and a collection is forced only after the references above
		// are cleared, because anything still referenced here would stay loaded.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	void OnEnable()
	{
		NotificationFlip.FlipNotification(needNotificationFlip);
	}

	/// <summary>
	/// Reapplies the notification orientation when the application returns to the foreground;
	/// pausing does nothing.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!pause) {
			NotificationFlip.FlipNotification(needNotificationFlip);
		}
	}

	void HandleAnimationComplete ()
	{
		uiCamera.useTouch = true;
	}

	/// <summary>
	/// Called once match data exists: it starts the map load, opens the Battle analytics event,
	/// measures unit footprints, builds HUDs, orients the camera and finally hooks ProcessTurn into
	/// the game loop. PlayerReady runs from here only if LoadMap has already finished.
	/// </summary>
	public void SetupGame ()
	{
		matchData = FindObjectOfType(typeof(MatchData)) as MatchData;

		playerReady = new Dictionary<byte, bool>();
		playerGameOver = new Dictionary<byte, bool>();

		NotificationFlip.FlipNotification(needNotificationFlip);

		// The coroutine runs up to its first yield now and resumes when the additive load
		// completes, then sets mapLoaded.
		StartCoroutine (LoadMap (matchData.CurrentMapDefinition.map));

		{
			Dictionary<string, string> eventData = new Dictionary<string, string> ();
			eventData.Add ("Game mode", matchData.gameMode.ToString ());
			eventData.Add ("Map id", matchData.CurrentMapDefinition.map);

			// Difficulty depends only on whether the preference key exists, not on its value;
			// other game modes send no difficulty entry.
			if (matchData.gameMode == GameMode.SingleCampaign) {
				eventData.Add ("Difficulty", PlayerPrefs.HasKey ("hardCampaign") ? "Veteran" : "Rookie");
			} else if (matchData.gameMode == GameMode.Single) {
				eventData.Add ("Difficulty", PlayerPrefs.HasKey ("hardSingle") ? "Veteran" : "Rookie");
			}   

			eventData.Add ("EveryplayRecord", PlayerPrefs.HasKey ("EveryplayRecord") ? "On" : "Off");

			FlurryAndroid.logEvent("Battle", eventData, true);
		}

		UnitDefinition[] unitDefinitions = matchData.UnitDefinitions;
		
		unitSizes = new Vector3[unitDefinitions.Length];
		
		for (int i = 0; i < unitDefinitions.Length; i++) {
			UnitDefinition unitDefinition = unitDefinitions[i];
			GameObject prefab = Resources.Load("#Units/" + unitDefinition.prefab) as GameObject;
			
			// Example: a CharacterController with radius 0.5 gives (1.05, 0, 1.05); a BoxCollider
			// of size (2, 1, 4) gives (2.2, 1.1, 4.4); any other collider type gives Vector3.one.
			if (prefab.collider is CharacterController) {
				CharacterController controller = prefab.collider as CharacterController;
				unitSizes[i] = new Vector3(controller.radius * 2.1f, 0, controller.radius * 2.1f);
			} else if (prefab.collider is BoxCollider) {
				BoxCollider b = prefab.collider as BoxCollider;
				unitSizes[i] = b.size * 1.1f;
			} else {
				unitSizes[i] = Vector3.one;
			}
		}
		
		// Example: players on layers 8 and 9 give 256 | 512 = 768; the & 31 keeps the shift within
		// an int's 32 bits.
		unitLayersMask = 0;
		
		foreach (Player p in matchData.Players) {
			unitLayersMask |= 1 << (p.data.layer & 31);
			
			CreateHUD (p);
		}
		
		// Only the first local player id decides the camera's orientation.
		var ids = communication.getLocalPlayerIds();

		var playerData = matchData.GetPlayerDataById(ids[0]);

		// Rotate main camera to the local player's side.
		Camera.main.transform.localRotation = DirectionUtil.GetRotation(playerData.direction, matchData.mapDirection) * Camera.main.transform.localRotation;
		Camera.main.GetComponent<CameraShake>().Reset();

		// Subscribing last means no turn is processed before units, HUDs and unit sizes exist.
		gameLoop.turnProcessor += new GameLoop.ProcessTurn (ProcessTurn);
		setupComplete = true;

		if (mapLoaded) {
			PlayerReady();
		}
	}
	
	/// <summary>
	/// Loads the map scene additively, subscribes to its terrain modifiers, collects its victory
	/// locations and collectible spawners, and rotates each spawner by the inverse of the map
	/// direction's rotation. matchData must already be set, as it is when SetupGame starts this.
	/// </summary>
	IEnumerator LoadMap (string levelName)
	{
		AsyncOperation asyncMapLoad = Application.LoadLevelAdditiveAsync (levelName);
		
		yield return asyncMapLoad;
		
		TerrainModifier[] terrainModifiers = FindObjectsOfType (typeof(TerrainModifier)) as TerrainModifier[];
		
		foreach (TerrainModifier terrainModifier in terrainModifiers) {
			terrainModifier.OnEnter += HandleTerrainModifierOnEnter;
			terrainModifier.OnExit += HandleTerrainModifierOnExit;
		}

		victoryLocations = FindObjectsOfType(typeof(VictoryLocation)) as VictoryLocation[];
		
		collectibleSpawners = FindObjectsOfType(typeof(CollectibleSpawner)) as CollectibleSpawner[];
		
		foreach (CollectibleSpawner spawner in collectibleSpawners) {
			spawner.transform.rotation = Quaternion.Inverse(DirectionUtil.GetRotation(matchData.mapDirection));
		}
		
		mapLoaded = true;

		if (setupComplete) {
			PlayerReady();
		}
	}

	/// <summary>
	/// Enters WaitReady and sends one Ready packet per local player for the current command turn;
	/// the packets come back through ProcessTurn, which fills playerReady.
	/// </summary>
	void PlayerReady ()
	{
		System.GC.Collect ();
		
		gameState = GameState.WaitReady;
		
		var localPlayerIds = communication.getLocalPlayerIds();

		foreach (var playerId in localPlayerIds) {
			var player = matchData.GetPlayerDataById(playerId);
					
			communication.txCmd (new Ready {
				header = PacketType.Ready,
				player = player.id,
				turn = gameLoop.commandTurn
			});
		}
	}
	
	/// <summary>
	/// Terrain callbacks look up the shared definition by id; entering adds it to the unit and
	/// exiting removes the same instance.
	/// </summary>
	void HandleTerrainModifierOnExit (ushort modifierId, BaseUnit unit)
	{
		unit.removeTerrainModifier (terrainModifiers [modifierId]);
	}
	
	void HandleTerrainModifierOnEnter (ushort modifierId, BaseUnit unit)
	{
		unit.addTerrainModifier (terrainModifiers [modifierId]);
	}
    #region Delegates	

	/// <summary>
	/// Applies one turn on this peer: first every received packet in list order, then the live
	/// commands, collectible spawners, victory locations and locally owned unit AIs, and last the
	/// game-over check. Every peer applies the same packets, which keeps battle points and unit
	/// lists in step while only owners run AI.
	/// </summary>
	public void ProcessTurn (float realTurnLength, float turnLength, Turn turn)
	{
        // Copies are taken because packet handlers and the commands' OnDestroyed handlers add to
        // and remove from these lists, and changing a List under foreach throws. A unit dropped
        // during this turn is therefore absent from unitsCopy and first runs its AI on the next
        // turn.
        var unitsCopy = new List<BaseUnit>(units);
		var commandsCopy = new List<IAI>(commands);
		
		int numCommands = turn.commands.Count;
		
		for (int i = 0; i < numCommands; i++) {
			var command = turn.commands [i];
			var player = matchData.GetPlayerById(command.Player);

			// Packets from an unknown player id are logged and skipped.
			if (player == null) {
				Debug.Log ("ProcessTurn: Player is null? " + command.Player);
				continue;
			}
			
			if (command.Header == PacketType.CmdUnitDrop) {
				HandleCmdUnitDrop ((CmdUnitDrop)command, player);
			} else if (command.Header == PacketType.CmdCommand || command.Header == PacketType.CollectibleCommand) {
				HandleCmdCommand ((CmdCommand)command, player);
			} else if (command.Header == PacketType.UnitState) {
				var state = (UnitState)command;
				var unit = GetUnitById (state.id);
				
				// State for a unit that has already been removed, destroyed or past a border, is
				// ignored.
				if (unit != null) {
					unit.ProcessUnitState (state);
				}
			} else if (command.Header == PacketType.UnitAttack) {
				HandleUnitAttack((UnitAttack) command, player);
			} else if (command.Header == PacketType.CommandAttack) {
				HandleCommandAttack((CommandAttack) command, player);
			} else if (command.Header == PacketType.Destroyed) {
				HandleDestroy((Destroyed) command, player);
			} else if (command.Header == PacketType.BorderCrossed) {
				HandleBorderCrossed((BorderCrossed) command, player);
			} else if (command.Header == PacketType.Ready) {
				playerReady[player.data.id] = true;
			} else if (command.Header == PacketType.GameOver) {
				playerGameOver[player.data.id] = true;
			}
		}
		
		foreach (IAI command in commandsCopy) {
			command.ProcessTurn (realTurnLength, turnLength);
		}
		
		foreach (CollectibleSpawner spawner in collectibleSpawners) {
			spawner.ProcessTurn (realTurnLength, turnLength, turn);
		}

        foreach (VictoryLocation location in victoryLocations) {
            location.ProcessTurn(realTurnLength, turnLength, turn);
        }
		
		// Remote units have processing false and change only through the UnitState packets their
		// owner sends.
		foreach (BaseUnit unit in unitsCopy) {
			if (unit.processing) {
				IAI ai = unit.GetComponent(typeof(IAI)) as IAI;
				
				if (ai != null) {
					ai.ProcessTurn(realTurnLength, turnLength);
				}
			}
		}

		CheckGameOver ();
	}
	
	#endregion
	
	/// <summary>
	/// Checks for game over state.
	/// Check for the map's battle point limit.
	/// Check for game over commands from all players.
	/// </summary>
	void CheckGameOver ()
	{
		// Example: with a map limit of 100 and players on 40 and 100 points, limitReached is true,
		// and each local player sends GameOver aimed at the next turn; this repeats on every turn
		// while the state stays Running.
		if (gameState == GameState.Running) {
			bool limitReached = false;

			var players = matchData.Players;
			for (int i = 0; i < players.Length; i++) {
				limitReached |= players[i].summary.battlepoints >= matchData.CurrentMapDefinition.battlepoints;
			}

			if (limitReached) {
				var ids = communication.getLocalPlayerIds();
				foreach (var id in ids) {
					communication.txCmd (new GameOver {
						header = PacketType.GameOver,
						player = id,
						turn = gameLoop.turn + 1
					});
				}
			}

			// The match ends only once a GameOver from every player has come back through
			// ProcessTurn, so the switch to Over follows the same packets on every peer.
			bool allPlayerGameOver = true;

			for (int i = 0; i < players.Length; i++) {
				var player = players[i];

				allPlayerGameOver &= playerGameOver.ContainsKey (player.data.id);
			}

			if (allPlayerGameOver) {
				gameState = GameState.Over;
				
				ShowVictoryView ();
			}
		}
	}
	
	void OnPauseGame ()
	{
		paused = true;
	}
	
	void OnResumeGame ()
	{
		paused = false;
	}
	
	#region Update methods

	void Update ()
	{
		if (paused) {
			return;
		}
		
		// Ready packets arrive in ProcessTurn, but the switch to Running, the match start time and
		// the optional recording happen here, polled each frame.
		if (gameState == GameState.WaitReady) {
			bool allReady = true;
			
			foreach (var player in matchData.Players) {
				allReady &= playerReady.ContainsKey (player.data.id);
			}
			
			if (allReady) {
				if (loadingView != null) {
					loadingView.LoadingComplete ();
				}
				
				// ShowVictoryView subtracts this to get each player's playtime.
				matchStartTime = Time.time;
				
				gameState = GameState.Running;

				// Recording starts only when the preference key exists and the platform supports
				// it.
				if(PlayerPrefs.HasKey ("EveryplayRecord")
				&& Everyplay.IsRecordingSupported()) {
					Everyplay.StartRecording();
					EveryplayFillMetadata();
				}
			}
		}
	}

	/// <summary>
	/// Builds recording metadata: map, battle name, start time, a local and an opposing name and
	/// nation chosen per game mode, and device info. Dictionary.Add throws ArgumentException on a
	/// repeated key, so each branch expects exactly one player on each side of its test.
	/// </summary>
	public void EveryplayFillMetadata()
	{
		Dictionary<string, object> metaData =  new Dictionary<string, object>();
	    
		metaData.Add("map", matchData.CurrentMapDefinition.map);
		metaData.Add("battle", matchData.CurrentMapDefinition.name);
		metaData.Add("started", System.DateTime.Now.ToString("g"));
    
		if (matchData.gameMode == GameMode.Online) {
			foreach (var playerId in communication.getPlayerIds()) {
				var player = matchData.GetPlayerById (playerId);
				
				if (player.isLocal) {
					metaData.Add("localName", player.name);
		            metaData.Add("localNation", player.data.nation.nation);
				} else {
					metaData.Add("opponentName", player.name);
		            metaData.Add("opponentNation", player.data.nation.nation);
				}
			}
    
			metaData.Add("gameMode", "Online duel");
		} else if (matchData.gameMode == GameMode.SameDevice) {
			// Same-device games label the first id from getPlayerIds as Player 1 and every later
			// one as Player 2.
			bool first = true;
			foreach (var playerId in communication.getPlayerIds()) {
				var player = matchData.GetPlayerById (playerId);
				
				if (first) {
					first = false;
					metaData.Add("localName", "Player 1");
		            metaData.Add("localNation", player.data.nation.nation);
				} else {
					metaData.Add("opponentName", "Player 2");
		            metaData.Add("opponentNation", player.data.nation.nation);
				}
			}
    
			metaData.Add("gameMode", "Same device duel");
		} else if (matchData.gameMode == GameMode.Single) {
			foreach (var playerId in communication.getPlayerIds()) {
				var player = matchData.GetPlayerById (playerId);
				
				if (player.bot) {
					metaData.Add("opponentName", "AI");
		            metaData.Add("opponentNation", player.data.nation.nation);
				} else {
					metaData.Add("localName", "Player");
		            metaData.Add("localNation", player.data.nation.nation);
				}
			}
			
			metaData.Add("gameMode", "Single battle");
		} else if (matchData.gameMode == GameMode.SingleCampaign) {
			// The human player's nation names the campaign, for example "US Campaign".
			var nation = string.Empty;
			
			foreach (var playerId in communication.getPlayerIds()) {
				var player = matchData.GetPlayerById (playerId);
				
				if (player.bot) {
					metaData.Add("opponentName", "AI");
		            metaData.Add("opponentNation", player.data.nation.nation);
				} else {
					nation = player.data.nation.nation;
					
					metaData.Add("localName", "Player");
		            metaData.Add("localNation", player.data.nation.nation);
				}
			}
			
			metaData.Add("gameMode", nation + " Campaign");
		}
		
		metaData.Add("device", SystemInfo.deviceModel);
		metaData.Add("os", SystemInfo.operatingSystem);
		
		Everyplay.SetMetadata(metaData);
	}
	
	#endregion
	
	#region Message methods
	
	/// <summary>
	/// Public entry point; it refuses outside Running, and the overload below also refuses in
	/// online games.
	/// </summary>
	public void PauseGame ()
	{
		if (gameState != GameState.Running) {
			return;
		}
		
		PauseGame (false);
	}

	/// <summary>
	/// overrideOnlineMode lets ShowVictoryView freeze an online match as well. SendMessage reaches
	/// every active GameObject found, and DontRequireReceiver skips objects without an OnPauseGame
	/// method.
	/// </summary>
	void PauseGame (bool overrideOnlineMode)
	{
		if (!overrideOnlineMode && matchData.gameMode == GameMode.Online) {
			return;
		}
		
		var allObjects = FindObjectsOfType(typeof(GameObject));
		
		foreach (GameObject gameObject in allObjects) {
			gameObject.SendMessage("OnPauseGame", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Mirrors PauseGame, except that online matches are never resumed this way and a match that is
	/// already Over stays paused.
	/// </summary>
	public void ResumeGame ()
	{
		if (matchData.gameMode == GameMode.Online || gameState != GameState.Running) {
			return;
		}

		var allObjects = FindObjectsOfType(typeof(GameObject));

		foreach (GameObject gameObject in allObjects) {
			gameObject.SendMessage("OnResumeGame", SendMessageOptions.DontRequireReceiver);
		}
	}

	#endregion

	#region Communication error
	
	/// <summary>
	/// Before SetupGame has found match data there is nothing to summarise, so it goes straight
	/// back to the menu; otherwise it flags the error on match data, stops the game loop, closes
	/// the Battle timed event and loads the summary.
	/// </summary>
	void CommunicationFailure ()
	{
		if (matchData == null) {
			StartCoroutine (LoadLevelDelayed (0f, "GameMenu"));
			
			return;
		}
		
		matchData.communicationError = true;
		gameLoop.enabled = false;
		
		Dictionary<string, string> eventData = new Dictionary<string, string> ();
		eventData.Add ("Status", "Communication error");

		FlurryAndroid.endTimedEvent ("Battle", eventData);
		
		StartCoroutine (LoadLevelDelayed (0f, "Summary"));
	}

	/// <summary>
	/// Ends the match. It unsubscribes before disconnecting so that a Stopped event raised by the
	/// disconnect cannot reach CommunicationFailure, then pauses everything. The winner is the last
	/// player at or above the map's battle-point limit; every player's playtime is recorded and all
	/// HUDs are hidden. Games other than same-device show a nation-themed victory or defeat view
	/// for seven seconds; same-device games load the summary after one second.
	/// </summary>
	void ShowVictoryView ()
	{
		communication.Stopped -= CommunicationFailure;
		communication.disconnect ();
		
		PauseGame (true);
		
		Player victoriousPlayer = null;
		
		foreach (Player player in matchData.Players) {
			if (player.summary.battlepoints >= matchData.CurrentMapDefinition.battlepoints) {
				victoriousPlayer = player;
			}
			
			player.summary.playtime = Time.time - matchStartTime;
			
			NGUITools.SetActive(player.HUD.gameObject, false);
		}
		
		NGUITools.SetActive(dynamicUI.gameObject, false);
		
		var viewsRoot = GameObject.Find("Camera/5 Views");
		
		if (matchData.gameMode != GameMode.SameDevice) {
			var victoryView = Instantiate(victoryViewPrefab) as GameObject;
			
			victoryView.transform.parent = viewsRoot.transform;
			victoryView.transform.Reset();
			
			var flag = victoryView.transform.Find ("FlagHolder/Flag").GetComponent<UISpriteAnimation>();
			var iconSprite = victoryView.transform.Find ("SideIcon").GetComponent<UISprite>();
			var characterSprite = victoryView.transform.Find ("Character").GetComponent<UISprite>();

			var DefeatTexts = GameObject.Find("DefeatTexts");
			var VictoryTexts = GameObject.Find("VictoryTexts");

			NGUITools.SetActive(DefeatTexts, false);

			var nationDefinition = victoriousPlayer.data.nation;

			// Victory text appears only when the winner is a local human; a campaign win also
			// stores the map under the campaign progress key.
			if (!victoriousPlayer.bot && victoriousPlayer.isLocal) {
				NGUITools.SetActive(VictoryTexts, true);
				NGUITools.SetActive(DefeatTexts, false);
				
				if (matchData.gameMode == GameMode.SingleCampaign) {
					PlayerPrefs.SetString("CampaignMap", matchData.CurrentMapDefinition.map);
					PlayerPrefs.Save();
				}
			} else {
				NGUITools.SetActive(VictoryTexts, false);
				NGUITools.SetActive(DefeatTexts, true);
			}
			
			// Any nation other than US gets the "ge" flag, icon and character sprites; the
			// character sprite name is the map name plus the side suffix.
			if (nationDefinition.nation == "US") {
				flag.namePrefix = "us/us_flag";
				iconSprite.spriteName = "us_icon";
				characterSprite.spriteName = matchData.CurrentMapDefinition.map + "_us";
			} else {
				flag.namePrefix = "ge/ge_flag";
				iconSprite.spriteName = "ge_icon";
				characterSprite.spriteName = matchData.CurrentMapDefinition.map + "_ge";
			}
			
			StartCoroutine (LoadLevelDelayed (7f, "Summary"));
		} else {
			StartCoroutine(LoadLevelDelayed (1f, "Summary"));
		}
		
		var endEventData = new Dictionary<string, string> ();
		
		// Judged from this device: the result is Defeat when the winner is a bot or a remote
		// player.
		endEventData.Add ("Result", victoriousPlayer.bot || !victoriousPlayer.isLocal ? "Defeat" : "Victory");
		endEventData.Add ("Status", "Ended");
		
		FlurryAndroid.endTimedEvent ("Battle", endEventData);
	}
	
	/// <summary>
	/// Turns notification flipping off at once, waits the delay in scaled time, then runs Cleanup
	/// before loading the level.
	/// </summary>
	IEnumerator LoadLevelDelayed(float delay, string level)
	{
		NotificationFlip.FlipNotification(false);

	    yield return new WaitForSeconds (delay);

		Cleanup();

		Application.LoadLevel (level);
	}
	#endregion

	#region Command handlers
	
	/// <summary>
	/// Spawns the unit for a drop packet on every peer. Positions arrive in 1/64 fixed point, so wx
	/// 800 becomes x 12.5. The unit starts 30 units above the drop point, faces by player and map
	/// direction, and gets a status indicator, flipped for remote and bot players. Only the owner
	/// adds an AI and subscribes to the unit's destroy, attack and update events, which become
	/// packets. Unknown unit types are ignored, and the deploy count rises even for a definition
	/// without a prefab.
	/// </summary>
	void HandleCmdUnitDrop (CmdUnitDrop command, Player currPlayer)
	{
		var unitDefinition = matchData.GetUnitDefinitionById (command.type);
		
		if (unitDefinition == null) {
			return;
		}
		
		UnitDefinition unitData = unitDefinition.Value;
			
		Vector3 spawnLoc = new Vector3 (command.wx / 64f, command.wy / 64f, command.wz / 64f);
		
		if (unitData.prefab != string.Empty)
		{
			var useFlipped = !currPlayer.isLocal || currPlayer.bot;
			
			GameObject statusIndicator = NGUITools.AddChild (
				dynamicUI.gameObject,
				useFlipped ? unitStatusIndicatorFlippedPrefab : unitStatusIndicatorPrefab
			);
				
			if (matchData.gameMode == GameMode.SameDevice) {
				statusIndicator.transform.localScale = DirectionUtil.GetUIScale(currPlayer.data.direction);
			}
				
			Vector3 offsetLoc = spawnLoc + Vector3.up * 30;
			Quaternion rot = DirectionUtil.GetRotation(currPlayer.data.direction, matchData.mapDirection);
				
			GameObject newUnit = Instantiate (Resources.Load ("#Units/" + unitData.prefab), offsetLoc, rot) as GameObject;
			
			BaseUnit unit = newUnit.GetComponent<BaseUnit>();
			unit.id = command.id;
			unit.mapDirection = matchData.mapDirection;
			unit.unitDefinition = unitData;
			unit.playerData = currPlayer.data;
			unit.processing = currPlayer.isLocal;
			unit.unitStatusIndicator = statusIndicator.GetComponent<UIUnitIndicators>();
			unit.unitStatusIndicator.sideColor = currPlayer.sideColor;
			
			if (currPlayer.isLocal) {
				if (unit is InfantryUnit) {
					newUnit.AddComponent<InfantryAI>();
				} else if (unit is VehicleUnit) {
					newUnit.AddComponent<VehicleAI>();
				} else if (unit is StationaryUnit) {
					newUnit.AddComponent<StationaryAI>();
				}
				
				unit.OnDestroyed += HandleUnitOnDestroyed;
				unit.OnAttack += HandleUnitOnAttack;
				unit.OnUpdate += HandleUnitOnUpdate;
			}
			
			units.Add(unit);
		}
		
		// TryGetValue leaves 0 for a missing key, so the first deploy of a type stores 1.
		uint currCount = 0;
		currPlayer.summary.unitsDeployed.TryGetValue(unitData.id, out currCount);
		currPlayer.summary.unitsDeployed[unitData.id] = currCount + 1u;
	}

	/// <summary>
	/// Dispatches a command packet by its definition's prefab name. Artillery, mortar and airstrike
	/// become tracked objects in commands; firstaid resets the target's health; clear removes the
	/// target's unit modifiers; any other name becomes a timed unit modifier whose flags depend on
	/// the name. Unknown definitions and missing target units are ignored.
	/// </summary>
	void HandleCmdCommand (CmdCommand command, Player currPlayer)
	{
		var commandDefinition = matchData.GetCommandDefinitionById (command.type);
		if (commandDefinition == null) {
			return;
		}
		
		CommandDefinition commandData = commandDefinition.Value;
				
		// Create command.
		if (commandData.prefab == "artystrike") {
			try {
				Vector3 spawnLoc = new Vector3 (command.wx / 64f, command.wy / 64f, command.wz / 64f);
				
				if (commandData.prefab != string.Empty)
				{
					// Create command.
					GameObject artilleryGO = Instantiate (Resources.Load ("#Commands/" + commandData.prefab),
						spawnLoc, DirectionUtil.GetRotation(currPlayer.data.direction, matchData.mapDirection)) as GameObject;
					
					Artillery artillery = artilleryGO.GetComponent<Artillery>();
					
					artillery.processing = currPlayer.isLocal;
					artillery.commandDefinition = commandData;
					artillery.playerData = currPlayer.data;
					
					// Only the owning peer hooks OnAttack, so the hit is reported by one peer,
					// while every peer removes and destroys the object on OnDestroyed.
					if (currPlayer.isLocal) {
						artillery.OnAttack += HandleCommandOnAttack;
					}
					
					artillery.OnDestroyed += delegate(Artillery cmp) {
						GameObject.Destroy(artilleryGO);
						commands.Remove(artillery);
					};
					
					commands.Add(artillery);
				}
			} catch (ArgumentException error) {
				print ("error: " + error);
			}
		} else if (commandData.prefab == "mortar") {
			try {
				Vector3 spawnLoc = new Vector3 (command.wx / 64f, command.wy / 64f, command.wz / 64f);
				
				if (commandData.prefab != string.Empty)
				{
					// Create command.
					GameObject mortarGO = Instantiate (Resources.Load ("#Commands/" + commandData.prefab),
					    spawnLoc, DirectionUtil.GetRotation(currPlayer.data.direction, matchData.mapDirection)) as GameObject;
					
					Mortar mortar = mortarGO.GetComponent<Mortar>();
					
					mortar.processing = currPlayer.isLocal;
					mortar.commandDefinition = commandData;
					mortar.playerData = currPlayer.data;
					
					if (currPlayer.isLocal) {
						mortar.OnAttack += HandleCommandOnAttack;
					}	
					
					mortar.OnDestroyed += delegate(Mortar cmp) {
						GameObject.Destroy(mortarGO);
						commands.Remove(mortar);
					};
					
					commands.Add(mortar);
				}
			} catch (ArgumentException error) {
				print ("error: " + error);
			}
		} else if (commandData.prefab == "airstrike") {
			try {
				if (commandData.prefab != string.Empty)
				{
					// The airstrike spawns at the selected unit; if that unit is missing, for
					// instance when the packet carried ushort.MaxValue for no selection, nothing
					// is created.
					BaseUnit unit = GetUnitById (command.unitId);
					
					if (unit != null) {
						// Create command.
						GameObject airstrikeGO = Instantiate (Resources.Load ("#Commands/" + commandData.prefab),
								unit.transform.position, DirectionUtil.GetRotation(currPlayer.data.direction, matchData.mapDirection)) as GameObject;
							
						Airstrike airstrike = airstrikeGO.GetComponent<Airstrike>();
						
						airstrike.processing = currPlayer.isLocal;
						airstrike.commandDefinition = commandData;
						airstrike.playerData = currPlayer.data;
						airstrike.targetUnit = unit;
						
						if (currPlayer.isLocal) {
							airstrike.OnAttack += HandleCommandOnAttack;
						}
						
						airstrike.OnDestroyed += delegate(Airstrike cmp) {
							GameObject.Destroy(airstrikeGO);
							
							commands.Remove(airstrike);
						};
						
						commands.Add(airstrike);
					}
				}
			} catch (ArgumentException error) {
				print ("error: " + error);
			}
		} else if (commandData.prefab == "firstaid") {
			var targetUnit = GetUnitById (command.unitId);
			if (targetUnit == null) {
				return;
			}
			
			Instantiate (Resources.Load ("#Effects/" + commandData.prefab), targetUnit.transform.position, DirectionUtil.GetRotation(currPlayer.data.direction, matchData.mapDirection));
		
			// Health is set, not added to: it becomes the definition's full health times the
			// command's health factor, truncated to short.
			targetUnit.health = (short)(targetUnit.unitDefinition.health * commandData.health);			
		} else if (commandData.prefab == "clear") {
			var targetUnit = GetUnitById (command.unitId);
			if (targetUnit == null) {
				return;
			}
			
			Instantiate (Resources.Load ("#Effects/" + commandData.prefab), targetUnit.transform.position, DirectionUtil.GetRotation(currPlayer.data.direction, matchData.mapDirection));
		
			targetUnit.clearUnitModifiers();
		} else {
			var targetUnit = GetUnitById (command.unitId);
			if (targetUnit == null) {
				return;
			}
			
			// fallback sets both assault and movementReverse and assault sets assault alone; a
			// name that matches none of the checks yields a modifier with only its command and
			// timer.
			targetUnit.addUnitModifier (new UnitModifier {
				command = commandData,
				durationTimer = commandData.duration,
				assault = commandData.prefab == "fallback" || commandData.prefab == "assault",
				firingHalt = commandData.prefab == "sabotage",
				movementHalt = commandData.prefab == "halt",
				movementReverse = commandData.prefab == "fallback",
				coverFire = commandData.prefab == "coverfire",
				playerId = currPlayer.data.id,
			});
		}
		
		// Collectible commands also reach this method but do not count as deployed.
		if (command.Header == PacketType.CmdCommand) {
			uint currCount = 0;
			currPlayer.summary.commandsDeployed.TryGetValue(commandData.id, out currCount);
			currPlayer.summary.commandsDeployed[commandData.id] = currCount + 1u;
		}
	}
	
	/// <summary>
	/// Damage is applied only on the peer that owns the target. It is the attacker's damage for the
	/// target's type multiplied by the target's cover and truncated to short, and the last damage
	/// and weapon type are recorded first.
	/// </summary>
	public void HandleUnitAttack (UnitAttack command, Player currPlayer)
	{
		var target = GetUnitById (command.targetid);
		
		if (target == null) {
			return;
		}
		
		if (target.processing) {
			var unit = GetUnitById (command.id);
			
			if (unit == null) {
				return;
			}
			
			target.lastDamageType = command.type;
			
			if (command.type == TargetType.Hard) {
				target.lastWeaponType = unit.unitDefinition.weapontypehard;
				target.health -= (short)(unit.damagevshardtarget * target.cover);
			}
			if (command.type == TargetType.Soft) {
				target.lastWeaponType = unit.unitDefinition.weapontypesoft;
				target.health -= (short)(unit.damagevssofttarget * target.cover);
			}
		}
		
	}
	
	/// <summary>
	/// Like HandleUnitAttack, but the damage comes from the command definition and the weapon type
	/// is always Explosive; command.id here is a command definition id, not a unit id.
	/// </summary>
	public void HandleCommandAttack (CommandAttack command, Player currPlayer)
	{
		var target = GetUnitById (command.targetid);
		
		if (target == null) {
			return;
		}
		
		if (target.processing) {
			CommandDefinition commandData = matchData.GetCommandDefinitionById (command.id).Value;
			
			target.lastDamageType = command.type;
			
			if (command.type == TargetType.Hard) {
				target.lastWeaponType = "Explosive";
				target.health -= (short)(commandData.damhard * target.cover);
			}
			if (command.type == TargetType.Soft) {
				target.lastWeaponType = "Explosive";
				target.health -= (short)(commandData.damsoft * target.cover);
			}
		}
	}
	
	/// <summary>
	/// Runs on every peer for a Destroyed packet. The battle points and the destroyed-unit count go
	/// to the player opposite the packet's sender, with a floating label when that player is a
	/// local human. The unit is unsubscribed and removed from units at once, but its object remains
	/// for another ten seconds.
	/// </summary>
	public void HandleDestroy (Destroyed command, Player currPlayer)
	{
		var target = GetUnitById (command.id);
		
		if (target == null) {
			return;
		}

		Player opposingPlayer = matchData.GetOppositePlayer(command.player);

		if (opposingPlayer.isLocal && !opposingPlayer.bot) {
			bpIndicatorPool.GetFreeItem().Show(
				target.transform,
				target.unitDefinition.battlepoints,
				matchData.gameMode == GameMode.SameDevice ? DirectionUtil.GetUIScale(opposingPlayer.data.direction) : Vector3.one
			);
		}
		
		target.OnDestroyed -= HandleUnitOnDestroyed;
		target.OnAttack -= HandleUnitOnAttack;
		target.OnUpdate -= HandleUnitOnUpdate;
		
		units.Remove(target);
		
		// Change the target to default layer.
		target.gameObject.layer = gameObject.layer;
		
		// Destroy after 10 seconds.
		GameObject.Destroy(target.gameObject, 10f);
			
		SummaryData summary = opposingPlayer.summary;
		
		summary.battlepoints += target.unitDefinition.battlepoints;
		
		uint currCount = 0;
		summary.unitsDestroyed.TryGetValue(target.unitDefinition.id, out currCount);
		summary.unitsDestroyed[target.unitDefinition.id] = currCount + 1u;
	}
	
	/// <summary>
	/// A unit crossing the border matching its owner's attack direction scores double its battle
	/// points (a 15-point unit gives 30) and counts as an enemy line crossed; any other border
	/// scores nothing. In both cases the unit is removed and destroyed at once.
	/// </summary>
	public void HandleBorderCrossed (BorderCrossed command, Player currPlayer)
	{
		var target = GetUnitById (command.id);
		
		if (target == null) {
			return;
		}
		
		if (command.border == currPlayer.data.direction) {
			currPlayer.summary.battlepoints += target.unitDefinition.battlepoints * 2u;
			currPlayer.summary.enemyLinesCrossed++;
			
			if (currPlayer.isLocal && !currPlayer.bot) {
				bpIndicatorPool.GetFreeItem().Show(
					target.transform,
					target.unitDefinition.battlepoints * 2u,
					matchData.gameMode == GameMode.SameDevice ? DirectionUtil.GetUIScale(currPlayer.data.direction) : Vector3.one
				);
			}
		}
		
		target.OnDestroyed -= HandleUnitOnDestroyed;
		target.OnAttack -= HandleUnitOnAttack;
		target.OnUpdate -= HandleUnitOnUpdate;
		
		units.Remove(target);
		
		// Change the target to default layer.
		target.gameObject.layer = gameObject.layer;
		
		GameObject.Destroy(target.gameObject);
	}

	#endregion
	
	#region Unit Delegates

	/// <summary>
	/// These handlers are subscribed only for local objects. Each one turns a local event into a
	/// packet for the current command turn and changes no state directly; the change happens when
	/// the packet returns through ProcessTurn.
	/// </summary>
	void HandleCommandOnAttack (CommandDefinition command, PlayerData player, BaseUnit target)
	{
		communication.txCmd (new CommandAttack {
			header = PacketType.CommandAttack,
			player = player.id,
			turn = gameLoop.commandTurn,
			id = command.id,
			type = target.unitDefinition.targettype,
			targetid = target.id,
		});
	}
	
	void HandleUnitOnAttack (BaseUnit unit, BaseUnit target)
	{
		communication.txCmd (new UnitAttack {
			header = PacketType.UnitAttack,
			player = unit.playerData.id,
			turn = gameLoop.commandTurn,
			id = unit.id,
			type = target.unitDefinition.targettype,
			targetid = target.id,
		});	
	}
	
	void HandleUnitOnDestroyed (BaseUnit unit)
	{
		communication.txCmd (new Destroyed {
			header = PacketType.Destroyed,
			player = unit.playerData.id,
			turn = gameLoop.commandTurn,
			id = unit.id,
		});	
	}
	
	/// <summary>
	/// Stamps header, player, turn and unit id onto the state object the unit supplies, then sends
	/// that same object.
	/// </summary>
	void HandleUnitOnUpdate (BaseUnit unit, UnitState state)
	{
		state.header = PacketType.UnitState;
		state.player = unit.playerData.id;
		state.turn = gameLoop.commandTurn;
		state.id = unit.id;
		
		communication.txCmd (state);
	}

	/// <summary>
	/// Only units this peer drives report crossings, so each crossing is sent once, by the owner.
	/// </summary>
	void HandleBorderOnCrossed (Border border, BaseUnit unit)
	{
		if (unit.processing) {
			communication.txCmd (new BorderCrossed {
				header = PacketType.BorderCrossed,
				player = unit.playerData.id,
				turn = gameLoop.commandTurn,
				id = unit.id,
				border = border.direction,
			});
		}
	}
	
	void HandleOuterLimitOnCrossed (BaseUnit unit)
	{
	}

	#endregion
	
	/// <summary>
	/// The screen ratio is height over width: 1136 × 640 gives 1.775 and picks the widescreen
	/// prefabs, while 1024 × 768 gives 1.33 and picks the standard ones. Local humans get an
	/// interactive HUD, and a local bot gets a ComputerPlayerAI whose deploy events feed the same
	/// handlers; every other player gets an inactive HUD.
	/// </summary>
	void CreateHUD (Player player)
	{
		var uiRoot = GameObject.Find("Camera/2 UI");

		float ratio = (float) Screen.height / (float) Screen.width;
		var usedPlayerUIPrefab = ratio > 1.49f ? playerUIPrefabWidescreen : playerUIPrefab;
		var usedInactivePlayerUIPrefab = ratio > 1.49f ? inactivePlayerUIPrefabWidescreen : inactivePlayerUIPrefab;
		
		if (player.isLocal && !player.bot) {
			GameObject hud = NGUITools.AddChild(uiRoot, usedPlayerUIPrefab);
			
			UIPlayerHUD uiHud = hud.GetComponent<UIPlayerHUD>();
			uiHud.player = player;
			
			if (matchData.gameMode == GameMode.Online) {
				// Only online games flip the HUD, and only for the player attacking from the
				// south.
				uiHud.sideFlip = player.data.direction == AttackDirection.South;
			} else {
				uiHud.sideFlip = false;
			}
			
			uiHud.OnUnitDeploy += HandlePlayerHUDOnUnitDeploy;
			uiHud.OnCommandDeploy += HandlePlayerHUDOnCommandDeploy;
			
			player.HUD = uiHud;
		} else {
			GameObject hud = NGUITools.AddChild(uiRoot, usedInactivePlayerUIPrefab);
			
			UIInactivePlayerHUD uiHud = hud.GetComponent<UIInactivePlayerHUD>();
			uiHud.player = player;
			
			player.HUD = uiHud;
		}
		
		if (player.isLocal && player.bot) {
			ComputerPlayerAI botAI = new GameObject("BotAI").AddComponent<ComputerPlayerAI>();
			botAI.playerData = player.data;
			
			botAI.OnUnitDeploy += HandlePlayerHUDOnUnitDeploy;
			botAI.OnCommandDeploy += HandlePlayerHUDOnCommandDeploy;
		}
	}
	
	/// <summary>
	/// Plays the deploy sound at the target and sends a CmdCommand. Positions are stored ×64 in
	/// shorts, so x 12.5 becomes 800; finer detail is truncated and only positions within about
	/// ±512 fit. With no selected unit the unit id is ushort.MaxValue.
	/// </summary>
	void HandlePlayerHUDOnCommandDeploy (PlayerData playerData, CommandDefinition commandDefinition, ISelector selector) {
		var location = selector.SelectionWorldPosition();

		AudioSource.PlayClipAtPoint (commandDeployedSound, location);
		
		communication.txCmd (new CmdCommand {
			header = PacketType.CmdCommand,
			player = playerData.id,
			turn = gameLoop.commandTurn,
			type = commandDefinition.id,
			unitId = selector.SelectionUnit() != null ? selector.SelectionUnit().id : ushort.MaxValue,
			wx = (short)(location.x * 64),
			wy = (short)(location.y * 64),
			wz = (short)(location.z * 64),
		});
	}
	
	/// <summary>
	/// nextUnitId++ hands out the current id and then advances it, so one player's drops get
	/// consecutive ids; the unit appears only when the packet returns through HandleCmdUnitDrop.
	/// </summary>
	void HandlePlayerHUDOnUnitDeploy (PlayerData playerData, UnitDefinition unitData, ISelector selector) {
		Vector3 location = selector.SelectionWorldPosition();
		
		communication.txCmd (new CmdUnitDrop() {
			header = PacketType.CmdUnitDrop,
			player = playerData.id,
			turn = gameLoop.commandTurn,
			id = playerData.nextUnitId++,
			type = unitData.id,
			wx = (short)(location.x * 64),
			wy = (short)(location.y * 64),
			wz = (short)(location.z * 64),
		});
	}
	
	/// <summary>
	/// The read-only wrapper stays over the live list, so it reflects later adds and removals.
	/// </summary>
	public ReadOnlyCollection<BaseUnit> GetUnits ()
	{
		return units.AsReadOnly();
	}
	
	/// <summary>
	/// Linear search that returns the first match, or null if none.
	/// </summary>
	public BaseUnit GetUnitById (ushort id)
	{
		for (int i = 0; i < units.Count; i++) {
			BaseUnit unit = units[i];
			
			if (unit.id == id) {
				return unit;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns Vector3.one for an unknown definition id; unitSizes must already have been built by
	/// SetupGame.
	/// </summary>
	public Vector3 GetUnitSizeByDefinitionId (ushort id)
	{
		var definitions = matchData.UnitDefinitions;
		
		for (int i = 0; i < definitions.Length; i++) {
			var definition = definitions[i];
			
			if (definition.id == id) {
				return unitSizes[i];
			}
		}
		
		return Vector3.one;
	}

}
