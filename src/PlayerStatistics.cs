/*
 * Keeps one nation's lifetime statistics and persists them to a per-nation binary file under the
 * persistent data path. save writes a version header followed by the fields and three id-to-count
 * dictionaries, and load reads them back in the same order.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class PlayerStatistics
{
	private const ushort VERSION = 1;
	private const string FILE_NAME = "PlayerStatistics";

	public readonly NationDefinition nation;
	public uint battlepoints;
	public uint battles;
	public uint wins;
	public uint losses;
	public double timeplayed;
	public Dictionary<ushort, uint> unitsDestroyed;
	public Dictionary<ushort, uint> unitsDeployed;
	public Dictionary<ushort, uint> commandsDeployed;

	public PlayerStatistics(NationDefinition nation)
	{
		this.nation = nation;
		unitsDestroyed = new Dictionary<ushort, uint>();
		unitsDeployed = new Dictionary<ushort, uint>();
		commandsDeployed = new Dictionary<ushort, uint>();
	}
	
	public void save()
	{
        // The file name is the fixed prefix joined to the nation name, for example
        // "PlayerStatistics" plus "US" gives "PlayerStatisticsUS".
        string filePath = Application.persistentDataPath + "/" + FILE_NAME + nation.nation;
		FileStream fileStream = File.Create(filePath);
		BinaryWriter binaryWriter = new BinaryWriter(fileStream);

		// Layout: ushort version, four uints, a double, then three dictionaries. With all
		// dictionaries empty the file is 32 bytes (2 + 16 + 8 + 3 × 2), and each entry adds 6.
		binaryWriter.Write(VERSION);
		binaryWriter.Write(battlepoints);
		binaryWriter.Write(battles);
		binaryWriter.Write(wins);
		binaryWriter.Write(losses);
		binaryWriter.Write(timeplayed);

		WriteDictionary(unitsDestroyed, binaryWriter);
		WriteDictionary(unitsDeployed, binaryWriter);
		WriteDictionary(commandsDeployed, binaryWriter);
		binaryWriter.Close();
	}

	public void load()
	{
        string filePath = Application.persistentDataPath + "/" + FILE_NAME + nation.nation;
		
		// A missing file leaves the fields as constructed.
		if (!File.Exists(filePath))
			return;

		FileStream fileStream = File.OpenRead(filePath);
		BinaryReader binaryReader = new BinaryReader(fileStream);

		// Closed even when a cut-short file throws, so the handle does not block a later save.
		try {
			ushort version = binaryReader.ReadUInt16();
			// An unknown version matches no case, so the fields keep their current values.
			switch(version)
			{
			case VERSION:
				battlepoints = binaryReader.ReadUInt32();
				battles = binaryReader.ReadUInt32();
				wins = binaryReader.ReadUInt32();
				losses = binaryReader.ReadUInt32();
				timeplayed = binaryReader.ReadDouble();

				unitsDestroyed = ReadDictionary(binaryReader);
				unitsDeployed = ReadDictionary(binaryReader);
				commandsDeployed = ReadDictionary(binaryReader);
				break;
			}
		} finally {
			binaryReader.Close();
		}
	}

	public void WriteDictionary(Dictionary<ushort, uint> dict, BinaryWriter binaryWriter)
	{
		// The count is written as a ushort, so a dictionary must stay at or under 65535 entries to
		// read back correctly.
		binaryWriter.Write((ushort)dict.Count);
		foreach(KeyValuePair<ushort, uint> pair in dict)
		{
			binaryWriter.Write(pair.Key);
			binaryWriter.Write(pair.Value);
		}
	}
	
	public Dictionary<ushort, uint> ReadDictionary(BinaryReader binaryReader)
	{
		ushort dictCount = binaryReader.ReadUInt16 ();
        Dictionary<ushort, uint> dictionary = new Dictionary<ushort, uint>(dictCount);
		// Add throws on a repeated key in the file, and load's finally still closes the reader.
		for (ushort i = 0; i < dictCount; i++)
			dictionary.Add (binaryReader.ReadUInt16(), binaryReader.ReadUInt32());

        return dictionary;
	}
}
