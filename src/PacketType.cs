/// <summary>
/// Sent as the first byte of every message, so adding entries anywhere except the end changes the
/// values already in use.
/// </summary>
public enum PacketType : byte { 
	Ping,				//global Relaying
	Pong,				//global Application.time instead of UTC because of time zones
	Done,				//global
	PlayerSelections,	//global
	Ready,				//global
	GameOver,			//global
	CmdUnitDrop,		//
	CmdCommand,			//
	CollectibleCommand,	// when a command appears
	UnitAttack,			//+serialized unit ids, global
	CommandAttack,		//+command id, position(x:ushort, y:ushort)
	Destroyed,			//command/unit destroyed
	/// <summary>
	/// Unit state is sent as bit flags in a single byte.
	/// </summary>
	UnitState,			// use a bitwise one byte approach to send unit state, value/flags:
	Collect,			//when a unit driver goes into a collectible command, global, use the command id
	Occupy,				//use the command id
	BorderCrossed
}
