/*
 * Builds the trade subscribe request: two looked-up strings go to the base, plus an optional
 * symbol.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitfinex.WebSocket.Common.Raw;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Trade;

internal class RequestRaw : BaseRequestRaw
{
    public RequestRaw() : base(ResourceStrings.LookupString(106668512), ResourceStrings.LookupString(106668596))
    {
    }

    /// <summary>
    /// A null Symbol is left out of the JSON.
    /// </summary>
    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol { get; set; }
}
