/*
 * Carries map, unit, command and nation definitions and the local player and bot setups across
 * scene loads, since Awake marks it DontDestroyOnLoad.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchSetup : MonoBehaviour
{
	public MapDefinition Map;
	public MapDefinition[] MapDefinitions;
	public UnitDefinition[] UnitDefinitions;
	public CommandDefinition[] CommandDefinitions;
	public NationDefinition[] NationDefinitions;
	
	public List<LocalPlayerSetup> localPlayers { get; private set; }
	public List<LocalPlayerSetup> localBots { get; private set; }
	
	public GameMode gameMode;
	
	void Awake()
	{
		// Capacities 2 and 1 only presize the lists and do not limit them.
		localPlayers = new List<LocalPlayerSetup>(2);
		localBots = new List<LocalPlayerSetup>(1);
		DontDestroyOnLoad(this);
	}
}
