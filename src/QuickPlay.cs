/*
 * Builds a single-player match setup from four JSON text assets and hands it to the communication
 * component. Awake finds that component by tag. Start deserializes nations, maps, units and
 * commands. It picks a map and a side through the overridable GetMap and GetSide, then registers
 * one player on the chosen nation and one bot on the next nation. Each of the two gets its units
 * and commands by looking up ids in the loaded definitions. The Started and Stopped events from
 * communication, hooked up in OnEnable, load the next scene.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class QuickPlay : MonoBehaviour
{
	public GameObject loadingView;
	
	//MapDefinitions{"Id":1,"Nation":"GE","Allied":[3,13,6,4],"Enemy":[2,12,5,11]}
	public TextAsset mapDefinitionJson;	
	//NationDefinition
	public TextAsset nationDefinitionJson;
	//UnitDefinition
	public TextAsset unitDefinitionJson;
	//CommandDefinition
	public TextAsset commandDefinitionJson;
	
	private UnitDefinition[] unitDefinitions;
	private CommandDefinition[] commandDefinitions;
	
	private UInt16[] playerUnits;
	private UInt16[] playerCommands;
	private UInt16[] enemyUnits;
	private UInt16[] enemyCommands;
	
	private ICommunication communication;
	
	
	protected MatchSetup matchSetup;
	
	void Awake()
	{
		// Unity calls OnEnable right after Awake, and OnEnable subscribes through this reference,
		// so it has to be set here and not in Start.
		communication = (ICommunication)GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
	}
	
	// Override this handler if local values and combinations of nations/maps is set in a different way as in this example
	protected virtual void Start() 
	{	
		matchSetup = new GameObject("MatchSetup").AddComponent<MatchSetup>();
		matchSetup.gameMode = GameMode.Single;
		
		//nations
		List<object> nations = Json.Deserialize(nationDefinitionJson.text) as List<object>;
		NationDefinition[] nationDefinitions = new NationDefinition[nations.Count];
		
		for(int i = 0; i < nationDefinitions.Length; i++)
		{
			nationDefinitions[i] = new NationDefinition(nations[i] as Dictionary<string, object>);
		}
		matchSetup.NationDefinitions = nationDefinitions;
		
		//maps
		List<object> maps = Json.Deserialize(mapDefinitionJson.text) as List<object>;
		MapDefinition[] mapDefinitions = new MapDefinition[maps.Count];
		
		for(int i = 0; i < mapDefinitions.Length; i++)
		{
			mapDefinitions[i] = new MapDefinition(maps[i] as Dictionary<string, object>);
		}
		matchSetup.MapDefinitions = mapDefinitions;
		
		// GetMap reads matchSetup.MapDefinitions, so that array must be assigned before this call.
		matchSetup.Map = mapDefinitions[GetMap()];	
		
		int side = GetSide();
		// A GE nation takes the map's ge player lists and us enemy lists; any other nation takes
		// the us player lists and ge enemy lists.
		if(nationDefinitions[side].nation == "GE")
		{
			playerUnits = matchSetup.Map.unitsge;
			playerCommands = matchSetup.Map.commandsge;
			enemyUnits = matchSetup.Map.enemyus;
			enemyCommands = matchSetup.Map.enemycommandsus;
		}
		else
		{
			playerUnits = matchSetup.Map.unitsus;
			playerCommands = matchSetup.Map.commandsus;
			enemyUnits = matchSetup.Map.enemyge;
			enemyCommands = matchSetup.Map.enemycommandsge;
		}
		
		//unitdefinitions
		List<object> unitDefs = MiniJSON.Json.Deserialize(unitDefinitionJson.text) as List<object>;
		unitDefinitions = new UnitDefinition[unitDefs.Count];
		
		for(int i = 0; i < unitDefinitions.Length; i++)
		{
			unitDefinitions[i] = new UnitDefinition(unitDefs[i] as Dictionary<string, object>);
		}
		
		//commanddefinitions
		List<object> commandDefs = MiniJSON.Json.Deserialize(commandDefinitionJson.text) as List<object>;
		commandDefinitions = new CommandDefinition[commandDefs.Count];
		
		for(int i = 0; i < commandDefinitions.Length; i++)
		{
			commandDefinitions[i] = new CommandDefinition(commandDefs[i] as Dictionary<string, object>);
		}
		
		//specific
		matchSetup.UnitDefinitions = unitDefinitions;
		matchSetup.CommandDefinitions = commandDefinitions;

		// add a player to match setup
		LocalPlayerSetup player1 = new LocalPlayerSetup("Player1");
		matchSetup.localPlayers.Add(player1);
		// The id registered here is the same uniqueId stored in the setup, which ties the
		// communication player to this local setup.
		communication.registerLocalPlayer(player1.uniqueId);

		// set nation and units
		player1.nation = nationDefinitions[side];
		SetupPlayer(player1);
		
		// add a bot to match setup
		LocalPlayerSetup bot1 = new LocalPlayerSetup("ZBot1");
		matchSetup.localBots.Add(bot1);
		communication.registerLocalPlayer(bot1.uniqueId);

		// set nation and units
		bot1.nation = nationDefinitions[(side + 1) % nationDefinitions.Length];
		SetupBot(bot1);

		// finish setup
		communication.setupPlayersAndStart();
	}
				
	protected virtual int GetMap()
	{
		// The int overload of Random.Range excludes the maximum, so the result is a valid index
		// from 0 to Length - 1.
		return UnityEngine.Random.Range(0, matchSetup.MapDefinitions.Length);
	}
	
	protected virtual int GetSide()
	{
		return UnityEngine.Random.Range(0, matchSetup.NationDefinitions.Length);
	}
	
	void OnEnable()
	{
		//register communication started/stopped events
		communication.Started += CommunicationStartedHandler;
		// OnDisable removes these same handlers, so a disabled component gets no scene loads.
		communication.Stopped += CommunicationStoppedHandler;
	}
	
	void OnDisable()
	{
		//unregister communication started/stopped events
		communication.Started -= CommunicationStartedHandler;
		communication.Stopped -= CommunicationStoppedHandler;
	}
	
	/// <summary>
	/// Add needed players local values
	/// </summary>
	private void SetupPlayer(LocalPlayerSetup player)
    {
		for(int i = 0; i < playerUnits.Length; i++)
		{
			// The cast unwraps the nullable, so every id in the map's lists must exist in
			// unitDefinitions, or the cast throws.
			player.units.Add((UnitDefinition)GetUnitDefinitionById(playerUnits[i]));
		}
		for(int i = 0; i < playerCommands.Length; i++)
		{
			player.commands.Add((CommandDefinition)GetCommandDefinitionById(playerCommands[i]));
		}
    }
	
	/// <summary>
	/// Add needed bot local values
	/// </summary>
	private void SetupBot(LocalPlayerSetup bot)
    {
		for(int i = 0; i < enemyUnits.Length; i++)
		{
			bot.units.Add((UnitDefinition)GetUnitDefinitionById(enemyUnits[i]));
		}
		for(int i = 0; i < enemyCommands.Length; i++)
		{
			bot.commands.Add((CommandDefinition)GetCommandDefinitionById(enemyCommands[i]));
		}
    }
	
	/// <summary>
	/// Linear search that returns the first definition with a matching id, or null when none
	/// matches.
	/// </summary>
	public UnitDefinition? GetUnitDefinitionById(UInt16 id)
	{
		for(int i = 0; i < unitDefinitions.Length; i++)
		{
			UnitDefinition unit = unitDefinitions[i];
			if(unit.id == id)
			{
				return unit;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Linear search over commandDefinitions that returns the first match, or null when none
	/// matches.
	/// </summary>
	public CommandDefinition? GetCommandDefinitionById(UInt16 id)
	{
		for(int i = 0; i < commandDefinitions.Length; i++)
		{
			CommandDefinition command = commandDefinitions[i];
			if(command.id == id)
			{
				return command;
			}
		}
		return null;
	}
	
	private void CommunicationStartedHandler()
	{
		// Shows the loading view before the scene change begins.
		Instantiate(loadingView);
		
		//change to gameview...
		Application.LoadLevel("LevelInitialize");
	}
	
	private void CommunicationStoppedHandler()
	{
		Application.LoadLevel("GameMenu");
	}
}
