/*
 * Models one balance update from the SignalR feed as an IBalance, mapping short JSON keys onto
 * named properties. Null values are skipped, so missing fields keep defaults such as Guid.Empty, 0
 * or false.
 */
using Newtonsoft.Json;
using System;

namespace BRARIVIA.Bittrex.SignalR.Model
{
    internal class BalanceDelta : IBalance
    {
        [JsonProperty(PropertyName = "U", NullValueHandling = NullValueHandling.Ignore)]
        public Guid Uuid { get; set; }
        [JsonProperty(PropertyName = "W", NullValueHandling = NullValueHandling.Ignore)]
        public int AccountId { get; set; }
        /// <summary>
        /// Currency is the only property without NullValueHandling.Ignore, so when serialized a
        /// null Currency is written out as null rather than omitted.
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public string Currency { get; set; }
        [JsonProperty(PropertyName = "b", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Balance { get; set; }
        [JsonProperty(PropertyName = "a", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Available { get; set; }
        [JsonProperty(PropertyName = "z", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Pending { get; set; }
        [JsonProperty(PropertyName = "p", NullValueHandling = NullValueHandling.Ignore)]
        public string CryptoAddress { get; set; }
        [JsonProperty(PropertyName = "r", NullValueHandling = NullValueHandling.Ignore)]
        public bool Requested { get; set; }
        /// <summary>
        /// Updated is read through TimestampConverter rather than Json.NET's default date handling,
        /// so that converter decides which raw format is accepted.
        /// </summary>
        [JsonProperty(PropertyName = "u", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime Updated { get; set; }
        [JsonProperty(PropertyName = "h", NullValueHandling = NullValueHandling.Ignore)]
        public bool AutoSell { get; set; }
    }
}
