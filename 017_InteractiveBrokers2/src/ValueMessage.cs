/*
 * Pairs a single integer with a caller-chosen message type, so one class serves any message whose
 * payload is one int.
 */
#region using

using BRARIVIA.InteractiveBrokers2;

#endregion

internal sealed class ValueMessage : IbMessage
{
	private readonly int _data;
	
	public ValueMessage(int data, MessageTypes type)
	{
		_data = data;
		MessageType = type;
	}
	
	public int GetValue() => _data;
	
	public override string ToString() => $"{MessageType}: {GetValue()}";
}
