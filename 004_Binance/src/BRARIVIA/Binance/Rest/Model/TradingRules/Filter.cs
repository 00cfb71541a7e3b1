using Newtonsoft.Json;

namespace BRARIVIA.Binance.Rest.Model.TradingRules
{
    /// <summary>
    /// One filter of a symbol's trading rules; which fields it has depends on its type (lot size:
    /// step and bounds of the quantity, price filter: tick size).
    /// </summary>
    internal class Filter
    {
        [JsonProperty("filterType")]
        public string FilterType { get; set; }

        [JsonProperty("tickSize")]
        public decimal TickSize { get; set; }

        [JsonProperty("stepSize")]
        public decimal StepSize { get; set; }

        [JsonProperty("minQty")]
        public decimal MinQty { get; set; }

        [JsonProperty("maxQty")]
        public decimal MaxQty { get; set; }
    }
}
