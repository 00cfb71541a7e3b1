/*
 * One order-book level: a quantity at a rate, both decimal to keep exact values; a missing or null
 * field reads as zero.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class OrderBookRow
    {
        [JsonProperty(PropertyName = nameof (Quantity), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Quantity { get; set; }

        [JsonProperty(PropertyName = nameof (Rate), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Rate { get; set; }
    }
}
