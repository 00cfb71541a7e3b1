/*
 * Models one SignalR market summaries message and passes the AllBittrexMarketsSummaries channel
 * type to the base class on construction.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.SignalR.Model
{
    internal class AllMarketsSummariesResponse : SystemMessages.BaseResponse
    {
        public AllMarketsSummariesResponse() : base(SystemMessages.MessageChanelTypes.AllBittrexMarketsSummaries)
        {
        }

        [JsonProperty(PropertyName = "N", NullValueHandling = NullValueHandling.Ignore)]
        public int Nounce { get; set; }
        /// <summary>
        /// Deltas and Summaries share an element type but are read from separate keys, D and s.
        /// Either one stays null when absent.
        /// </summary>
        [JsonProperty(PropertyName = "D", NullValueHandling = NullValueHandling.Ignore)]
        public BittrexMarketSummary[] Deltas { get; set; }
        [JsonProperty(PropertyName = "s", NullValueHandling = NullValueHandling.Ignore)]
        public BittrexMarketSummary[] Summaries { get; set; }
    }
}
