/*
 * Writes a player's selections into a fixed 49-byte buffer and reads them back. Serialize and
 * Deserialize share the same offsets, so a change to one needs the same change in the other. Both
 * always handle exactly ten unit slots and ten command slots, whatever unitCount and commandCount
 * say. Multi-byte values use BitConverter's machine byte order.
 */
using System.Text;
using UnityEngine;
using System;

public struct PlayerSelections
{
    public PacketType header;
    public byte         player;
    public ushort   nation;
    public byte         unitCount;
    public ushort[]     units;
    public byte         commandCount;
    public ushort[]     commands;
    public ushort   randomSeed;
    public bool         bot;

    public byte[] Serialize()
    {
        // The sizes add up to 49: header, player, nation (2), unit count, ten units (20), command
        // count, ten commands (20), seed (2) and bot.
        byte[] bytes = new byte[1 + 1 + 2 + 1 + 2*10 + 1 + 2*10 + 2 + 1];

        // The header is cast to a single byte.
        bytes[0] = (byte)this.header;
        bytes[1] = this.player;
        BitConverter.GetBytes(this.nation).CopyTo(bytes, 2);
        bytes[4] = this.unitCount;
        for (int i = 0; i < 10; i++)
        {
            // units needs at least ten elements; unit 3, for example, lands at bytes 11 and 12.
            BitConverter.GetBytes(this.units[i]).CopyTo(bytes, i * 2 + 5);
        }
        bytes[25] = this.commandCount;
        for (int i = 0; i < 10; i++)
        {
            BitConverter.GetBytes(this.commands[i]).CopyTo(bytes, i * 2 + 26);
        }
        BitConverter.GetBytes(this.randomSeed).CopyTo(bytes, 46);
        // GetBytes on a bool yields one byte, which fills the final slot at offset 48.
        BitConverter.GetBytes(this.bot).CopyTo(bytes, 48);

        return bytes;
    }

    /// <summary>
    /// bytes must hold at least 49 entries; new ten-slot arrays replace any existing ones.
    /// </summary>
    public void Deserialize(byte[] bytes)
    {
        this.header = (PacketType)bytes[0];
        this.player = bytes[1];
        this.nation = BitConverter.ToUInt16(bytes, 2);
        this.unitCount = bytes[4];
        this.units = new ushort[10];
        for (int i = 0; i < 10; i++)
        {
            this.units[i] = BitConverter.ToUInt16(bytes, i * 2 + 5);
        }
        this.commandCount = bytes[25];
        this.commands = new ushort[10];
        for (int i = 0; i < 10; i++)
        {
            this.commands[i] = BitConverter.ToUInt16(bytes, i * 2 + 26);
        }
        this.randomSeed = BitConverter.ToUInt16(bytes, 46);
        // ToBoolean reads any nonzero byte as true.
        this.bot = BitConverter.ToBoolean(bytes, 48);
    }
}
