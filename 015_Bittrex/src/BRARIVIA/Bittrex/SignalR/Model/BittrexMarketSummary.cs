/*
 * Holds one market's summary from the SignalR feed by mapping single-letter JSON keys onto named
 * properties; both timestamps are read through TimestampConverter instead of default date parsing.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.SignalR.Model;

internal class BittrexMarketSummary
{
    [JsonProperty(PropertyName = "M", NullValueHandling = NullValueHandling.Ignore)]
    public string MarketName { get; set; }

    /// <summary>
    /// With NullValueHandling.Ignore, a JSON null is skipped, so the property keeps its default;
    /// for example, a null high reads as 0 instead of failing conversion to decimal.
    /// </summary>
    [JsonProperty(PropertyName = "H", NullValueHandling = NullValueHandling.Ignore)]
    public decimal High { get; set; }

    [JsonProperty(PropertyName = "L", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Low { get; set; }

    [JsonProperty(PropertyName = "V", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Volume { get; set; }

    /// <summary>
    /// The keys form case-sensitive pairs (L/l, M/m, G/g); Json.NET prefers an exact-case match, so
    /// "L" fills Low and "l" fills Last, but removing one member of a pair would let its key fall
    /// back to the other by case-insensitive matching.
    /// </summary>
    [JsonProperty(PropertyName = "l", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Last { get; set; }

    [JsonProperty(PropertyName = "m", NullValueHandling = NullValueHandling.Ignore)]
    public decimal BaseVolume { get; set; }

    [JsonProperty(PropertyName = "T", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(TimestampConverter))]
    public DateTime TimeStamp { get; set; }

    [JsonProperty(PropertyName = "B", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Bid { get; set; }

    [JsonProperty(PropertyName = "A", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Ask { get; set; }

    [JsonProperty(PropertyName = "G", NullValueHandling = NullValueHandling.Ignore)]
    public int OpenBuyOrders { get; set; }

    [JsonProperty(PropertyName = "g", NullValueHandling = NullValueHandling.Ignore)]
    public int OpenSellOrders { get; set; }

    [JsonProperty(PropertyName = "PD", NullValueHandling = NullValueHandling.Ignore)]
    public decimal PrevDay { get; set; }

    [JsonProperty(PropertyName = "x", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(TimestampConverter))]
    public DateTime Created { get; set; }
}
