/*
 * Collects statistics: three dictionaries map ushort ids to uint counts, plus uint totals and a
 * playtime double.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SummaryData
{
	public Dictionary<UInt16, UInt32> unitsDestroyed;
	public Dictionary<UInt16, UInt32> unitsDeployed;
	public Dictionary<UInt16, UInt32> commandsDeployed;
	
	public UInt32 victoryLocations;
	public UInt32 enemyLinesCrossed;
	public UInt32 battlepoints;
	public double playtime;
	
	/// <summary>
	/// Creates empty dictionaries, so callers can add counts without null checks.
	/// </summary>
	public SummaryData ()
	{
		unitsDestroyed = new Dictionary<ushort, uint>();
		unitsDeployed = new Dictionary<ushort, uint>();
		commandsDeployed = new Dictionary<ushort, uint>();
		
		victoryLocations = 0;
		enemyLinesCrossed = 0;
		battlepoints = 0;
	}
}
