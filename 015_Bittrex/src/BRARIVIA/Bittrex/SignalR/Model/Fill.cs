/*
 * Describes one fill inside an exchange-state message, mapping short keys to order id, fill id,
 * time, quantity, price, rate, order type, fill type and total.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.SignalR.Model;

internal class Fill
{
    /// <summary>
    /// Only the two ids are nullable, so a missing or null id stays null, while a missing numeric
    /// field reads as 0.
    /// </summary>
    [JsonProperty(PropertyName = "I", NullValueHandling = NullValueHandling.Ignore)]
    public long? OrderId { get; set; }

    [JsonProperty(PropertyName = "FI", NullValueHandling = NullValueHandling.Ignore)]
    public long? FillId { get; set; }

    [JsonProperty(PropertyName = "T", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(TimestampConverter))]
    public DateTime TimeStamp { get; set; }

    [JsonProperty(PropertyName = "Q", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Quantity { get; set; }

    [JsonProperty(PropertyName = "P", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Price { get; set; }

    [JsonProperty(PropertyName = "R", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Rate { get; set; }

    [JsonProperty(PropertyName = "OT", NullValueHandling = NullValueHandling.Ignore)]
    public OrderTypes OrderType { get; set; }

    [JsonProperty(PropertyName = "F", NullValueHandling = NullValueHandling.Ignore)]
    public string FillType { get; set; }

    /// <summary>
    /// Lower-case "t" maps here and upper-case "T" maps to TimeStamp; exact-case matching keeps
    /// them apart, so renaming either key needs care.
    /// </summary>
    [JsonProperty(PropertyName = "t", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Total { get; set; }
}
