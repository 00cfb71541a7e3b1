using System.Runtime.Serialization;

namespace BRARIVIA.Binance.Rest.Common
{
    /// <summary>
    /// HTTP method of a command; a command that names none is a GET.
    /// </summary>
    internal enum HttpMethods
    {
        Get,
        Post,
        Delete,
        Put
    }

    /// <summary>
    /// What a failed command means: a common request (fatal while connecting), an order, or the
    /// listen key's keep-alive. A command that names none is common.
    /// </summary>
    internal enum CommandType
    {
        Common,
        Order,
        Ping
    }

    /// <summary>
    /// What a rate limit of the exchange information counts.
    /// </summary>
    internal enum RateLimitTypes
    {
        [EnumMember(Value = "REQUEST_WEIGHT")] Requests,
        [EnumMember(Value = "ORDERS")] Orders,
        [EnumMember(Value = "RAW_REQUESTS")] RawRequests
    }

    /// <summary>
    /// The window of a rate limit.
    /// </summary>
    internal enum LimitIntervals
    {
        [EnumMember(Value = "SECOND")] Second,
        [EnumMember(Value = "MINUTE")] Minute,
        [EnumMember(Value = "DAY")] Day
    }
}
