/*
 * Carries order-book state for one market, tagged with the ExchangeState channel: buy and sell
 * levels as OrderBookEntry arrays, plus fills.
 */
using Newtonsoft.Json;
using BRARIVIA.Bittrex.SystemMessages;

namespace BRARIVIA.Bittrex.SignalR.Model;

internal class ExchangeStateResponse : BaseResponse
{
    public ExchangeStateResponse() : base(MessageChanelTypes.ExchangeState)
    {
    }

    [JsonProperty(PropertyName = "M", NullValueHandling = NullValueHandling.Ignore)]
    public string MarketName { get; set; }

    [JsonProperty(PropertyName = "N", NullValueHandling = NullValueHandling.Ignore)]
    public long Nounce { get; set; }

    /// <summary>
    /// A null array in the JSON is skipped, so Buys, Sells or Fills stay null, and readers must
    /// check before iterating.
    /// </summary>
    [JsonProperty(PropertyName = "Z", NullValueHandling = NullValueHandling.Ignore)]
    public OrderBookEntry[] Buys { get; set; }

    [JsonProperty(PropertyName = "S", NullValueHandling = NullValueHandling.Ignore)]
    public OrderBookEntry[] Sells { get; set; }

    [JsonProperty(PropertyName = "f", NullValueHandling = NullValueHandling.Ignore)]
    public Fill[] Fills { get; set; }
}
