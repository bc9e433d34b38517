/*
 * Pack=1 sequential record with nothing beyond the shared header, player and turn, exposed through
 * ICmd.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct Ready : ICmd
{
    public PacketType header;
    public byte       player;
    public int        turn;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
