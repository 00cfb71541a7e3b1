/*
 * Holds one trade-history record read from JSON by Newtonsoft.Json. Each key is spelled like its
 * property through nameof, so renaming a property renames its key too. A JSON null is skipped,
 * which leaves 0, DateTime.MinValue or null in place.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class MarketHistoryResult
    {
        [JsonProperty(PropertyName = nameof (Id), NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = nameof (TimeStamp), NullValueHandling = NullValueHandling.Ignore)]
        public DateTime TimeStamp { get; set; }

        [JsonProperty(PropertyName = nameof (Quantity), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Quantity { get; set; }

        [JsonProperty(PropertyName = nameof (Price), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Price { get; set; }

        /// <summary>
        /// This value is taken as sent; nothing here derives it from Quantity and Price.
        /// </summary>
        [JsonProperty(PropertyName = nameof (Total), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Total { get; set; }

        [JsonProperty(PropertyName = nameof (FillType), NullValueHandling = NullValueHandling.Ignore)]
        public string FillType { get; set; }

        [JsonProperty(PropertyName = nameof (OrderType), NullValueHandling = NullValueHandling.Ignore)]
        public string OrderType { get; set; }
    }
}
