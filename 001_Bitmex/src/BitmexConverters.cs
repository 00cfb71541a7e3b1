/*
 * Static helpers that translate between the exchange client's REST and websocket models and the
 * data-feed core types: order states, types, directions, time in force, execution instructions and
 * book entries. They also pull a readable message out of a failed web request, compile constructor
 * delegates from expression trees, and build signed authentication parameters. One shared id
 * generator feeds both NextId and the timestamp used when signing.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

using BRARIVIA.Bitmex.Common;
using BRARIVIA.Bitmex.Rest.Enums;
using BRARIVIA.Bitmex.Rest.Models;
using BRARIVIA.Bitmex.WebSocket.V1.Book;

using OBVENO.DataFeedsCore;

using Newtonsoft.Json;

using Utils.Common;

using Data = BRARIVIA.Bitmex.WebSocket.V1.Book.Data;
using OrderTypes = OBVENO.DataFeedsCore.OrderTypes;
using BitmexOrderTypes = BRARIVIA.Bitmex.Rest.Enums.OrderTypes;

internal static class BitmexConverters
{
    /// <summary>
    /// Seeded once with the Unix timestamp at type initialisation; every NextId call, including the
    /// one made inside BuildAuthParameters, draws from this single instance.
    /// </summary>
    private static readonly IdGenerator _idGenerator =
        new IdGenerator(DateTime.UtcNow.ToUnixTimestamp());


    public static int NextId() =>
        _idGenerator.GetInt();

    public static string GetErrorMessage(this WebException error)
    {
        if (error == null)
        {
            throw new ArgumentNullException(nameof(error));
        }

        // Any failure while reading or deserialising the response body, including a body without
        // an Error object, lands in the catch, which returns both the inner and the original
        // message.
        try
        {
            // With no response there is no body to parse, so the exception's own message is
            // returned unchanged.
            if (error.Response == null)
            {
                return error.Message;
            }
            using var stream = error.Response.GetResponseStream();
            if (stream == null)
            {
                return $"OBVENO Error: {error.Message}";
            }
            using var sr = new StreamReader(stream);
            return JsonConvert.DeserializeObject<ErrorMessage>(sr.ReadToEnd()).Error.Msg;
        }
        catch (Exception ex)
        {
            return $"OBVENO Error: {ex.Message} {error.Message}";
        }
    }

    public static string ToUrlEncoded(this string data) =>
        WebUtility.UrlEncode(data);

    public static string ToVersionString(this ApiVersions version) => version switch
    {
        ApiVersions.V1 => "/api/v1",
        _ => throw new InvalidOperationException("Invalid version")
    };

    /// <summary>
    /// Builds and compiles the lambda p =&gt; new TResult(p), using only a public instance
    /// constructor whose single parameter is exactly TArgument. The returned delegate can be stored
    /// and invoked repeatedly without further reflection lookups.
    /// </summary>
    public static Func<TArgument, TResult> CreateFactory<TArgument, TResult>()
    {
        var argType = typeof(TArgument);
        var p = Expression.Parameter(argType, "p");
        var ctor = typeof(TResult).GetConstructor(
            BindingFlags.Instance | BindingFlags.Public,
            null, CallingConventions.HasThis, new[] { argType },
            Array.Empty<ParameterModifier>());
        if (ctor == null)
        {
            throw new ArgumentNullException($"{typeof(TResult).Name} haven't ctor {typeof(TArgument).Name}");
        }
        return Expression.Lambda<Func<TArgument, TResult>>(
            Expression.New(ctor, p), p).Compile();
    }

    public static string TruncateAtMarker(this string data)
    {
        var i = data.IndexOf("XBT", StringComparison.Ordinal);

        // Index -1 (marker absent) and 0 (marker at the start) both leave the string whole, e.g.
        // "ETHXBT" becomes "ETH" while "XBTUSD" stays "XBTUSD". A null input throws.
        return i <= 0 ? data : data.Substring(0, i);
    }

    /// <summary>
    /// Only a side matching "Buy" becomes a bid; every other value, including an unexpected one, is
    /// treated as an ask.
    /// </summary>
    public static MarketDepth ToMarketDepth(this Data data, Security security, DateTime time) =>
        new MarketDepth
        {
            Volume = data.Size,
            Price = data.Price,
            Security = security,
            Time = time,
            Type = data.Side.CompareInvariant("Buy") ? MarketDataType.Bid : MarketDataType.Ask
        };

    /// <summary>
    /// Case-insensitive; any value other than buy or sell, such as an empty string, maps to
    /// Between, while null throws.
    /// </summary>
    public static TradeDirection ToTradeDirection(this string side) =>
        side.ToLowerInvariant() switch
        {
            "buy" => TradeDirection.Buy,
            "sell" => TradeDirection.Sell,
            _ => TradeDirection.Between,
        };

    public static OrderExecutionInstructions ToExecutionInstruction(this StopOrderPriceTypes priceType) => priceType switch
    {
        StopOrderPriceTypes.LastPrice => OrderExecutionInstructions.LastPrice,
        StopOrderPriceTypes.IndexPrice => OrderExecutionInstructions.IndexPrice,
        _ => OrderExecutionInstructions.MarkPrice
    };

    public static bool TryParseOrderState(this string? state, out OrderStates orderState)
    {
        // Null or unrecognised text yields None, which makes the method return false; e.g.
        // "Cancelled" maps to Failed and returns true.
        orderState = state?.ToUpperInvariant() switch
        {
            "NEW" => OrderStates.Active,
            "FILLED" or "TRADE" => OrderStates.Done,
            "CANCELED" or "CANCELLED" => OrderStates.Failed,
            _ => OrderStates.None
        };

        return orderState != OrderStates.None;
    }

    public static bool TryParseOrderType(this string? type, out OrderTypes orderType)
    {
        orderType = type?.ToUpperInvariant() switch
        {
            "LIMIT" => OrderTypes.Limit,
            "MARKET" => OrderTypes.Market,
            "STOP" => OrderTypes.Stop,
            "STOPLIMIT" => OrderTypes.StopLimit,
            _ => OrderTypes.Unknown,
        };

        return orderType != OrderTypes.Unknown;
    }

    public static BitmexOrderTypes ToBitmexOrderType(this OrderTypes type) => type switch
    {
        OrderTypes.Limit => BitmexOrderTypes.Limit,
        OrderTypes.Market => BitmexOrderTypes.Market,
        OrderTypes.Stop => BitmexOrderTypes.Stop,
        OrderTypes.StopLimit => BitmexOrderTypes.StopLimit,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };

    public static bool TryParseOrderDirection(this string side, out OrderDirections direction)
    {
        // The out value is preset to Buy, so it still reads Buy when the method returns false;
        // callers must check the result.
        direction = OrderDirections.Buy;
        if (side.CompareInvariant("buy"))
        {
            return true;
        }
        if (!side.CompareInvariant("sell"))
        {
            return false;
        }
        direction = OrderDirections.Sell;
        return true;
    }

    /// <summary>
    /// Order of checks matters: null gives GoodTillCancel, a value exactly equal to today's local
    /// midnight gives Day, any other non-minimum date gives GoodTillCancel, and only
    /// DateTime.MinValue gives FillOrKill.
    /// </summary>
    public static OrderTimeInForce ToTimeInForce(this DateTime? date)
    {
        if (!date.HasValue)
        {
            return OrderTimeInForce.GoodTillCancel;
        }

        if (date == DateTime.Today)
        {
            return OrderTimeInForce.Day;
        }

        if (date != DateTime.MinValue)
        {
            return OrderTimeInForce.GoodTillCancel;
        }

        return OrderTimeInForce.FillOrKill;
    }

    public static object[] BuildAuthParameters(string apiKey, string apiSecret)
    {
        if (apiKey.IsNullOrWhiteSpace())
        {
            throw new ArgumentNullException(nameof(apiKey));
        }

        if (apiSecret.IsNullOrWhiteSpace())
        {
            throw new ArgumentNullException(nameof(apiSecret));
        }

        // The generator value serves as the timestamp; the signature is the lowercase hex
        // HMAC-SHA256 of the prefixed nonce keyed with the UTF-8 secret, returned as key,
        // timestamp, signature in that order.
        var timestamp = NextId();
        var nonce = $"BRARIVIA:{timestamp}";
        var signature = getSignature(apiSecret, nonce);
        return new object[] { apiKey, timestamp, signature };

        static string getSignature(string secret, string nonce)
        {
            var keyBytes = Encoding.UTF8.GetBytes(secret);
            var valueBytes = Encoding.UTF8.GetBytes(nonce);

            using var hmacsha256 = new HMACSHA256(keyBytes);
            return hmacsha256.ComputeHash(valueBytes).ToHexString().ToLower();
        }
    }

    /// <summary>
    /// Lifted OR on a nullable yields null when value is null, so the coalesce falls back to the
    /// new flag: null plus ReduceOnly gives ReduceOnly, LastPrice plus ReduceOnly gives both flags.
    /// </summary>
    public static OrderExecutionInstructions? AddExecutionInstruction(this OrderExecutionInstructions? value,
        OrderExecutionInstructions instruction) =>
        (value | instruction) ?? instruction;

    public static OrderExecutionInstructions? GetExecutionInstructions(this Order order, StopOrderPriceTypes priceType)
    {
        OrderExecutionInstructions? instructions = null;
        // Only stop and stop-limit orders get a trigger-price instruction; closing a position then
        // adds ReduceOnly, and any other order returns null.
        if (order.Type is OrderTypes.Stop or OrderTypes.StopLimit)
        {
            instructions = priceType.ToExecutionInstruction();
        }

        if (order.IsClosePosition)
        {
            instructions = instructions.AddExecutionInstruction(OrderExecutionInstructions.ReduceOnly);
        }

        return instructions;
    }
}
