/*
 * Runs a lockstep match on top of the ICommunication component. At start, each local player and
 * bot broadcasts its unit, command and nation picks plus a random seed. Once every selection and
 * the local pings have arrived, it builds a shared MatchData, sets up the game and confirms the
 * setup turn. After that, Update alternates between a timed window for accepting commands and
 * waiting until every player has marked the current turn done. Each completed turn hands the next
 * Turn to turnProcessor and re-derives the window length from measured ping.
 */
using UnityEngine;

[AddComponentMenu("Evtabex/Engine/Game Loop")]
public class GameLoop: MonoBehaviour {
    /// <summary>
    /// Turn 0 is the setup turn; it is confirmed as soon as the match data exists.
    /// </summary>
    private const int SETUP_TURN = 0;
    /// <summary>
    /// commandTurn starts this far ahead of turn. The gap shrinks to one while a window is open;
    /// the trace in Update shows how.
    /// </summary>
    private const int COMMAND_TURN_OFFSET = 2;

    private MatchData matchData;
    private GameController gameController;

    /// <summary>
    /// Update moves SetupMatch to NotStarted to WaitingPlayersToFinish, then loops between
    /// WaitingPlayersToFinish and AcceptingCommands.
    /// </summary>
    private enum LoopState { SetupMatch, NotStarted, AcceptingCommands, WaitingPlayersToFinish };
    private LoopState loopState;
	/// <summary>
	/// Planned length of the current command window in seconds. It is still 0 when turnProcessor is
	/// called for the first time.
	/// </summary>
	private float turnLength;
	/// <summary>
	/// Time the current window began. Resuming shifts it forward so paused time is not counted.
	/// </summary>
	private float turnStarted;
	/// <summary>
	/// Earliest Time.time at which the next ping round may be sent while a window is open.
	/// </summary>
	private float nextPing;
	/// <summary>
	/// Measured time from turnStarted until the turn was confirmed by every player.
	/// </summary>
	private float realTurnLength;

    public int turn { get; private set; }
    public int commandTurn { get; private set; }
    /// <summary>
    /// realTurnLength is how long the finished turn actually took; turnLength is the window it was
    /// planned to have.
    /// </summary>
    public delegate void ProcessTurn(float realTurnLength, float turnLength, Turn turn);

	private ICommunication communication;
    /// <summary>
    /// Must be assigned before the first turn completes, because Update invokes it without a null
    /// check.
    /// </summary>
    public ProcessTurn turnProcessor;

    #region Mono Methods
    private void Awake()
    {
    	// Looks up the transport by tag, so the object tagged Communication must carry an
    	// ICommunication component.
    	communication = (ICommunication) GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
        TransitionController.Cleanup();
    }

    private void Start()
    {
        gameController = GetComponent<GameController>();
        // NotStarted holds only briefly, because SetupMatch below switches to the SetupMatch state
        // before Start returns.
        loopState = LoopState.NotStarted;
        turn = SETUP_TURN;
        commandTurn = SETUP_TURN + COMMAND_TURN_OFFSET;
        nextPing = 0;

        SetupMatch();
    }

    private float pauseStarted;
    private bool paused;
    private void OnPauseGame() { if (!paused) { paused = true; pauseStarted = Time.time; } }
	/// <summary>
	/// Shifting turnStarted by the paused span keeps the command window from expiring during a
	/// pause. For example, a 3 s pause moves turnStarted 3 s later.
	/// </summary>
	private void OnResumeGame() { if (paused) { turnStarted += (Time.time - pauseStarted); paused = false; } }

