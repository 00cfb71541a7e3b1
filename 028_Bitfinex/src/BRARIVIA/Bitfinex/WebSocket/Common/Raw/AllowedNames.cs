/*
 * Fixed lists of accepted event and channel names. BaseRequestRaw and BaseResponseRaw pass every
 * Channel value through EnsureAllowed against Channels. Read-only wrappers keep callers from
 * changing these lists.
 */
namespace BRARIVIA.Bitfinex.WebSocket.Common.Raw
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    internal static class AllowedNames
    {
        public static readonly IReadOnlyCollection<string> Events =
            new ReadOnlyCollection<string>(new List<string> { "subscribe", "unsubscribe", "auth" });

        public static readonly IReadOnlyCollection<string> Channels =
            new ReadOnlyCollection<string>(new List<string> { "ticker", "trades", "book", "candles" });
    }
}
