using Newtonsoft.Json;

using BRARIVIA.Bitfinex.WebSocket.Common.Raw;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Trade;

internal class RequestRaw : BaseRequestRaw
{
    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol { get; set; }
}