    private void SetupMatch()
    {
        // The loops for humans and bots below differ only in the bot flag they set.
        MatchSetup matchSetup = (MatchSetup)GameObject.FindObjectOfType(typeof(MatchSetup));
		foreach(LocalPlayerSetup setup in matchSetup.localPlayers)
        {
        	byte playerId = communication.getPlayerId(setup.uniqueId);
        	
        	// These arrays have 10 fixed slots, so more than 10 units or commands would throw
        	// IndexOutOfRangeException. Unused slots stay 0, and unitCount and commandCount tell
        	// the receiver how many entries are real.
        	ushort[] unitIds = new ushort[10];
        	ushort[] commandIds = new ushort[10];
        	
        	for(int i = 0; i < setup.units.Count; i++)
        	{
        		unitIds[i] = setup.units[i].id;
        	}
        	
        	for(int i = 0; i < setup.commands.Count; i++)
        	{
        		commandIds[i] = setup.commands[i].id;
        	}
        	
		    // Random.Range with int arguments excludes its upper bound, so seeds fall in 0 to
		    // 65534. Every player's seed is summed later to choose the map.
		    PlayerSelections sel = new PlayerSelections 
		    {
		        header = PacketType.PlayerSelections,
		        player = playerId,
		        nation = setup.nation.id,
		        unitCount = (byte) setup.units.Count,
		        units = unitIds,
		        commandCount = (byte) setup.commands.Count,
		        commands = commandIds,
		        randomSeed = (ushort) UnityEngine.Random.Range(0, 65535)
		    };
        	
        	communication.txPlayerSelections(sel);
        	// Starts a ping measurement so hasAllLocalPlayerPings can become true for this player.
        	communication.measurePing(playerId);
        }

		foreach(LocalPlayerSetup setup in matchSetup.localBots)
        {
        	byte playerId = communication.getPlayerId(setup.uniqueId);
        	
        	ushort[] unitIds = new ushort[10];
        	ushort[] commandIds = new ushort[10];
        	
        	for(int i = 0; i < setup.units.Count; i++)
        	{
        		unitIds[i] = setup.units[i].id;
        	}
        	
        	for(int i = 0; i < setup.commands.Count; i++)
        	{
        		commandIds[i] = setup.commands[i].id;
        	}
        	
		    PlayerSelections sel = new PlayerSelections 
		    {
		        header = PacketType.PlayerSelections,
		        player = playerId,
		        nation = setup.nation.id,
		        unitCount = (byte) setup.units.Count,
		        units = unitIds,
		        commandCount = (byte) setup.commands.Count,
		        commands = commandIds,
		        randomSeed = (ushort) UnityEngine.Random.Range(0, 65535),
		        bot = true
		    };
        	
        	communication.txPlayerSelections(sel);
        	communication.measurePing(playerId);
        }
        
        // Update waits in this state until every selection and the local pings have arrived.
        loopState = LoopState.SetupMatch;
    }

	private void CreateMatchData()
	{
        MatchSetup matchSetup = (MatchSetup)GameObject.FindObjectOfType(typeof(MatchSetup));

		// Holds the selections of every player, both those sent from this device and those
		// received.
		PlayerSelections []playerSelections = communication.getPlayerSelections();
  		
        GameObject p = new GameObject("MatchData");
		matchData = p.AddComponent<MatchData>();
		
 		matchData.Players = new Player[playerSelections.Length];
	 	matchData.UnitDefinitions = matchSetup.UnitDefinitions;
 		matchData.CommandDefinitions = matchSetup.CommandDefinitions;
 		matchData.NationDefinitions = matchSetup.NationDefinitions;
 		matchData.gameMode = matchSetup.gameMode;
 		// The seed becomes the sum of all players' seeds, so each client derives the same value
 		// whatever order the selections come in. For example, 1234 + 5678 = 6912.
 		matchData.randomSeed = 0;
 		
 		for(int j = 0; j < playerSelections.Length; j++)
		{
			// The first selection gets the PlayerUnits layer and every later one gets
			// PlayerUnits2.
			int playerLayer = j == 0 ? LayerMask.NameToLayer("PlayerUnits") : LayerMask.NameToLayer("PlayerUnits2");
			
			PlayerSelections playerSelection = playerSelections[j];
			
			// The lookups are unwrapped with .Value, so every selected id must have a matching
			// definition.
			NationDefinition nationDef = matchData.GetNationDefinitionById(playerSelection.nation).Value;

			UnitDefinition[] unitDefs = new UnitDefinition[playerSelection.unitCount];
			for(int i = 0; i < playerSelection.unitCount; i++)
			{
				unitDefs[i] = matchData.GetUnitDefinitionById(playerSelection.units[i]).Value;
			}
			
			CommandDefinition[] commandDefs = new CommandDefinition[playerSelection.commandCount];
			for(int i = 0; i < playerSelection.commandCount; i++)
			{
				commandDefs[i] = matchData.GetCommandDefinitionById(playerSelection.commands[i]).Value;
			}

			// Unit ids for each player start at player * 32767: player 0 at 0, player 1 at 32767.
			// This keeps the two players' new ids in separate ranges. The direction is the player
			// id cast to AttackDirection.
			PlayerData playerData = new PlayerData
			{
				id = playerSelection.player,
				direction = (AttackDirection) playerSelection.player,
				nation = nationDef,
				layer = playerLayer,
				selectedUnits = unitDefs,
				selectedCommands = commandDefs,
				nextUnitId = (ushort) (playerSelection.player * 32767)
			};

			// Only index 1 gets the tinted side color; every other player uses white.
			matchData.Players[j] = new Player
			{
				data = playerData,
				isLocal = communication.isLocalPlayer(playerSelection.player),
				name = communication.getPlayerName(playerSelection.player),
				bot = playerSelection.bot,
				sideColor = j == 1 ? new Color(1.0f, 0.745f, 0.000f, 1.000f) : Color.white
			 };

			matchData.randomSeed += playerSelection.randomSeed;
		}
		
		// With seed 6912, 6912 % 10 = 2, which is not above 4, so horizontal is false and Online
		// or SameDevice maps face North. Last digits 5 to 9 give East.
		bool horizontal = (matchData.randomSeed % 10 > 4);

		if (matchData.gameMode == GameMode.Online)
		{
			matchData.mapDirection = horizontal ? MapDirection.East : MapDirection.North;
		}
		else if (matchData.gameMode == GameMode.SingleCampaign || matchData.gameMode == GameMode.Single)
		{
			// Single-player modes ignore the seed: nation 0 in the first selection gives East, any
			// other nation North. Modes outside these branches leave mapDirection unchanged.
			matchData.mapDirection = (playerSelections[0].nation == 0) ? MapDirection.East : MapDirection.North;
		}
		else if (matchData.gameMode == GameMode.SameDevice)
		{
			matchData.mapDirection = horizontal ? MapDirection.East : MapDirection.North;
		}

		// Online picks the map by seed modulo the map count, for example 6912 % 3 = 0. Other modes
		// use the map fixed in MatchSetup.
		matchData.CurrentMapDefinition = matchSetup.gameMode == GameMode.Online ? matchSetup.MapDefinitions[matchData.randomSeed % matchSetup.MapDefinitions.Length] : matchSetup.Map;
		
		// Later assignments win. A debug build sets 10 points over the Online and SameDevice
		// value, and Single mode then overrides even that: 35 once the Tutorial key exists,
		// otherwise 10.
		if (matchSetup.gameMode == GameMode.Online)
		{
			matchData.CurrentMapDefinition.battlepoints = 35;
		}
		if (matchSetup.gameMode == GameMode.SameDevice)
		{
			matchData.CurrentMapDefinition.battlepoints = 35;
		}
		if(Debug.isDebugBuild)
		{
			matchData.CurrentMapDefinition.battlepoints = 10;
		}
	
		if(matchSetup.gameMode == GameMode.Single)
		{
			if(PlayerPrefs.HasKey("Tutorial"))
			{
				matchData.CurrentMapDefinition.battlepoints = 35;
			}
			else
			{
				matchData.CurrentMapDefinition.battlepoints = 10;
			}
		}
		
        // MatchSetup is destroyed only after its definitions are copied. CreateMatchData runs only
        // from the SetupMatch state, which Update leaves in the same step.
        UnityEngine.Object.Destroy(matchSetup.gameObject);
	}

