/*
 * Pack=1 sequential record: the shared header, player and turn fields, followed by an id and an
 * AttackDirection border.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct BorderCrossed : ICmd
{
    public PacketType header;
    public byte       player;
    public int        turn;
    public ushort id;
    public AttackDirection border;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
