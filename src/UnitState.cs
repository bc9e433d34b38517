/*
 * Pack=1 sequential record with the shared header, player and turn, then an id, signed health,
 * three signed 16-bit coordinates, soft and hard target ids, and a one-byte state.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct UnitState : ICmd
{
    public PacketType header;
    public byte       player;
    public int        turn;
    public ushort id;
    public short health;
    public short wx;
    public short wy;
    public short wz;
    public ushort softtarget;
    public ushort hardtarget;
    public byte state;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
