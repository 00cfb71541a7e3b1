using ProtoBuf;

namespace Strategy2
{
    /// <summary>How a strategy limit order shifts its price; the part sets none of its fields.</summary>
    [ProtoContract]
    public class PriceShifting
    {
    }

    /// <summary>One leg of a strategy limit order; the part sets none of its fields.</summary>
    [ProtoContract]
    public class LimitOrderLegDescription
    {
    }

    /// <summary>The trading parameters of a synthetic strategy; the part reads none of its fields.</summary>
    [ProtoContract]
    public class StrategyTradingParameters
    {
    }
}
