/*
 * Uses the same Pack=1 sequential layout as the other records: header, player and turn, then an
 * id, a type and three signed 16-bit coordinates.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct CmdUnitDrop : ICmd
{
    public PacketType header;
    public byte       player;
    public int        turn;

    public ushort id;
    public ushort type;

    public short wx;
    public short wy;
    public short wz;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
