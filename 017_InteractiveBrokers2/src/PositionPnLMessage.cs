/*
 * Carries profit-and-loss figures for one request id: position, daily, unrealized and realized PnL
 * and market value, tagged PositionPnL. Every value can be replaced through its setter after
 * construction.
 */
#region using

using BRARIVIA.InteractiveBrokers2;
using static BRARIVIA.InteractiveBrokers2.IbMessage.MessageTypes;

#endregion

internal sealed class PositionPnLMessage : IbMessage
{
	#region Fields

	private int _id;
	/// <summary>
	/// An int, so a fractional position cannot be held here, unlike in PositionMessage.
	/// </summary>
	private int _position;
	private double _dailyPnL;
	private double _unrealizedPnL;
	private double _realizedPnL;
	private double _marketValue;

	#endregion

	public PositionPnLMessage(int id, int position, double dailyPnL, double unrealizedPnL, double realizedPnL, double marketValue)
	{
		// Tagging the type first is harmless, since the setters below only assign fields and the
		// order does not change the result.
		MessageType = PositionPnL;
		SetRequestId(id);
		SetPosition(position);
		SetDailyPnL(dailyPnL);
		SetUnrealizedPnL(unrealizedPnL);
		SetRealizedPnL(realizedPnL);
		SetValue(marketValue);
	}
	
    public int GetRequestId() => _id;
    public void SetRequestId(int id) => _id = id;
    public int GetPosition() => _position;
    public void SetPosition(int position) => _position = position;
    public double GetDailyPnL() => _dailyPnL;
    public void SetDailyPnL(double dailyPnL) => _dailyPnL = dailyPnL;
    public double GetUnrealizedPnL() => _unrealizedPnL;
    public void SetUnrealizedPnL(double unrealizedPnL) => _unrealizedPnL = unrealizedPnL;
    public double GetRealizedPnL() => _realizedPnL;
    public void SetRealizedPnL(double realizedPnL) => _realizedPnL = realizedPnL;
    /// <summary>
    /// GetValue and SetValue read and write the market value field.
    /// </summary>
    public double GetValue() => _marketValue;
    public void SetValue(double marketValue) => _marketValue = marketValue;

    public override string ToString()
    {
        return $@"{MessageType}:
        Id: {GetRequestId()}
        DailyPnL: {GetDailyPnL()}
        UnrealizedPnL {GetUnrealizedPnL()}
        RealizedPnL: {GetRealizedPnL()}
        MarketValue: {GetValue()}";
    }
}
