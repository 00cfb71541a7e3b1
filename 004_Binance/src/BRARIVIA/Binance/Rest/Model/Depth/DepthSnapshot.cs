/*
 * An order-book snapshot read from JSON: the last update id plus the bid and ask lists.
 * DepthTradeListConverter turns each list into DepthTradeData entries.
 */
using Newtonsoft.Json;
using BRARIVIA.Binance.WebSocket.Model;
using System.Collections.Generic;

namespace BRARIVIA.Binance.Rest.Model.Depth
{
    internal class DepthSnapshot
    {
        private long _lastUpdateId;
        private List<DepthTradeData> _bids;
        private List<DepthTradeData> _asks;

        /// <summary>
        /// A JSON null is skipped here, so LastUpdateId stays 0 instead of failing the conversion
        /// to long.
        /// </summary>
        [JsonProperty(PropertyName = "lastUpdateId", NullValueHandling = NullValueHandling.Ignore)]
        public long LastUpdateId
        {
            get => _lastUpdateId;
            set => _lastUpdateId = value;
        }

        [JsonProperty(PropertyName = "bids")]
        [JsonConverter(typeof(DepthTradeListConverter))]
        public List<DepthTradeData> BidDepthDeltas
        {
            get => _bids;
            set => _bids = value;
        }

        [JsonProperty(PropertyName = "asks")]
        [JsonConverter(typeof(DepthTradeListConverter))]
        public List<DepthTradeData> AskDepthDeltas
        {
            get => _asks;
            set => _asks = value;
        }
    }
}
