using System;
using System.Dynamic;
using System.Globalization;
using System.Net.WebSockets;
using OBVENO.DataFeedsCore;
using MoreLinq.Extensions;
using Newtonsoft.Json.Linq;
using BRARIVIA.Binance.WebSocket.Common;
using BRARIVIA.Binance.WebSocket.Model;
using Utils.Common;

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Binance.Common
{
    internal static class Extensions
    {
        /// <summary>
        /// Convert <see cref="DepthTradeData"/> to OBVENO <see cref="MarketDepth"/>
        /// </summary>
        /// <param name="source"><see cref="DepthTradeData"/></param>
        /// <param name="time">Entry time</param>
        /// <param name="security"><see cref="Security"/></param>
        /// <param name="side"><see cref="MarketDataType"/> depth side</param>
        /// <returns><see cref="MarketDepth"/></returns>
        public static MarketDepth ToMarketDepth(this DepthTradeData source, MarketDataType side, DateTime time, Security security)
        {
            return new MarketDepth
            {
                Time = time,
                Type = side,
                Security = security,
                Price = source.Price,
                Volume = source.Quantity
            };
        }

        /// <summary>
        /// Convert <see cref="OrderTypes"/> to OBVENO one
        /// </summary>
        /// <param name="types"><see cref="OrderTypes"/></param>
        public static OBVENO.DataFeedsCore.OrderTypes ToOrderType(this OrderTypes types)
            => types switch
            {
                OrderTypes.Limit or OrderTypes.LimitMaker => OBVENO.DataFeedsCore.OrderTypes.Limit,
                OrderTypes.Market => OBVENO.DataFeedsCore.OrderTypes.Market,
                OrderTypes.StopLoss or OrderTypes.TakeProfit or OrderTypes.StopMarket or OrderTypes.TakeProfitMarket => OBVENO.DataFeedsCore.OrderTypes.Stop,
                OrderTypes.StopLossLimit or OrderTypes.TakeProfitLimit or OrderTypes.Stop => OBVENO.DataFeedsCore.OrderTypes.StopLimit,
                _ => OBVENO.DataFeedsCore.OrderTypes.Limit
            };

        /// <summary>
        /// Convert <see cref="OrderDirections"/> to Binance <see cref="OrderSides"/>
        /// </summary>
        /// <param name="direction"><see cref="OrderDirections"/></param>
        /// <returns><see cref="OrderSides"/></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static OrderSides ToOrderSide(this OrderDirections direction)
            => direction switch
            {
                OrderDirections.Buy => OrderSides.Buy,
                OrderDirections.Sell => OrderSides.Sell,
                _ => 
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null)
            };

        /// <summary>
        /// Convert <see cref="OrderSides"/> to <see cref="OrderDirections"/>
        /// </summary>
        /// <param name="side"><see cref="OrderSides"/></param>
        /// <returns><see cref="OrderDirections"/></returns>
        public static OrderDirections ToOrderDirection(this OrderSides side)
            => side == OrderSides.Buy ? OrderDirections.Buy : OrderDirections.Sell;

        /// <summary>
        /// Convert <see cref="DateTime"/> to <see cref="TimeInForce"/>
        /// </summary>
        /// <param name="expiryDate">Order expiry date</param>
        /// <returns><see cref="TimeInForce"/></returns>
        public static TimeInForce? ToTimeInForce(this DateTime? expiryDate)
            => expiryDate == DateTime.MinValue
                ? TimeInForce.Fok
                : TimeInForce.Gtc;

        /// <summary>
        /// Convert <see cref="TimeInForce"/> to OBVENO <see cref="TimeInForce"/>
        /// </summary>
        /// <param name="tif"><see cref="TimeInForce"/></param>
        /// <returns><see cref="OBVENO.DataFeedsCore.TimeInForce"/></returns>
        public static OBVENO.DataFeedsCore.TimeInForce ToObvenoTimeInForce(this TimeInForce tif)
            => tif switch
            {
                TimeInForce.Fok => OBVENO.DataFeedsCore.TimeInForce.FillOrKill,
                TimeInForce.Gtc => OBVENO.DataFeedsCore.TimeInForce.UntilCancelled,
                TimeInForce.Ioc => OBVENO.DataFeedsCore.TimeInForce.ImmediateOrCancel,
                _ => OBVENO.DataFeedsCore.TimeInForce.UntilCancelled
            };

        /// <summary>
        /// Convert OBVENO <see cref="TimeInForce"/> to Binance one
        /// </summary>
        /// <param name="tif"><see cref="OBVENO.DataFeedsCore.TimeInForce"/></param>
        /// <returns><see cref="TimeInForce"/></returns>
        public static TimeInForce ToBinanceTimeInForce(this OBVENO.DataFeedsCore.TimeInForce tif)
            => tif switch
            {
                OBVENO.DataFeedsCore.TimeInForce.FillOrKill => TimeInForce.Fok,
                OBVENO.DataFeedsCore.TimeInForce.UntilCancelled => TimeInForce.Gtc,
                OBVENO.DataFeedsCore.TimeInForce.ImmediateOrCancel => TimeInForce.Ioc,
                _ => TimeInForce.Gtc
            };

        /// <summary>
        /// Convert Binance <see cref="OrderStatuses"/> to Obveno <see cref="OrderStates"/>
        /// </summary>
        /// <param name="os">Binance <see cref="OrderStatuses"/></param>
        public static OrderStates ToOrderState(this OrderStatuses os)
        {
            // Pending cancel and partial fill still count as active because the order can change;
            // canceled, filled and expired are all done.
            return os switch
            {
                OrderStatuses.Canceled => OrderStates.Done,
                OrderStatuses.Filled => OrderStates.Done,
                OrderStatuses.New => OrderStates.Active,
                OrderStatuses.Expired => OrderStates.Done,
                OrderStatuses.PendingCancel => OrderStates.Active,
                OrderStatuses.Rejected => OrderStates.Failed,
                OrderStatuses.PartiallyFilled => OrderStates.Active,
                _ => throw new ArgumentOutOfRangeException(nameof(os), os, null)
            };
        }

        /// <summary>
        /// Convert <see cref="TimeInForce"/> to <see cref="DateTime"/>
        /// </summary>
        /// <param name="timeInForce">Binance <see cref="TimeInForce"/></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <returns>Order expiry <see cref="DateTime"/></returns>
        public static DateTime? ToDateTime(this TimeInForce? timeInForce)
        {
            // A missing time-in-force means no expiry.
            if (timeInForce is null)
            {
                return null;
            }

            switch (timeInForce.Value)
            {
                // These kinds rest until cancelled, so they carry no expiry date.
                case TimeInForce.Gtc or TimeInForce.Gtx or TimeInForce.GteGtc:
                    return null;
                case TimeInForce.Ioc or TimeInForce.Fok:
                    // MinValue is the marker for immediate orders that ToTimeInForce reads back.
                    return DateTime.MinValue;
                default:
                    throw new ArgumentOutOfRangeException(nameof(timeInForce), timeInForce, null);
            }
        }

       /// <summary>
        /// Convert <see cref="ExecutionTypes"/> to <see cref="OrderStates"/>
        /// </summary>
        /// <param name="source"><see cref="ExecutionTypes"/></param>
        /// <returns><see cref="OrderStates"/></returns>
        /// <exception cref="ArgumentOutOfRangeException">If <paramref name="source"/> is unknown</exception>
        public static OrderStates ToOrderState(this ExecutionTypes source)
        {
            // A trade execution keeps the order active, as a partial fill leaves it working; the
            // order status tells when it is filled. An expiry maps to done, as in the status mapping.
            return source switch
            {
                ExecutionTypes.New => OrderStates.Active,
                ExecutionTypes.Canceled => OrderStates.Done,
                ExecutionTypes.Replaced => OrderStates.Done,
                ExecutionTypes.Rejected => OrderStates.Failed,
                ExecutionTypes.Trade => OrderStates.Active,
                ExecutionTypes.Expired => OrderStates.Done,
                _ => throw new ArgumentOutOfRangeException(nameof(source), source, "Unknown execution type")
            };
        }

        /// <summary>
        /// Extract ExtId from clientOrderId
        /// </summary>
        /// <param name="cid">ClientOrderId</param>
        /// <param name="apiType">Futures or Spot</param>
        public static long? ToExtId(this string cid, ApiTypes apiType)
        {
            // Empty ids and the literal "none" yield null instead of failing to parse.
            if (cid.IsNullOrWhiteSpace() || cid == "none") return default;
            string brokerPrefix = GetBrokerPrefix(apiType);
            // Every occurrence of the prefix is removed, not just a leading one; the remainder
            // must parse as an invariant integer or the conversion fails.
            return cid.Replace(brokerPrefix, string.Empty).ToInt64Invariant(NumberStyles.Integer);
        }

        /// <summary>
        /// Set WebSocket url for subscriptions.
        /// </summary>
        /// <param name="channel"><see cref="SocketChannel"/></param>
        /// <param name="settings">Api settings <see cref="BinanceApiSettings"/></param>
        public static void SetChannelEndPoint(this SocketChannel channel, BinanceApiSettings settings)
        {
            if (channel is null) {
                throw new ArgumentNullException(nameof(channel));
            }

            if (settings is null) {
                throw new ArgumentNullException(nameof(settings));
            }

            switch (channel.GetChannelType())
            {
                case WebSocketChannelTypes.Control:
                    // Control channels use the base address, combined channels the combined-stream
                    // address; any other type throws.
                    channel.SetBaseAddress(settings.BaseWebsocketAddress);
                    break;
                case WebSocketChannelTypes.Combined:
                    channel.SetBaseAddress(settings.CombinedWebsocketAddress);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Unknown channel type");
            }
        }

        /// <summary>
        /// Get clientOrderId brokerage prefix
        /// </summary>
        /// <param name="apiType"><see cref="ApiTypes"/></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static string GetBrokerPrefix(this ApiTypes apiType)
        {
            // Spot and margin share one prefix; futures uses its own. This must match the prefix
            // used when client order ids are built, or ToExtId cannot strip it.
            return apiType switch
            {
                ApiTypes.Spot or ApiTypes.Margin => "x-IUiGZark",
                ApiTypes.Futures => "x-hAJA7Gid",
                _ => throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null)
            };
        }

        /// <summary>
        /// Get binance subscription name for <see cref="SocketChannel"/> 
        /// </summary>
        /// <param name="channel"><see cref="SocketChannel"/></param>
        /// <returns>Subscription name</returns>
        public static string GetChannelName(this SocketChannel channel)
        {
            if (channel is null) {
                throw new ArgumentNullException(nameof(channel));
            }

            // The name comes from the hash of the absolute URI, formatted as 8 hex digits. String
            // hashes are randomized per process in .NET, so these names are only stable within one
            // run. Different URIs may collide.
            return $"Channel-{channel.GetUri().AbsoluteUri.GetHashCode():X8}";
        }

        /// <summary>
        /// Get notional <see cref="Position"/> value
        /// </summary>
        /// <param name="position"><see cref="Position"/></param>
        /// <returns>Notional value</returns>
        public static decimal GetNotionalValue(this OBVENO.DataFeedsCore.Position position) => Math.Abs(position.Volume * position.AveragePrice);

        /// <summary>
        /// Get Binance subscription name from notification response json
        /// </summary>
        /// <param name="jObject">Notification response</param>
        public static string GetChannelName(this JObject jObject)
        {
            if (jObject is null)
            {
                throw new ArgumentNullException(nameof(jObject));
            }

            // The "stream" property is assumed present; a missing property fails here before the
            // emptiness check.
            string? result = jObject["stream"]!.Value<string>();

            if (result.IsNullOrWhiteSpace())
            {
                throw new ArgumentNullException("stream", "stream is null");
            }

            // Only the part after the last slash is used; for "a/b/c" the result is "c".
            int last = result!.LastIndexOf("/", StringComparison.Ordinal);
            
            if (last < 0)
            {
                throw new ArgumentOutOfRangeException("stream", result, "Unknown stream: ");
            }

            return result[(last + 1)..];
        }
    }
}
