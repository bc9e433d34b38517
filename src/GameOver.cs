/*
 * Pack=1 sequential record made only of the shared header, player and turn fields that ICmd
 * exposes.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct GameOver : ICmd
{
    public PacketType header;
    public byte       player;
    public int        turn;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
