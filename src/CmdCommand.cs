/*
 * Pack=1 sequential record with fields in declaration order and no padding. It holds the shared
 * header, player and turn, then a type, a unit id and three signed 16-bit coordinates.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct CmdCommand : ICmd
{
    public PacketType header;
    public byte       player;
    public int        turn;
    public ushort type;
    public ushort unitId;
    public short wx;
    public short wy;
    public short wz;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
