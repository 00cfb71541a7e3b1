/*
 * Adds a timestamp and a commission to the shared order fields; absent values leave
 * DateTime.MinValue and zero.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class OrderDataHistoryResult : OrderDataResultBase
    {
        [JsonProperty(PropertyName = nameof (TimeStamp), NullValueHandling = NullValueHandling.Ignore)]
        public DateTime TimeStamp { get; set; }

        [JsonProperty(PropertyName = nameof (Commission), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Commission { get; set; }
    }
}
