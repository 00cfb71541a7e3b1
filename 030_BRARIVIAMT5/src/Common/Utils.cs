using System;
using System.Diagnostics;
using StockSharp.Fix;
using StockSharp.Messages;
using BRARIVIA.MT5;

namespace BRARIVIA.MT5.Common
{
    /// <summary>
    /// The commander's log (to the trace listeners of the program that hosts it) and its conversions between the
    /// terminal's values and the messages'.
    /// </summary>
    public static class Utils
    {
        public static void Debug(string text) => Write("DEBUG", text);

        public static void Info(string text) => Write("INFO", text);

        public static void Warn(string text) => Write("WARN", text);

        public static void Error(string text) => Write("ERROR", text);

        public static void Error(Exception error) => Write("ERROR", error.ToString());

        static void Write(string level, string text) => Trace.WriteLine($"MT5 {level} {text}");

        /// <summary>Unix seconds as a time; null for 0 (no time yet).</summary>
        public static DateTime? FromUnix(this long seconds) => seconds == 0 ? null : DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;

        public static long ToUnixMs(this DateTime time) => new DateTimeOffset(DateTime.SpecifyKind(time, DateTimeKind.Utc)).ToUnixTimeMilliseconds();

        public static bool IsAnyBuy(this OrderType type) => type is OrderType.BUY or OrderType.BUY_LIMIT or OrderType.BUY_STOP or OrderType.BUY_STOP_LIMIT;

        public static OrderTypes ToStockSharp(this OrderType type) => type switch
        {
            OrderType.BUY or OrderType.SELL or OrderType.CLOSE_BY => OrderTypes.Market,
            OrderType.BUY_LIMIT or OrderType.SELL_LIMIT => OrderTypes.Limit,
            _ => OrderTypes.Conditional,
        };

        /// <summary>Placed and partly filled orders are active; filled, cancelled and expired ones done.</summary>
        public static OrderStates ToOrderStates(this OrderState state) => state switch
        {
            OrderState.PLACED or OrderState.PARTIAL => OrderStates.Active,
            OrderState.FILLED or OrderState.CANCELED or OrderState.EXPIRED => OrderStates.Done,
            OrderState.REJECTED => OrderStates.Failed,
            _ => OrderStates.Pending,
        };

        /// <summary>The terminal's order type for the message's type and side; a condition with a price is a stop-limit.</summary>
        public static OrderType MqlOrderType(this OrderRegisterMessage msg)
        {
            var buy = msg.Side == Sides.Buy;
            switch (msg.OrderType ?? OrderTypes.Limit)
            {
                case OrderTypes.Market:
                    return buy ? OrderType.BUY : OrderType.SELL;
                case OrderTypes.Conditional:
                    if (msg.Condition is FixOrderCondition { StopPrice: not null } && msg.Price != 0)
                        return buy ? OrderType.BUY_STOP_LIMIT : OrderType.SELL_STOP_LIMIT;
                    return buy ? OrderType.BUY_STOP : OrderType.SELL_STOP;
                default:
                    return buy ? OrderType.BUY_LIMIT : OrderType.SELL_LIMIT;
            }
        }
    }
}
