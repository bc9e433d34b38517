/// <summary>
/// Contract for an AI that processes one turn, given a real turn length and a turn length.
/// </summary>
public interface IAI 
{
	void ProcessTurn(float realTurnLength, float turnLength);
}
