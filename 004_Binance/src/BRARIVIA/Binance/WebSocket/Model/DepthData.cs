using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Utils.Common.Serialization;

namespace BRARIVIA.Binance.WebSocket.Model
{
    /// <summary>
    /// One update of the diff depth stream: the changed levels of both sides, a zero quantity
    /// removing its level.
    /// </summary>
    internal class DepthData
    {
        /// <summary>
        /// The event type ("e"); declared so that the key is not taken for "E", which the reader
        /// would match without regard to case.
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public string EventType { get; set; }

        [JsonProperty(PropertyName = "E")]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime EventTime { get; set; }

        [JsonProperty(PropertyName = "s")]
        public string Symbol { get; set; }

        /// <summary>
        /// The last update id of the event ("u"), which the book's sequence is checked against.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public long UpdateId { get; set; }

        /// <summary>
        /// The first update id of the event ("U"); declared so that it does not land in UpdateId.
        /// </summary>
        [JsonProperty(PropertyName = "U")]
        public long FirstUpdateId { get; set; }

        [JsonProperty(PropertyName = "b")]
        [JsonConverter(typeof(DepthDeltaConverter))]
        public List<DepthTradeData> BidDepthDeltas { get; set; }

        [JsonProperty(PropertyName = "a")]
        [JsonConverter(typeof(DepthDeltaConverter))]
        public List<DepthTradeData> AskDepthDeltas { get; set; }
    }
}
