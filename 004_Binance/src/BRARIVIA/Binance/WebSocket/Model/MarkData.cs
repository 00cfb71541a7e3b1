/*
 * Holds one mark-price event: the mark, index and estimated settle prices, the funding rate, and
 * two timestamps. The epoch converter turns both timestamps into DateTime values.
 */
namespace BRARIVIA.Binance.WebSocket.Model
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    internal class MarkData
    {
        public MarkData()
        {
        }

        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "e")]
        public string EventType { get; set; }

        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "E")]
        [JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
        public System.DateTime EventTime { get; set; }

        [DataMember(Order = 3)]
        [JsonProperty(PropertyName = "s")]
        public string Symbol { get; set; }

        /// <summary>
        /// "p" and "P" differ only in case. Json.NET prefers the exact-case match, so the mark
        /// price and the settle price are not mixed up.
        /// </summary>
        [DataMember(Order = 4)]
        [JsonProperty(PropertyName = "p")]
        public decimal MarkPrice { get; set; }

        [DataMember(Order = 5)]
        [JsonProperty(PropertyName = "i")]
        public decimal IndexPrice { get; set; }

        [DataMember(Order = 6)]
        [JsonProperty(PropertyName = "P")]
        public decimal EstimatedSettlePrice { get; set; }

        [DataMember(Order = 7)]
        [JsonProperty(PropertyName = "r")]
        public decimal FundingRate { get; set; }

        /// <summary>
        /// NextFundingTime goes through the same converter as EventTime.
        /// </summary>
        [DataMember(Order = 8)]
        [JsonProperty(PropertyName = "T")]
        [JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
        public System.DateTime NextFundingTime { get; set; }
    }
}
