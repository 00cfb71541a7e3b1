/*
 * Holds the trade subscription reply, tagged TradeResponse, with both symbol and pair read from
 * JSON.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitfinex.WebSocket.Common.Raw;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Trade;

internal class ResponseRaw : BaseResponseRaw
{
    public ResponseRaw() : base(SystemMessages.MessageChannelTypes.TradeResponse)
    {
    }

    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol { get; set; }

    [JsonProperty(PropertyName = "pair", NullValueHandling = NullValueHandling.Ignore)]
    public string Pair { get; set; }

    /// <summary>
    /// Returns Symbol unchanged, without the prefix the ticker reply adds to Pair. JsonIgnore keeps
    /// it from being written out.
    /// </summary>
    [JsonIgnore]
    public override string SymbolCode => this.Symbol;
}
