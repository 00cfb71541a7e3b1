/*
 * Holds a position with its daily, unrealized and realized PnL as an IbMessage tagged
 * PortfolioPnL. The constructor sets the type first and then fills each value through its setter.
 * Every field stays writable afterwards.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.InteractiveBrokers2;

internal sealed class PortfolioPnLMessage : IbMessage
{
    /// <summary>
    /// Every value here has a public setter, so the message can be changed after it is built.
    /// </summary>
    private int _position;
    private double _dailyPnl;
    private double _unrealizedPnl;
    private double _realizedPnl;

    public PortfolioPnLMessage(int position, double dailyPnl, double unrealizedPnl, double realizedPnl)
    {
        MessageType = MessageTypes.PortfolioPnL;

        SetPosition(position);
        SetDailyPnl(dailyPnl);
        SetUnrealizedPnl(unrealizedPnl);
        SetRealizedPnl(realizedPnl);
    }

    public int GetPosition()
    {
        return _position;
    }

    public void SetPosition(int value)
    {
        _position = value;
    }

    public double GetDailyPnl()
    {
        return _dailyPnl;
    }

    public void SetDailyPnl(double value)
    {
        _dailyPnl = value;
    }

    public double GetUnrealizedPnl()
    {
        return _unrealizedPnl;
    }

    public void SetUnrealizedPnl(double value)
    {
        _unrealizedPnl = value;
    }

    public double GetRealizedPnl()
    {
        return _realizedPnl;
    }

    public void SetRealizedPnl(double value)
    {
        _realizedPnl = value;
    }

    /// <summary>
    /// The text lists the message type, position and the three PnL values in that order, each after
    /// a resolved resource string. The doubles are formatted with the current culture.
    /// </summary>
    public override string ToString()
    {
        return ResourceLoader.ResolveString(1526881094) +
               $"{MessageType}" +
               ResourceLoader.ResolveString(1526877040) +
               $"{GetPosition()}" +
               ResourceLoader.ResolveString(1526876931) +
               $"{GetDailyPnl()}" +
               ResourceLoader.ResolveString(1526876945) +
               $"{GetUnrealizedPnl()}" +
               ResourceLoader.ResolveString(1526876968) +
               $"{GetRealizedPnl()}";
    }
}
