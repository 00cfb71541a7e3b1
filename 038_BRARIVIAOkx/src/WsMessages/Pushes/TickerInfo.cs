/*
 * JSON models for ticker pushes. WsBestPush adds a data array of TickerInfo entries to the shared
 * arg/action envelope, and each entry maps one instrument's quote fields.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

// ReSharper disable once InconsistentNaming
public class WsBestPush : WsInstrumentResponse
{
    /// <summary>
    /// Subscription identity and action are inherited, so only the payload array is added here.
    /// </summary>
    [JsonProperty("data")] public TickerInfo[] Tickers { get; set; }
}

// ReSharper disable once InconsistentNaming
public class TickerInfo
{
    /// <summary>
    /// Every field keeps the raw JSON string, so consumers parse the numbers.
    /// </summary>
    [JsonProperty("instType")] public string InstType { get; set; }
    [JsonProperty("instId")] public string InstId { get; set; }
    [JsonProperty("last")] public string Last { get; set; }
    [JsonProperty("lastSz")] public string LastSz { get; set; }
    [JsonProperty("askPx")] public string AskPx { get; set; }
    [JsonProperty("askSz")] public string AskSz { get; set; }
    [JsonProperty("bidPx")] public string BidPx { get; set; }
    [JsonProperty("bidSz")] public string BidSz { get; set; }
    /// <summary>
    /// Fields ending in 24h describe a 24-hour window.
    /// </summary>
    [JsonProperty("open24h")] public string Open24h { get; set; }
    [JsonProperty("high24h")] public string High24h { get; set; }
    [JsonProperty("low24h")] public string Low24h { get; set; }
    [JsonProperty("volCcy24h")] public string VolCcy24h { get; set; }
    [JsonProperty("vol24h")] public string Vol24h { get; set; }
    [JsonProperty("sodUtc0")] public string SodUtc0 { get; set; }
    [JsonProperty("sodUtc8")] public string SodUtc8 { get; set; }
    [JsonProperty("ts")] public string Ts { get; set; }
}
