/*
 * Packet laid out with no padding between fields: header, player byte, then a long time in ticks.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct PingPong
{
	public PacketType header;
	//local
	public byte player;
	public long time; //ticks
}
