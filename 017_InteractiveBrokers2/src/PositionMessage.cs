/*
 * Records an account's holding in one contract, with the position amount and average cost, tagged
 * Position; setters let each value be replaced later.
 */
#region using

using IBApi;
using BRARIVIA.InteractiveBrokers2;
using static BRARIVIA.InteractiveBrokers2.IbMessage.MessageTypes;

#endregion

internal sealed class PositionMessage : IbMessage
{
	#region Fields

	private string _account;
	private Contract _contract;
	/// <summary>
	/// Stored as a double, unlike the int position in PositionPnLMessage, so fractional amounts
	/// survive here.
	/// </summary>
	private double _position;
	private double _averageCost;

	#endregion

	public PositionMessage(string account, Contract contract, double position, double averageCost)
	{
		SetAccount(account);
		SetContract(contract);
		SetPosition(position);
		SetAverageCost(averageCost);
		MessageType = Position;
	}
	
    public string GetAccount() => _account;
    public void SetAccount(string account) => _account = account;
    public Contract GetContract() => _contract;
    public void SetContract(Contract contract) => _contract = contract;
    public double GetPosition() => _position;
    public void SetPosition(double position) => _position = position;
    public double GetAverageCost() => _averageCost;
    public void SetAverageCost(double averageCost) => _averageCost = averageCost;

    public override string ToString() 
        => $"{MessageType}: Acc = {GetAccount()}, Cont = {GetContract()}, pos = {GetPosition()}, cost = {GetAverageCost()}";
}
