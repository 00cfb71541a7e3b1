/*
 * Holds one open-interest reading read from JSON: the decimal amount, its symbol, and a timestamp
 * that EpochTimeConverter turns into a DateTime. OpenInterest and Time are value types, so they
 * are never skipped when written.
 */
namespace BRARIVIA.Binance.Rest.Commands;

using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;

using Utils.Common.Serialization;

internal class OIData
{
    [DataMember(Order = 1)]
    [JsonProperty(PropertyName = "openInterest", NullValueHandling = NullValueHandling.Ignore)]
    public decimal OpenInterest { get; set; }

    [DataMember(Order = 2)]
    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol { get; set; }

    [DataMember(Order = 3)]
    [JsonProperty(PropertyName = "time", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(EpochTimeConverter))]
    public DateTime Time { get; set; }
}
