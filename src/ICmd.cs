/// <summary>
/// Shared view of a drop or command message so it can be sent through txCmd.
/// </summary>
public interface ICmd
{
	//CmdUnitDrop/CmdCommand
	PacketType Header { get; }
	
	//player that started the drop
	//local
	byte Player { get; }
	
	//drop turn
	int Turn { get; }
}