    private void Update()
    {
        // While paused nothing advances, so no Done is sent and no turn is processed.
        if (paused) return;

        if (loopState == LoopState.SetupMatch && communication.hasAllLocalPlayerPings() && communication.hasAllPlayerSelections())
        {
        	CreateMatchData();
            gameController.SetupGame();
            loopState = LoopState.NotStarted;
            foreach (var id in communication.getLocalPlayerIds())
            {
                // Confirms the setup turn for each local player; play starts only after every
                // player confirms turn 0.
                communication.txTurnDone(SETUP_TURN, id);
            }
        }
        
        // Leaves NotStarted only when the game controller reports WaitReady.
        if (loopState == LoopState.NotStarted && gameController.gameState == GameController.GameState.WaitReady)
        {
            loopState = LoopState.WaitingPlayersToFinish;
        }
        
        if (loopState == LoopState.AcceptingCommands)
        {
	        // Once the window expires, this marks the turn done for each local player and moves
	        // commandTurn forward. Trace: while turn 1 accepts commands, commandTurn is 2. Here it
	        // becomes 3, and once turn 1 is confirmed, turn becomes 2 and Turn 2 is processed.
	        if (turnStarted + turnLength <= Time.time)
	        {
            	foreach (var id in communication.getLocalPlayerIds())
                {
                    communication.txTurnDone(turn, id);
                }
                
                commandTurn++;
                
	            loopState = LoopState.WaitingPlayersToFinish;
            }
            else if (Time.time >= nextPing)
            {	
            	// Pings are refreshed at most every 0.75 s, and only while the window is still
            	// open.
            	nextPing = Time.time + 0.75f;
                foreach (var id in communication.getLocalPlayerIds())
                {
                    communication.measurePing(id);
                }
            }
        }
		
        if (loopState == LoopState.WaitingPlayersToFinish)
        {
            Turn currentTurn = communication.getTurn(turn);
            // Proceeds only after every player has marked the current turn done; until then this
            // check repeats each frame.
            if (currentTurn.isTurnDone())
            {
            	realTurnLength = Time.time - turnStarted;	
            	
            	turn++;
            	
            	Turn nextTurn = communication.getTurn(turn);
                // The next turn's commands are processed before the new window opens. The
                // turnLength passed here is still the previous window's value.
                turnProcessor(realTurnLength, turnLength, nextTurn);
                loopState = LoopState.AcceptingCommands;
                
                // Half the ping sets the next window, so a 0.2 s ping gives 0.1 s, timed from the
                // Time.time taken on the next line.
                turnLength = communication.getPing() / 2;
                
                turnStarted = Time.time;
            }
        }
    }

    #endregion
}
