/*
 * Packet layout packed without padding, so field order fixes the bytes: header, player, turn,
 * ping.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct Done
{
	public PacketType header;
	//local
	public byte player;
	public int turn;
	public short ping; //ms
}
