using System;

public interface ICommunication 
{
    /// <summary>
    /// QuickPlay loads the game level on this event and the menu on Stopped.
    /// </summary>
    event Action Started;
	
	event Action Stopped;
	
	#region setup
	
	/// <summary>
	/// Call only after every local player and bot has been registered.
	/// </summary>
	void setupPlayersAndStart();
	
	#endregion

	#region players and player selections
	
	// register player
	void registerLocalPlayer(string uniqueId);

	// get player ids
	byte[] getPlayerIds();
	
	byte[] getLocalPlayerIds();
	
	bool isLocalPlayer(byte playerId);
	
	string getPlayerName(byte playerId);
	
	/// <summary>
	/// Turns the string given at registration into the byte id used in messages.
	/// </summary>
	byte getPlayerId(string uniqueId);
	
	// get player selections
	PlayerSelections[] getPlayerSelections();
	
	// check if all player pings are collected
	bool hasAllLocalPlayerPings();
	
	// check if all player selections are collected
	bool hasAllPlayerSelections();
	
	bool hasPlayerPings(byte playerId);
	
	#endregion
	
	#region match
	
	// get the turn simulations
	Turn getTurn(int turn);
	
	/// <summary>
	/// The result is in seconds, while the Done message carries ping in milliseconds.
	/// </summary>
	float getPing(); //seconds
    void measurePing(byte playerId);

    //local 
    void txTurnDone(int turn, byte playerId);

    void txPlayerSelections(PlayerSelections playerSelection);

    void txCmd(ICmd cmd);

    void disconnect();
		
	#endregion
	
}
