using System;
using Newtonsoft.Json;
using Utils.Common.Serialization;

namespace BRARIVIA.Binance.WebSocket.Model
{
    /// <summary>
    /// One (aggregate) trade of the trade stream.
    /// </summary>
    internal class TradeData
    {
        /// <summary>
        /// Kind of the print ("X"); the aggregate trade stream sends none.
        /// </summary>
        [JsonProperty(PropertyName = "X", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "s")]
        public string Symbol { get; set; }

        [JsonProperty(PropertyName = "a")]
        public long TradeId { get; set; }

        [JsonProperty(PropertyName = "p")]
        public decimal Price { get; set; }

        [JsonProperty(PropertyName = "q")]
        public decimal Quantity { get; set; }

        [JsonProperty(PropertyName = "T")]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime TradeTime { get; set; }

        [JsonProperty(PropertyName = "m")]
        public bool IsTheBuyerTheMarketMaker { get; set; }

        /// <summary>
        /// "Ignore" flag of the spot stream ("M"); declared so that it does not land in
        /// IsTheBuyerTheMarketMaker, which the reader would match without regard to case.
        /// </summary>
        [JsonProperty(PropertyName = "M")]
        public bool IsIgnored { get; set; }
    }
}
