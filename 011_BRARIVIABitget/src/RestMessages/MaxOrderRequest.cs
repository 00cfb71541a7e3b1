/*
 * Holds the inputs for a maximum order size query. Unlike the other request types here, its price,
 * leverage and amount are decimals rather than strings.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class MaxOrderRequest
    {
        private string _symbol;
        private string _marginCoin;
        /// <summary>
        /// Newtonsoft.Json writes decimal properties as JSON numbers, not quoted strings. Any that
        /// are never set go out as 0.
        /// </summary>
        private decimal _openPrice;
        private decimal _leverage;
        private decimal _openAmount;

        [JsonProperty("symbol")]
        public string Symbol { get => _symbol; set => _symbol = value; }
        [JsonProperty("marginCoin")]
        public string MarginCoin { get => _marginCoin; set => _marginCoin = value; }
        [JsonProperty("openPrice")]
        public decimal OpenPrice { get => _openPrice; set => _openPrice = value; }
        [JsonProperty("leverage")]
        public decimal Leverage { get => _leverage; set => _leverage = value; }
        [JsonProperty("openAmount")]
        public decimal OpenAmount { get => _openAmount; set => _openAmount = value; }
    }
}
