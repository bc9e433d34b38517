/*
 * Implements ICommunication over a real-time multiplayer room. Every packet is broadcast reliably,
 * and its first byte tells the receiver how to decode it. After registerLocalPlayer and
 * setupPlayersAndStart, Update waits for a Started listener, gives each participant a byte id by
 * sorting participant ids, and raises Started. Received commands are filed into Turn objects by
 * turn number, Done packets mark per-player completion and carry that player's ping, and Ping/Pong
 * round trips feed per-player ping buffers. Losing the room or any peer clears this state and
 * raises Stopped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Evtabex/Communication/Google Play Game Services")]
public class GooglePlayGameServicesComm : MonoBehaviour, ICommunication
{
    /// <summary>
    /// Only the first instance survives; a later one removes just its own component in Awake.
    /// </summary>
    private static GooglePlayGameServicesComm instance;

    public event Action Started;
    public event Action Stopped;

    /// <summary>
    /// State runs FindingMatch, then WaitingPlayers after setupPlayersAndStart, then Setup and
    /// Running once ids are assigned. Leaving the room or losing a peer returns it to FindingMatch.
    /// </summary>
    private enum CommState { FindingMatch, WaitingPlayers, Setup, Running };
    private CommState commState;
    /// <summary>
    /// Maps participant id to byte player id. It is filled once in SetupPlayers and comes out
    /// identical on every device.
    /// </summary>
    private Dictionary<string, byte> gameServiceToPlayerId;
    /// <summary>
    /// Remote participants by byte id; the local player has no entry here.
    /// </summary>
    private Dictionary<byte, GPGMultiplayerParticipant> gameServicePlayer;
    /// <summary>
    /// The last 32 ping samples per player, in seconds, from Pong round trips and Done packets.
    /// </summary>
    private Dictionary<byte, CircularBuffer<float>> playerPings;
    
    /// <summary>
    /// Turns are created on first mention by getTurn, whether that comes from local or received
    /// traffic.
    /// </summary>
    private Dictionary<int, Turn> turns;
    private Dictionary<byte, PlayerSelections> playerSelections;
    
    private string currentGameServicePlayerId;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            GameObject.Destroy(this);
            return;
        }
        name = GetType().ToString();
        instance = this;
        // Kept across scene loads. Silent sign-in is attempted only when the player is not already
        // signed in.
        DontDestroyOnLoad(gameObject);

		if(!PlayGameServices.isSignedIn())
		{
        	PlayGameServices.attemptSilentAuthentication();
		}
    }
    
    void Start()
    {
        gameServiceToPlayerId = new Dictionary<string, byte>();
        gameServicePlayer = new Dictionary<byte, GPGMultiplayerParticipant>();
        playerPings = new Dictionary<byte, CircularBuffer<float>>();
        turns = new Dictionary<int, Turn>();
        playerSelections = new Dictionary<byte, PlayerSelections>();
        commState = CommState.FindingMatch;
    
        // Leaving or losing the room, and any peer leaving or disconnecting, all end the match.
        // Incoming messages go to the packet decoder.
        GPGMultiplayerManager.onDisconnectedFromRoomEvent += playerLoggedOut;
        GPGMultiplayerManager.onLeftRoomEvent += playerLoggedOut;
        GPGMultiplayerManager.onPeerDisconnectedEvent += playerDisconnected;
        GPGMultiplayerManager.onPeerLeftEvent += playerDisconnected;
        GPGMultiplayerManager.onRealTimeMessageReceivedEvent += HandleReliableMessageReceived;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
        // A copy destroyed in Awake never ran Start, so it has nothing to disconnect.
        if (gameServicePlayer != null) disconnect();

        // Unsubscribing from these static events stops callbacks from reaching a destroyed
        // component. Removing a handler that was never added does nothing.
        GPGMultiplayerManager.onDisconnectedFromRoomEvent -= playerLoggedOut;
        GPGMultiplayerManager.onLeftRoomEvent -= playerLoggedOut;
        GPGMultiplayerManager.onPeerDisconnectedEvent -= playerDisconnected;
        GPGMultiplayerManager.onPeerLeftEvent -= playerDisconnected;
        GPGMultiplayerManager.onRealTimeMessageReceivedEvent -= HandleReliableMessageReceived;
    }

    void Update()
    {
        // Polled each frame because SetupPlayers returns early until a Started listener exists.
        if(commState == CommState.WaitingPlayers)
        {
            SetupPlayers();
        }
    }
    
    private void SetupPlayers()
    {
        if (Started == null)
            return;

        // State moves to Setup first; an empty participant list sends it back to FindingMatch.
        commState = CommState.Setup;

        //In order to make sure all the players have the same player Ids, we sort by participant string id
        List<GPGMultiplayerParticipant> participants = GPGMultiplayer.getParticipants();
        int oldLength = participants.Count;

		Debug.Log("!!! SetupPlayers oldLength: " + oldLength);

        if (oldLength <= 0)
        {
            commState = CommState.FindingMatch;
            disconnect();
            if (Stopped != null)
                Stopped();
            return;
        }

        // One extra slot holds the local id. For example, participants "p2" and "p0" plus local
        // "p1" sort to p0, p1, p2 and get ids 0, 1, 2 on every device.
        string[] participantIdString = new string[oldLength + 1];
        uint pi = 0;
        foreach (GPGMultiplayerParticipant participant in participants)
        {
            participantIdString[pi++] = participant.participantId;
        }
        participantIdString[pi] = currentGameServicePlayerId;

        Array.Sort(participantIdString);

        for (byte i = 0; i < participantIdString.Length; i++)
        {
            gameServiceToPlayerId.Add(participantIdString[i], i);
            // Each id, the local one included, gets a 32-sample ping buffer. Add throws on an
            // existing key, so these maps must be empty, as they are after Start or disconnect.
            playerPings.Add(i, new CircularBuffer<float>(32));
        }

        foreach (GPGMultiplayerParticipant participant in participants)
        {
            // Only remote participants are stored, keyed by their byte id.
            gameServicePlayer[gameServiceToPlayerId[participant.participantId]] = participant;
        }

        commState = CommState.Running;
        // Started is raised only after all the maps are filled.
        Started();
    }

	public void sendRawBytes(byte[] bytes)
	{
        // Every packet, Pongs included, is broadcast reliably to the whole room; there is no
        // targeted send.
        GPGMultiplayer.sendReliableRealtimeMessageToAll(bytes);
	}
	
	void HandleReliableMessageReceived(string senderParticipantId, byte[] bytes)
	{
		// The sender's participant id is ignored, because packets carry their own player id where
		// needed.
		handleReceivedRawBytes(bytes);
    }
    
    private void handleReceivedRawBytes(byte[] bytes)
    {
        // Empty packets are dropped; any other packet is dispatched on its first byte.
        if (bytes == null || bytes.Length < sizeof(byte))
            return;

    	//.........######Read PacketType
        PacketType header = (PacketType)bytes[0];
        int pos = sizeof(byte);

        if (header == PacketType.Ping)
        {
        	// A Ping is answered by rewriting only its type byte and broadcasting it back, so the
        	// player id and timestamp return unchanged.
        	bytes[0] = (byte) PacketType.Pong;
        	sendRawBytes(bytes);
        }
        else if (header == PacketType.Pong)
        {
        	// A Pong needs the type byte, a player byte and an 8-byte tick count. Shorter packets
        	// and unknown players are ignored.
        	if (bytes.Length < sizeof(byte) + sizeof(byte) + sizeof(long))
        		return;

        	//........########Read PlayerId
			byte playerId = bytes[1];
			pos = sizeof(byte) + sizeof(byte);

			if (!playerPings.ContainsKey(playerId))
				return;
			
        	long msgTime = ByteUtils.Read<long>(bytes, ref pos);
			// Round trip in seconds from DateTime ticks, at 10,000,000 per second: a delta of
			// 2,000,000 ticks records 0.2 s.
			long tickDelta = DateTime.Now.Ticks - msgTime;
			
			playerPings[playerId].Add(tickDelta / 10000000f); //10,000,000 ticks per second
		}
		else if (header == PacketType.Done)
		{
			// Done carries the sender's ping in milliseconds, stored here in seconds, so 150
			// becomes 0.15. It is dropped for unknown players.
			Done done = ByteUtils.ByteArrayToStructure<Done>(bytes);
			if (!playerPings.ContainsKey(done.player))
				return;
			// getTurn creates the turn if it is new, so a Done may arrive before any command for
			// that turn. Players absent from that turn's playerDone are ignored.
			Turn turn = getTurn(done.turn);
			if (!turn.playerDone.ContainsKey(done.player))
				return;
			playerPings[done.player].Add(done.ping / 1000f);
            turn.playerDone[done.player] = true;
		}
		else if (header == PacketType.PlayerSelections)
        {
			PlayerSelections sel = new PlayerSelections();
			sel.Deserialize(bytes);
			
            // Only the first selection per player is kept; repeats are ignored.
            if (!playerSelections.ContainsKey(sel.player))
            {
                playerSelections.Add(sel.player, sel);
            }
        }
        else if (header == PacketType.CmdUnitDrop)
        {
        	// Each command type is decoded into its own struct and appended to the Turn named
        	// inside it, which is created if new.
        	CmdUnitDrop cmd = ByteUtils.ByteArrayToStructure<CmdUnitDrop>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.CmdCommand || header == PacketType.CollectibleCommand)
        {
        	// CollectibleCommand shares the CmdCommand layout.
        	CmdCommand cmd = ByteUtils.ByteArrayToStructure<CmdCommand>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.UnitAttack)
        {
        	UnitAttack cmd = ByteUtils.ByteArrayToStructure<UnitAttack>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.CommandAttack)
        {
        	CommandAttack cmd = ByteUtils.ByteArrayToStructure<CommandAttack>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.Destroyed)
        {
        	Destroyed cmd = ByteUtils.ByteArrayToStructure<Destroyed>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.UnitState)
        {
        	UnitState cmd = ByteUtils.ByteArrayToStructure<UnitState>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.Collect)
        {
        	Collect cmd = ByteUtils.ByteArrayToStructure<Collect>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.Occupy)
        {
        	Occupy cmd = ByteUtils.ByteArrayToStructure<Occupy>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.Ready)
        {
        	Ready cmd = ByteUtils.ByteArrayToStructure<Ready>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.GameOver)
        {
        	GameOver cmd = ByteUtils.ByteArrayToStructure<GameOver>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
        else if (header == PacketType.BorderCrossed)
        {
        	BorderCrossed cmd = ByteUtils.ByteArrayToStructure<BorderCrossed>(bytes);
        	Turn turn = getTurn(cmd.turn);
            turn.commands.Add(cmd);
        }
    }
    
    public void setupPlayersAndStart()
    {
        // SetupPlayers then runs on the next Update that has a Started listener.
        commState = CommState.WaitingPlayers;
    }

    public void registerLocalPlayer(string uniqueId)
    {
        // This id is added to the sorted list in SetupPlayers, so it must be set before setup.
        currentGameServicePlayerId = uniqueId;
    }

    public byte[] getLocalPlayerIds()
    {
        // Returns only one local player. The indexer throws KeyNotFoundException before ids are
        // assigned.
        return new byte[] { gameServiceToPlayerId[currentGameServicePlayerId] };
    }

    public bool isLocalPlayer(byte playerId)
    {
        return gameServiceToPlayerId[currentGameServicePlayerId] == playerId;
    }

    public string getPlayerName(byte playerId)
    {
        // The local name comes from the signed-in player's info and remote names from the
        // participant list; any other id reads Unknown.
        if (playerId == getPlayerId(currentGameServicePlayerId))
        {
            return PlayGameServices.getLocalPlayerInfo().name;
        }
        else
        {
        	GPGMultiplayerParticipant user;
    	    if (gameServicePlayer.TryGetValue(playerId, out user))
    	    {
                return user.displayName;
      	  	}            
        }

        return "Unknown";
    }

    public byte getPlayerId(string uniqueId)
    {
        return gameServiceToPlayerId[uniqueId];
    }

    public byte[] getPlayerIds()
    {
        Dictionary<string, byte>.ValueCollection values = gameServiceToPlayerId.Values;
        byte[] s = new byte[values.Count];
        values.CopyTo(s, 0);
        return s;
    }

    public PlayerSelections[] getPlayerSelections()
    {
        Dictionary<byte, PlayerSelections>.ValueCollection values = playerSelections.Values;
        PlayerSelections[] s = new PlayerSelections[values.Count];
        values.CopyTo(s, 0);
        return s;
    }

    public bool hasPlayerPings(byte playerId)
    {
        // True once at least one sample is buffered for the player.
        return (playerPings.ContainsKey(playerId) && playerPings[playerId].Count > 0);
    }

    public bool hasAllPlayerSelections()
    {
        // Checks every assigned id; with none assigned yet it returns true.
        bool r = true;
        foreach (byte playerId in gameServiceToPlayerId.Values)
        {
            r &= playerSelections.ContainsKey(playerId);
        }
        return r;
    }

    public bool hasAllLocalPlayerPings()
    {
        // Only the local player's own ping is required.
        return hasPlayerPings(gameServiceToPlayerId[currentGameServicePlayerId]);
    }

    public Turn getTurn(int turn)
    {
        Turn t;
        if (!turns.TryGetValue(turn, out t))
        {
            // A new turn starts with every currently assigned player marked not done. Ids assigned
            // later are not added to turns already created.
            turns[turn] = t = new Turn(turn);

            foreach (byte playerId in gameServiceToPlayerId.Values)
            {
                t.playerDone.Add(playerId, false);
            }
        }
        return t;
    }

    public float getPing()
    {
        float ping = 0;
        foreach (CircularBuffer<float> playerPing in playerPings.Values)
        {
            // The slowest player sets the ping; with no buffers it returns 0.
            ping = Mathf.Max(ping, calculatePing(playerPing));
        }
        return ping;
    }

    public void measurePing(byte playerId)
    {
        PingPong pingMsg = new PingPong();
        pingMsg.player = playerId;
        // The current tick count goes out so the echoed Pong yields the round trip.
        pingMsg.time = DateTime.Now.Ticks;
		txPacket(pingMsg);		
    }

    private float calculatePing(CircularBuffer<float> pingList)
    {
        float newPing = 0;
        int count = 0;

        foreach (float i in pingList)
        {
            // Only samples strictly between 0.0001 and 1 s count, so 0.1, 0.3 and 2.0 average to
            // 0.2. With no usable sample, the fixed timestep is returned.
            if (i > 0.0001f && i < 1.0f)
            {
                newPing += i;
                count++;
            }
        }

        if (count == 0)
        {
            newPing = Time.fixedDeltaTime;
        }
        else
        {
            newPing = newPing / count;
        }

        return newPing;
    }

    public void txTurnDone(int turn, byte playerId)
    {
        Done msg = new Done();
        // The ping is at least two smoothed frame times and is sent as whole milliseconds in a
        // short, so 0.12 s becomes 120. playerPings[playerId] throws for an id without a buffer.
        float ping = Mathf.Max(calculatePing(playerPings[playerId]), Time.smoothDeltaTime * 2.0f);

        msg.header = PacketType.Done;
        msg.player = playerId;
        msg.turn = turn;
        msg.ping = (short) (ping * 1000);
        txPacket(msg);
        
		// The local copy of the turn is marked done directly as well.
		Turn t = getTurn(turn);
		t.playerDone[playerId] = true;
    }

    public void txPlayerSelections(PlayerSelections playerSelection)
    {
        sendRawBytes(playerSelection.Serialize());
        // Add throws if a selection for this player is already stored, so each player sends one.
        playerSelections.Add(playerSelection.player, playerSelection);
    }

    public void txCmd(ICmd cmd)
    {
        // Stored locally first, then sent. Each header is cast to its concrete struct because
        // txPacket serializes a struct type; headers not listed are stored but never sent.
        Turn t = getTurn(cmd.Turn);
        t.commands.Add(cmd);

        if (cmd.Header == PacketType.CmdUnitDrop)
        {
       		txPacket((CmdUnitDrop) cmd);
        }
        else if (cmd.Header == PacketType.CmdCommand || cmd.Header == PacketType.CollectibleCommand)
        {
       		txPacket((CmdCommand) cmd);
        }
        else if (cmd.Header == PacketType.UnitAttack)
        {
       		txPacket((UnitAttack) cmd);
        }
        else if (cmd.Header == PacketType.CommandAttack)
        {
       		txPacket((CommandAttack) cmd);
        }
        else if (cmd.Header == PacketType.Destroyed)
        {
       		txPacket((Destroyed) cmd);
        }
        else if (cmd.Header == PacketType.UnitState)
        {
       		txPacket((UnitState) cmd);
        }
        else if (cmd.Header == PacketType.Collect)
        {
       		txPacket((Collect) cmd);
       	}
        else if (cmd.Header == PacketType.Occupy)
        {
       		txPacket((Occupy) cmd);
       	}
        else if (cmd.Header == PacketType.Ready)
        {
       		txPacket((Ready) cmd);
       	}
        else if (cmd.Header == PacketType.GameOver)
        {
       		txPacket((GameOver) cmd);
       	}
        else if (cmd.Header == PacketType.BorderCrossed)
        {
            txPacket((BorderCrossed) cmd);
        }
    }

	public void txPacket<T>(T packet) where T : struct 
	{
        sendRawBytes(ByteUtils.StructToBytes<T>(packet));
    }

    public void disconnect()
    {
        // Clears every map, turns and selections included, so a later SetupPlayers starts from
        // empty, then leaves the room.
        gameServicePlayer.Clear();
        gameServiceToPlayerId.Clear();
        playerPings.Clear();
        turns.Clear();
        playerSelections.Clear();
        GPGMultiplayer.leaveRoom();
    }

    private void playerLoggedOut()
    {
        Debug.Log("GooglePlayGameServicesComm playerLoggedOut");
        // The state check makes repeated leave events end the match only once.
        if (commState != CommState.FindingMatch)
        {
            commState = CommState.FindingMatch;
            disconnect();
            if (Stopped != null)
                Stopped();
        }
    }

    private void playerDisconnected(string participantId)
    {
        Debug.Log("GooglePlayGameServicesComm playerDisconnected: " + participantId);
        // Any single peer leaving or disconnecting ends the whole match in the same way.
        if (commState != CommState.FindingMatch)
        {
            commState = CommState.FindingMatch;
            disconnect();
            if (Stopped != null)
                Stopped();
        }
    }
}
