/*
 * Holds one market row of the markets list as Newtonsoft fills it, each property taking the JSON
 * field named in its attribute. A nullable field stays null when the reply sends null or leaves it
 * out, while a non-nullable one left out stays 0.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages
{
    /// <summary>
    /// One market of the exchange ("spot" or "future"); the connector keeps it as its security's Parent and
    /// updates its last price from the trades.
    /// </summary>
    public class FtxMarket
    {
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
        [Newtonsoft.Json.JsonProperty("baseCurrency")]
        public string BaseCurrency { get; set; }
        [Newtonsoft.Json.JsonProperty("quoteCurrency")]
        public string QuoteCurrency { get; set; }
        [Newtonsoft.Json.JsonProperty("underlying")]
        public string Underlying { get; set; }
        /// <summary>
        /// Price and size steps are plain decimals, so a reply without them leaves 0 here, and any
        /// division or rounding by a step meets zero.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("priceIncrement")]
        public decimal PriceIncrement { get; set; }
        [Newtonsoft.Json.JsonProperty("sizeIncrement")]
        public decimal SizeIncrement { get; set; }
        [Newtonsoft.Json.JsonProperty("minProvideSize")]
        public decimal? MinProvideSize { get; set; }
        [Newtonsoft.Json.JsonProperty("largeOrderThreshold")]
        public decimal LargeOrderThreshold { get; set; }
        /// <summary>
        /// Nullable, so a market with no quote keeps null here, apart from a real price of 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("price")]
        public decimal? Price { get; set; }
        [Newtonsoft.Json.JsonProperty("last")]
        public decimal? Last { get; set; }
        [Newtonsoft.Json.JsonProperty("bid")]
        public decimal? Bid { get; set; }
        [Newtonsoft.Json.JsonProperty("ask")]
        public decimal? Ask { get; set; }
    }
}
