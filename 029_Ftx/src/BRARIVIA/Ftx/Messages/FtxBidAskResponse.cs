/*
 * Models a ticker channel message, where FtxBidAskResponse wraps an FtxBidAsk under "data".
 * FtxJsonConverter creates it for "ticker" updates. Every field is nullable, so a value that is
 * absent or null in the JSON stays null instead of becoming zero.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Ftx.Messages
{
    public class FtxBidAsk
    {
        [JsonProperty("bid")]
        public decimal? Bid { get; set; }
        
        [JsonProperty("ask")]
        public decimal? Ask { get; set; }
        
        [JsonProperty("bidSize")]
        public decimal? BidSize { get; set; }
        
        [JsonProperty("askSize")]
        public decimal? AskSize { get; set; }
            
        [JsonProperty("last")]
        public decimal? Last { get; set; }
            
        [JsonProperty("time")]
        public decimal? Time { get; set; }
    }
    
    public class FtxBidAskResponse : FtxSubscriptionsResponse
    {
        [JsonProperty("data")]
        public FtxBidAsk Data { get; set; }
    }
}
