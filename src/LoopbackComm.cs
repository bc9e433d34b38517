/*
 * Implements ICommunication for players who are all on this device. Nothing is sent: every
 * transmit call writes straight into local dictionaries, and every registered player counts as
 * local. Players registered through registerLocalPlayer get byte ids by sorted unique id once
 * setupPlayersAndStart has been called and a Started listener exists. Ping checks always succeed,
 * and the reported ping is two smoothed frame times.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Evtabex/Communication/Loopback")]
public class LoopbackComm : MonoBehaviour, ICommunication
{
    private static LoopbackComm instance;

    public event Action Started;
    public event Action Stopped;

    private enum CommState { Setup, WaitingPlayers, Running };
    private CommState commState;

    // Container from unique id to player id
    private Dictionary<String, byte> uniqueIdToPlayerId;

    // Container from player id to unique id
    private Dictionary<byte, String> playerIdToUniqueId;

    private Dictionary<int, Turn> turns;
	private Dictionary<byte, PlayerSelections> playerSelections;

    // Container to keep uniqueIds of the local player until a match is found
    // and the player ids are assigned.
    private List<String> localPlayers;

    void Awake()
    {
        // A duplicate destroys its whole GameObject. localPlayers is created here rather than in
        // Start so registerLocalPlayer works before Start.
        if (instance != null && instance != this)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        localPlayers = new List<String>();
    	commState = CommState.Setup;
    	
        name = GetType().ToString();
        instance = this;
        DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
    	if (instance == this) instance = null;
    }

    // Use this for initialization
    void Start()
    {
        uniqueIdToPlayerId = new Dictionary<String, byte>();
        playerIdToUniqueId = new Dictionary<byte, String>();
        turns = new Dictionary<int, Turn>();
        playerSelections = new Dictionary<byte, PlayerSelections>();
    }

    void Update()
    {
        // Retried each frame until a Started listener exists.
        if(commState == CommState.WaitingPlayers)
        {
            SetupPlayers();
        }
    }

    private void SetupPlayers()
    {
        if (Started == null)
        {
            return;
        }

        string[] uniqueIds = localPlayers.ToArray();
        // Sorting fixes ids by unique id, so "bob" and "amy" become amy 0 and bob 1. An empty list
        // still reaches Running with no ids, and the Add calls throw if setup runs twice.
        Array.Sort(uniqueIds);
        for (byte i = 0; i < uniqueIds.Length; i++)
        {
            uniqueIdToPlayerId.Add(uniqueIds[i], i);
            playerIdToUniqueId.Add(i, uniqueIds[i]);
        }

        commState = CommState.Running;
        Started();
    }

    public void setupPlayersAndStart()
    {
        commState = CommState.WaitingPlayers;
    }

    public void registerLocalPlayer(string uniqueId)
    {
        localPlayers.Add(uniqueId);
    }

    public void registerExternalPlayer(string uniqueId)
    {
        // Empty
    }

    public byte[] getLocalPlayerIds()
    {
        return getPlayerIds();
    }

    public bool isLocalPlayer(byte playerId)
    {
        // Every assigned id is local.
        return uniqueIdToPlayerId.ContainsValue(playerId);
    }

    public string getPlayerName(byte playerId)
    {
        // The unique id doubles as the display name.
        return playerIdToUniqueId[playerId];
    }

    public byte getPlayerId(string uniqueId)
    {
        return uniqueIdToPlayerId[uniqueId];
    }

    public byte[] getPlayerIds()
    {
        Dictionary<string, byte>.ValueCollection values = uniqueIdToPlayerId.Values;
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

    public bool hasPlayerPings(byte id)
    {
        // Always true, since no round trip is measured.
        return true;
    }

    public bool hasAllPlayerSelections()
    {
        bool r = true;
        // True when no ids are assigned.
        foreach (byte playerId in getPlayerIds())
        {
            r &= playerSelections.ContainsKey(playerId);
        }
        return r;
    }

    public bool hasAllLocalPlayerPings()
    {
        return true;
    }
    
    public Turn getTurn(int turn)
    {
        Turn t;
        if (!turns.TryGetValue(turn, out t))
        {
            // Turns created before ids are assigned get no players in playerDone.
            turns.Add(turn, t = new Turn(turn));

            foreach (byte playerId in getPlayerIds())
            {
                t.playerDone.Add(playerId, false);
            }
        }
        return t;
    }

    public float getPing()
    {
        // Two smoothed frame times, so GameLoop's half-ping window lasts about one frame.
        return Time.smoothDeltaTime * 2.0f;
    }

    public void measurePing(byte playerId)
    {
        // Empty
    }

    public void txTurnDone(int turn, byte playerId)
    {
        Turn t = getTurn(turn);
        // Done takes effect at once, so a turn completes as soon as each local player reports.
        t.playerDone[playerId] = true;
    }

    public void txPlayerSelections(PlayerSelections playerSelection)
    {
        // Add throws on a second selection for the same player.
        playerSelections.Add(playerSelection.player, playerSelection);
    }

    public void txCmd(ICmd cmd)
    {
        Turn t = getTurn(cmd.Turn);
        // Commands are only stored; txPacket does nothing here.
        t.commands.Add(cmd);
    }

	public void txPacket<T>(T packet) where T : struct { }

    public void disconnect()
    {
        // Empty
    }
}
