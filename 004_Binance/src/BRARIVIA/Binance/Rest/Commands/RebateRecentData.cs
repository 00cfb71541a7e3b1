/*
 * Holds one rebate income record read from JSON, with an epoch timestamp converted to DateTime.
 * Unlike the other data classes here, it is public and has no DataMember ordering.
 */
namespace BRARIVIA.Binance.Rest.Commands;

using System;

using Newtonsoft.Json;

using Utils.Common.Serialization;

public class RebateRecentData
{
    [JsonProperty(PropertyName = "customerId", NullValueHandling = NullValueHandling.Ignore)]
    public string CustomerId { get; set; }

    [JsonProperty(PropertyName = "email", NullValueHandling = NullValueHandling.Ignore)]
    public string Email { get; set; }

    /// <summary>
    /// Income is a non-nullable decimal, so it stays 0 when the field is absent from the JSON.
    /// </summary>
    [JsonProperty(PropertyName = "income", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Income { get; set; }
    
    [JsonProperty(PropertyName = "asset", NullValueHandling = NullValueHandling.Ignore)]
    public string Asset { get; set; }
    
    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol { get; set; }

    [JsonProperty(PropertyName = "time", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(EpochTimeConverter))]
    public DateTime Time { get; set; }
}
