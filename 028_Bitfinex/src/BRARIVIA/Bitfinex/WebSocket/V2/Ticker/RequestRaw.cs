/*
 * Builds the ticker subscribe request: the base class gets two looked-up strings, and a symbol
 * field is added.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Ticker;

internal class RequestRaw : BRARIVIA.Bitfinex.WebSocket.Common.Raw.BaseRequestRaw
{
    /// <summary>
    /// The first lookup id matches the one used by the trade request.
    /// </summary>
    public RequestRaw() : base(ResourceStrings.LookupString(106668512), ResourceStrings.LookupString(106668583))
    {
    }

    /// <summary>
    /// A null Symbol is left out of the JSON.
    /// </summary>
    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol { get; set; }
}
