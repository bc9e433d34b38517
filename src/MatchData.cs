using UnityEngine;

// The match as GameLoop.CreateMatchData builds it. Kept across scene loads, since the summary
// scenes read it after the battle; they destroy it when done.
public class MatchData : MonoBehaviour
{
	public Player[] Players;
	public UnitDefinition[] UnitDefinitions;
	public CommandDefinition[] CommandDefinitions;
	public NationDefinition[] NationDefinitions;
	public GameMode gameMode;
	public int randomSeed;
	public MapDirection mapDirection;
	public MapDefinition CurrentMapDefinition;
	public bool communicationError;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	// null when no player has this id
	public Player GetPlayerById(byte id)
	{
		foreach (Player player in Players)
			if (player.data.id == id)
				return player;
		return null;
	}

	public PlayerData GetPlayerDataById(byte id)
	{
		return GetPlayerById(id).data;
	}

	// the other player of a two-player match
	public Player GetOppositePlayer(byte playerId)
	{
		foreach (Player player in Players)
			if (player.data.id != playerId)
				return player;
		return null;
	}

	public UnitDefinition? GetUnitDefinitionById(ushort id)
	{
		foreach (UnitDefinition definition in UnitDefinitions)
			if (definition.id == id)
				return definition;
		return null;
	}

	public CommandDefinition? GetCommandDefinitionById(ushort id)
	{
		foreach (CommandDefinition definition in CommandDefinitions)
			if (definition.id == id)
				return definition;
		return null;
	}

	public NationDefinition? GetNationDefinitionById(ushort id)
	{
		foreach (NationDefinition definition in NationDefinitions)
			if (definition.id == id)
				return definition;
		return null;
	}

	public NationDefinition? GetNationDefinitionByNation(string nation)
	{
		foreach (NationDefinition definition in NationDefinitions)
			if (definition.nation == nation)
				return definition;
		return null;
	}
}
