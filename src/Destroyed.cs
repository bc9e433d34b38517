/*
 * Pack=1 sequential record of the shared header, player and turn, plus a single 16-bit id, read
 * through the ICmd properties.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct Destroyed : ICmd
{
    public PacketType header;
    public byte       player;
    public int        turn;
    public ushort id;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
