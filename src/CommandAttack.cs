/*
 * Pack=1 sequential record: shared header, player and turn, then an id, a TargetType and a target
 * id, with the first three served through ICmd.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct CommandAttack : ICmd
{
    public PacketType header;
    public byte       player;
    public int        turn;
    public ushort id;
    public TargetType type;
    public ushort targetid;

    public PacketType Header { get { return this.header; } }
    public byte       Player { get { return this.player; } }
    public int        Turn   { get { return this.turn; } }
}
