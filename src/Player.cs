/*
 * Plain data holders: Player keeps a participant's HUD, summary and display settings, and
 * PlayerData keeps per-match identity such as id, side, layer and selections.
 */
using UnityEngine;

using System;

public class Player
{
    public PlayerData data;
	public IPlayerHUD HUD;
	public bool isLocal;
    public SummaryData summary;
	public string name;
	public bool bot;
	public Color sideColor;

    public Player()
    {
        // The constructor makes sure a new Player never has a null summary or name.
        this.summary = new SummaryData();
		this.name = String.Empty;
    }
}

public class PlayerData{
    public byte id;
	public AttackDirection direction;
	public NationDefinition nation;
	public int layer;
	public ushort nextUnitId;
	public UnitDefinition[] selectedUnits;
	public CommandDefinition[] selectedCommands;
    
}
