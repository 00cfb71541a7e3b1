using System.Runtime.Serialization;

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Binance.Common
{
    /// <summary>
    /// Order and trade enumerations of the exchange's API; each member carries the API's text, which
    /// StringEnumConverter reads and writes.
    /// </summary>
    internal enum OrderSides
    {
        [EnumMember(Value = "BUY")] Buy,
        [EnumMember(Value = "SELL")] Sell
    }

    internal enum OrderTypes
    {
        [EnumMember(Value = "LIMIT")] Limit,
        [EnumMember(Value = "MARKET")] Market,
        [EnumMember(Value = "STOP_LOSS")] StopLoss,
        [EnumMember(Value = "STOP_LOSS_LIMIT")] StopLossLimit,
        [EnumMember(Value = "TAKE_PROFIT")] TakeProfit,
        [EnumMember(Value = "TAKE_PROFIT_LIMIT")] TakeProfitLimit,
        [EnumMember(Value = "LIMIT_MAKER")] LimitMaker,
        [EnumMember(Value = "STOP")] Stop,
        [EnumMember(Value = "STOP_MARKET")] StopMarket,
        [EnumMember(Value = "TAKE_PROFIT_MARKET")] TakeProfitMarket
    }

    internal enum TimeInForce
    {
        [EnumMember(Value = "GTC")] Gtc,
        [EnumMember(Value = "IOC")] Ioc,
        [EnumMember(Value = "FOK")] Fok,
        [EnumMember(Value = "GTX")] Gtx,
        [EnumMember(Value = "GTE_GTC")] GteGtc
    }

    internal enum OrderStatuses
    {
        [EnumMember(Value = "NEW")] New,
        [EnumMember(Value = "PARTIALLY_FILLED")] PartiallyFilled,
        [EnumMember(Value = "FILLED")] Filled,
        [EnumMember(Value = "CANCELED")] Canceled,
        [EnumMember(Value = "PENDING_CANCEL")] PendingCancel,
        [EnumMember(Value = "REJECTED")] Rejected,
        [EnumMember(Value = "EXPIRED")] Expired
    }

    internal enum ExecutionTypes
    {
        [EnumMember(Value = "NEW")] New,
        [EnumMember(Value = "CANCELED")] Canceled,
        [EnumMember(Value = "REPLACED")] Replaced,
        [EnumMember(Value = "REJECTED")] Rejected,
        [EnumMember(Value = "TRADE")] Trade,
        [EnumMember(Value = "EXPIRED")] Expired
    }

    /// <summary>
    /// Side of a futures position: one-way mode reports Both, hedge mode Long and Short.
    /// </summary>
    internal enum PositionSides
    {
        [EnumMember(Value = "BOTH")] Both,
        [EnumMember(Value = "LONG")] Long,
        [EnumMember(Value = "SHORT")] Short
    }

    /// <summary>
    /// The position sides the connector mirrors.
    /// </summary>
    internal static class PositionSideTypes
    {
        public const PositionSides Both = PositionSides.Both;
    }

    /// <summary>
    /// Sent as "newOrderRespType"; the first member is what an order sends when left unset.
    /// </summary>
    internal enum NewOrderResponseTypes
    {
        [EnumMember(Value = "ACK")] Ack,
        [EnumMember(Value = "RESULT")] Result,
        [EnumMember(Value = "FULL")] Full
    }

    /// <summary>
    /// Sent as "sideEffectType" of a margin order; no order sets it.
    /// </summary>
    internal enum SideEffectTypes
    {
    }

    /// <summary>
    /// Sent as "workingType": the price that triggers a futures stop.
    /// </summary>
    internal enum StopPriceTriggerPriceType
    {
        [EnumMember(Value = "CONTRACT_PRICE")] Last,
        [EnumMember(Value = "MARK_PRICE")] MarkPrice
    }

    /// <summary>
    /// Margin trading mode of the settings; the connector keeps it and sends nothing of it.
    /// </summary>
    public enum MarginTradingModes
    {
    }

    /// <summary>
    /// Depth of the order book snapshot; sent as the number itself ("limit").
    /// </summary>
    public enum MarketDepthLimits
    {
        Limit5 = 5,
        Limit10 = 10,
        Limit20 = 20,
        Limit50 = 50,
        Limit100 = 100,
        Limit500 = 500,
        Limit1000 = 1000
    }
}
