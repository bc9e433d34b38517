/*
 * Pack=1 sequential record: header, player and turn, then a 32-bit id (the other records use
 * 16-bit ids) and a 16-bit unit.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct Occupy : ICmd
{
    public PacketType header;
    public byte player;
    public int turn;

    public int id;
    public ushort unit;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
