/*
 * Static helpers for an exchange feed adapter. They convert between Unix epoch time and DateTime,
 * read JSON tokens and HTTP error bodies, guard arguments and build compiled constructor delegates
 * for response types. They also map raw order book rows to MarketDepth and translate order types,
 * states, directions and currency between strings and enums. The methods share no state beyond the
 * UTC epoch constant, and each can be called on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARIVIA.Bitfinex;
using BRARIVIA.Bitfinex.SharedApi;
using BRARIVIA.Bitfinex.SystemMessages;
using BRARIVIA.Bitfinex.WebSocket.Common.Raw;
using BRARIVIA.Bitfinex.WebSocket.V2;
using BRARIVIA.Bitfinex.WebSocket.V2.Book;
using Utils.Common;

internal static class BitfinexExtensions
{
    /// <summary>
    /// UTC zero point for every epoch conversion here; also the value returned when a nullable
    /// timestamp is missing.
    /// </summary>
    private static readonly DateTime DateTimeOriginalValue = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static bool? ToNullableBool(this JToken jToken)
    {
        // A JSON null token maps to null; otherwise only the integer 1 means true.
        if (jToken.Type == JTokenType.Null)
            return null;

        return (int)jToken == 1;
    }

    public static int GetUnixSeconds()
    {
        // The int cast drops the fractional part, so 1.9 elapsed seconds counts as 1.
        return (int)DateTime.UtcNow.Subtract(DateTimeOriginalValue).TotalSeconds;
    }

    public static long GetUnixMilliseconds()
    {
        var timeSpan = DateTime.UtcNow.Subtract(DateTimeOriginalValue);
        // Same truncation at millisecond resolution: 2.7 ms becomes 2.
        return (long)timeSpan.TotalMilliseconds;
    }

    public static DateTime FromUnixMilliseconds(this long? value)
    {
        // A missing timestamp yields the epoch itself rather than an exception, so callers cannot
        // tell it apart from a real zero.
        if (!value.HasValue)
            return DateTimeOriginalValue;

        // Example: 1500 gives the epoch plus 1.5 seconds; the result keeps DateTimeKind.Utc.
        return DateTimeOriginalValue.AddMilliseconds(value.Value);
    }

    public static DateTime FromUnixMilliseconds(this long value)
    {
        return DateTimeOriginalValue.AddMilliseconds(value);
    }

    /// <summary>
    /// Reads the failed response body as JSON into MessageBody and returns its Message. Any failure
    /// while reading or parsing is caught and folded into a string naming both errors, including a
    /// missing response or a body that deserializes to null. The method therefore throws only for a
    /// null exception.
    /// </summary>
    public static String ReadErrorResponse(this System.Net.WebException e)
    {
        if (e == null)
            throw new ArgumentNullException(nameof(e));

        try
        {
            using var stream = e.Response.GetResponseStream();
            // No body stream: fall back to the exception's own message.
            if (stream == null)
                return $"Error {e.Message}";

            using var streamReader = new System.IO.StreamReader(stream);
            return JsonConvert.DeserializeObject<MessageBody>(streamReader.ReadToEnd()).Message;
        }
        catch (Exception ex)
        {
            return $"Error read message {ex.Message} from {e.Message}";
        }
    }

    /// <summary>
    /// Returns the value unchanged when it is non-empty and present in the allowed collection, so
    /// it can be chained. A value outside the set throws ArgumentOutOfRangeException carrying the
    /// rejected value.
    /// </summary>
    public static String EnsureAllowed(this String value, String name, IReadOnlyCollection<String> collection)
    {
        if (value.IsNullOrEmpty())
            throw new ArgumentNullException(name);

        if (collection.Contains(value))
            return value;

        throw new ArgumentOutOfRangeException(name, value, null);
    }

    /// <summary>
    /// Emptiness-only variant with no allowed-set check.
    /// </summary>
    public static string EnsureAllowed(this string value, string name)
    {
        if (value.IsNullOrEmpty())
            throw new ArgumentNullException(name);

        return value;
    }

    /// <summary>
    /// Compiles an expression tree that calls the type's public constructor taking
    /// (MessageChannelTypes, string, T). The delegate fixes the channel as a constant, passes the
    /// message string through and casts the data object to T. Data of another type therefore fails
    /// with InvalidCastException only when the delegate runs. Each call compiles a new delegate.
    /// </summary>
    public static Func<String, object, BaseResponse> CreateMessageFactory<T>(this Type type, MessageChannelTypes channel)
    {
        var types = new[] { typeof(MessageChannelTypes), typeof(string), typeof(T) };

        var arguments = new[]
        {
            Expression.Parameter(typeof(string), "message"),
            Expression.Parameter(typeof(object), "data"),
        };

        var constructor = type.GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
            null, System.Reflection.CallingConventions.HasThis, types, new System.Reflection.ParameterModifier[0]);

        var constructorArguments = new Expression[]
        {
            Expression.Constant(channel),
            arguments[0],
            Expression.Convert(arguments[1], typeof(T))
        };

        // Checked before Expression.New, so a type without the expected constructor fails when the
        // factory is created rather than per message.
        if (constructor == null)
            throw new ArgumentNullException(nameof(constructor));

        return Expression.Lambda<Func<String, object, BaseResponse>>(Expression.New(constructor, constructorArguments), arguments).Compile();
    }

    /// <summary>
    /// Same construction as CreateMessageFactory, but the constructor's second parameter and the
    /// delegate's first input are BaseResponseRaw instead of string.
    /// </summary>
    public static Func<BaseResponseRaw, object, BaseResponse> CreateRawMessageFactory<T>(this Type type, MessageChannelTypes channel)
    {
        var types = new[] { typeof(MessageChannelTypes), typeof(BaseResponseRaw), typeof(T) };

        var arguments = new[]
        {
            Expression.Parameter(typeof(BaseResponseRaw), "message"),
            Expression.Parameter(typeof(object), "data"),
        };

        var constructor = type.GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
            null, System.Reflection.CallingConventions.HasThis, types, new System.Reflection.ParameterModifier[0]);

        var constructorArguments = new Expression[]
        {
            Expression.Constant(channel),
            arguments[0],
            Expression.Convert(arguments[1], typeof(T))
        };

        if (constructor == null)
            throw new ArgumentNullException(nameof(constructor));

        return Expression.Lambda<Func<BaseResponseRaw, object, BaseResponse>>(Expression.New(constructor, constructorArguments), arguments).Compile();
    }

    /// <summary>
    /// The sign of Amount picks the side: positive is Bid, zero or negative is Ask. A Count of zero
    /// or less reports Volume zero but keeps the price. Example: Amount -2.5 with Count 3 gives an
    /// Ask of volume 2.5, and Amount 1.2 with Count 0 gives a Bid of volume 0. Time comes from the
    /// caller, not from the row.
    /// </summary>
    public static MarketDepth ToMarketDepth(this UpdateRaw rawItem, Security security, DateTime sendTime)
    {
        var dateTime = new MarketDepth
        {
            Volume = rawItem.Count > 0
                ? rawItem.Amount.Abs()
                : decimal.Zero,

            Price = rawItem.Price,
            OrdersCount = rawItem.Count,
            Security = security,
            Time = sendTime,
            Type = rawItem.Amount > 0
                ? MarketDataType.Bid
                : MarketDataType.Ask,
        };

        return dateTime;
    }

    /// <summary>
    /// Zero counts as Sell, like any non-positive value.
    /// </summary>
    public static TradeDirection ToTradeDirection(this decimal value)
    {
        if (value > decimal.Zero)
            return TradeDirection.Buy;

        return TradeDirection.Sell;
    }

    /// <summary>
    /// Asks the reader for its next value as a string to capture raw input, which advances the
    /// reader. If that read throws, its error message is stored instead, and a null reader leaves
    /// RawResponse null.
    /// </summary>
    public static ExceptionResponse ToExceptionResponse(this string description, Exception exception, object existingValue, JsonReader reader)
    {
        string rawResponse;
        try
        {
            rawResponse = reader?.ReadAsString();
        }
        catch (Exception err)
        {
            rawResponse = err.Message;
        }

        return new ExceptionResponse
        {
            Description = description,
            Exception = exception,
            ExistingValue = existingValue,
            RawResponse = rawResponse,
        };
    }

    /// <summary>
    /// The event name is fixed to "error"; a null JObject leaves RawResponse null.
    /// </summary>
    public static ErrorResponse ToErrorResponse(this string message, JObject jObject)
    {
        return new ErrorResponse
        {
            Event = "error",
            Message = message,
            RawResponse = jObject?.ToString(),
        };
    }

    /// <summary>
    /// Keeps the token's JSON text together with the reason it could not be parsed.
    /// </summary>
    public static NotParsedResponse ToNotParsedResponse(this string reason, JToken jToken)
    {
        return new NotParsedResponse
        {
            Response = jToken.ToString(),
            Reason = reason,
        };
    }

    /// <summary>
    /// Validating overload for messages without a channel id: both names must be non-empty, then
    /// chanId 0 is used.
    /// </summary>
    public static ChannelMessage ToChannelMessage(this string channelName, string eventName)
    {
        if (channelName.IsNullOrEmpty())
            throw new ArgumentNullException(nameof(channelName));

        if (eventName.IsNullOrEmpty())
            throw new ArgumentNullException("eventName");

        return ToChannelMessage(channelName, 0, eventName);
    }

    /// <summary>
    /// Builds the message with no checks on its inputs.
    /// </summary>
    public static ChannelMessage ToChannelMessage(this string channelName, int chanId, string eventName)
    {
        return new ChannelMessage
        {
            ChanId = chanId,
            Event = eventName,
            ChannelName = channelName
        };
    }

    /// <summary>
    /// Uppercases the state, then tests in order. Equal to Active or containing PartiallyFilled
    /// gives Active, and equal to or containing Canceled gives Done; anything else throws. Because
    /// the Active test runs first, a string containing both the partially filled and canceled
    /// values maps to Active.
    /// </summary>
    public static OrderStates ToOrderState(this string value)
    {
        var state = value.ToUpperInvariant();
        if ((state == OrderStateValues.Active) || state.Contains(OrderStateValues.PartiallyFilled))
        {
            return OrderStates.Active;
        }
        if ((state == OrderStateValues.Canceled) || state.Contains(OrderStateValues.Canceled))
        {
            return OrderStates.Done;
        }

        throw new ArgumentOutOfRangeException(nameof(value), state, @"Not-support state.");
    }

    /// <summary>
    /// Only BTC is recognised, in any letter case. Blank input throws ArgumentNullException and any
    /// other code throws ArgumentOutOfRangeException.
    /// </summary>
    public static Currencies ToCurrency(this string value)
    {
        if (value.IsNullOrWhiteSpace())
            throw new ArgumentNullException("value");

        if (value.ToUpperInvariant() == "BTC")
            return Currencies.BTC;

        throw new ArgumentOutOfRangeException("value", value, @"unknown");
    }

    /// <summary>
    /// Margin orders use the bare type name and non-margin orders get the EXCHANGE prefix. Example:
    /// Limit with isMargin false gives "EXCHANGE LIMIT".
    /// </summary>
    public static string GetOrderTypeName(this OrderTypes value, bool isMargin)
    {
        switch (value)
        {
            case OrderTypes.Market:
                return isMargin
                    ? "MARKET"
                    : "EXCHANGE MARKET";

            case OrderTypes.Stop:
                return isMargin
                    ? "STOP"
                    : "EXCHANGE STOP";

            case OrderTypes.Limit:
                return isMargin
                    ? "LIMIT"
                    : "EXCHANGE LIMIT";

            case OrderTypes.StopLimit:
                return isMargin
                    ? "STOP LIMIT"
                    : "EXCHANGE STOP LIMIT";

            default:
                throw new ArgumentOutOfRangeException(nameof(value), value, "Unknown OrderTypes.");
        }
    }

    /// <summary>
    /// Inverse of GetOrderTypeName, case-insensitive. The margin flag is not returned, so "EXCHANGE
    /// STOP" and "stop" both give Stop.
    /// </summary>
    public static OrderTypes ParseOrderType(this string value)
    {
        // Accepts both margin and exchange names.
        switch (value.ToUpperInvariant())
        {
            case "MARKET":
            case "EXCHANGE MARKET":
                return OrderTypes.Market;

            case "STOP":
            case "EXCHANGE STOP":
                return OrderTypes.Stop;

            case "LIMIT":
            case "EXCHANGE LIMIT":
                return OrderTypes.Limit;

            case "STOP LIMIT":
            case "EXCHANGE STOP LIMIT":
                return OrderTypes.StopLimit;

            default:
                throw new ArgumentOutOfRangeException(nameof(value), value, "Unknown OrderTypes.");
        }
    }

    /// <summary>
    /// Every value other than Buy maps to the sell name.
    /// </summary>
    public static string GetDirectionName(this OrderDirections value)
    {
        if (value == OrderDirections.Buy)
            return OrderDirectionValues.Buy;

        return OrderDirectionValues.Sell;
    }
}
