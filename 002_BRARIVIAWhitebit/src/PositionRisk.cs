using OBVENO.DataFeedsCore;

namespace BRARIVIA.Whitebit;

/// <summary>
/// The risk of a position on the collateral account: its leverage, margin and liquidation price.
/// </summary>
public record PositionRisk : RiskInfo
{
}

/// <summary>
/// A cancellation the exchange refused for an order it names.
/// </summary>
public class WhitebitCancelOrderException : Exception
{
    public WhitebitCancelOrderException(long orderId, string message) : base(message)
    {
        OrderId = orderId;
    }

    public long OrderId { get; }
}
