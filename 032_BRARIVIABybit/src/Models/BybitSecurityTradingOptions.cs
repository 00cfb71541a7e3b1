/*
 * Declares the time-in-force values and trigger-price sources that Bybit orders accept. It returns
 * a new flags object for each kind of order.
 */
namespace BRARIVIA.Bybit.Models;
using OBVENO.DataFeedsCore;

public class BybitSecurityTradingOptions : ISecurityTradingOptions
{
    /// <summary>
    /// The values are combined with | into one value, which holds all three options at once.
    /// </summary>
    public TimeInForce TimeInForce
    { get; } = TimeInForce.Day | TimeInForce.GTC | TimeInForce.IOC;

    public TriggerPriceType TriggerPriceTypes { get; } = TriggerPriceType.Mark | TriggerPriceType.Last | TriggerPriceType.Index;

    /// <summary>
    /// Market orders have no extra flags, so this returns null instead of an object.
    /// </summary>
    public object CreateMarketOrderFlagsObject() => null;

    public object CreateLimitOrderFlagsObject() => new BybitLimitOrderFlags();

    public object CreateConditionalMarketOrderFlagsObject() => new BybitConditionalMarketOrderFlags();

    public object CreateConditionalLimitOrderFlagsObject() => new BybitConditionalLimitOrderFlags();
}
