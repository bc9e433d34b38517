/*
 * Pack=1 sequential record holding the shared header, player and turn, then two 16-bit fields, id
 * and unit.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct Collect : ICmd
{
    public PacketType header;
    public byte       player;
    public int        turn;

    public ushort id;
    public ushort unit;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
