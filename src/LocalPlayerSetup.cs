/*
 * Holds one local player's chosen nation, units and commands under an id that may be replaced
 * after construction; the lists are created empty and never reassigned.
 */
using System.Collections.Generic;

public class LocalPlayerSetup
{
	public readonly List<UnitDefinition> units;
	public readonly List<CommandDefinition> commands;
	public NationDefinition nation;

	public string uniqueId { get; private set; }
	public void SetUniqueId(string uniqueId) { this.uniqueId = uniqueId; }

	public LocalPlayerSetup(string uniqueId)
	{
		this.uniqueId = uniqueId;
		units = new List<UnitDefinition>();
		commands = new List<CommandDefinition>();
	}
}
