/*
 * Holds a depth snapshot: an update id plus the bid and ask price levels. DepthDeltaConverter
 * turns each side's raw JSON array into DepthTradeData items.
 */
namespace BRARIVIA.Binance.WebSocket.Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    internal class PartialDepthData
    {
        /// <summary>
        /// There is no constructor that creates the lists, so a missing "bids" or "asks" key leaves
        /// that list null.
        /// </summary>
        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "lastUpdateId")]
        public long LastUpdateId { get; set; }

        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "bids")]
        [JsonConverter(typeof(DepthDeltaConverter))]
        public List<DepthTradeData> BidDepthDeltas { get; set; }

        [DataMember(Order = 3)]
        [JsonProperty(PropertyName = "asks")]
        [JsonConverter(typeof(DepthDeltaConverter))]
        public List<DepthTradeData> AskDepthDeltas { get; set; }
    }
}
