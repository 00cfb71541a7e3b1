/*
 * Holds the ticker subscription reply, tagged TickerResponse, and builds its symbol code from the
 * pair.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitfinex.WebSocket.Common.Raw;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Ticker;

internal class ResponseRaw : BaseResponseRaw
{
    public ResponseRaw() : base(SystemMessages.MessageChannelTypes.TickerResponse)
    {
    }

    [JsonProperty(PropertyName = "pair", NullValueHandling = NullValueHandling.Ignore)]
    public string Pair { get; set; }

    /// <summary>
    /// Puts a looked-up prefix before Pair. If Pair is null, the result is just the prefix, because
    /// string concatenation treats null as empty.
    /// </summary>
    public override string SymbolCode => ResourceStrings.LookupString(106670721) + this.Pair;
}
