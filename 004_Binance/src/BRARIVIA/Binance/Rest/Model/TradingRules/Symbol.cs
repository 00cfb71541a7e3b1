/*
 * Describes one tradable symbol in the trading-rules response, read from the JSON keys named in
 * each attribute.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Binance.Rest.Model.TradingRules
{
    internal class Symbol
    {
        [JsonProperty("symbol")]
        public string SymbolName { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
        
        /// <summary>
        /// No null handling is set here, so a missing key leaves 0 but a JSON null fails to convert
        /// to long; OnboardDate works the same way.
        /// </summary>
        [JsonProperty("deliveryDate")]
        public long DeliveryDate { get; set; }
        
        [JsonProperty("onboardDate")]
        public long OnboardDate { get; set; }

        [JsonProperty("baseAsset")]
        public string BaseAsset { get; set; }

        [JsonProperty("baseAssetPrecision")]
        public int BaseAssetPrecision { get; set; }

        [JsonProperty("quoteAsset")]
        public string QuoteAsset { get; set; }

        [JsonProperty("quotePrecision")]
        public int QuotePrecision { get; set; }

        /// <summary>
        /// Order types stay raw strings rather than enums, so an unrecognised value still
        /// deserializes.
        /// </summary>
        [JsonProperty("orderTypes")]
        public string[] OrderTypes { get; set; }

        [JsonProperty("icebergAllowed")]
        public bool IcebergAllowed { get; set; }

        /// <summary>
        /// Each element is read through Filter's own mapping.
        /// </summary>
        [JsonProperty("filters")]
        public Filter[] Filters { get; set; }
    }
}
