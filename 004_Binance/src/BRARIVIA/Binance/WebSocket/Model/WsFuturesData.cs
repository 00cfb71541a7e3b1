using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BRARIVIA.Binance.Common;

namespace BRARIVIA.Binance.WebSocket.Model
{
    /// <summary>
    /// One balance ("B") of the futures account update.
    /// </summary>
    internal class WsFuturesAssetData : IAssetData
    {
        [JsonProperty(PropertyName = "a")]
        public string Asset { get; set; }

        [JsonProperty(PropertyName = "wb")]
        public decimal WalletBalance { get; set; }

        /// <summary>
        /// The stream's balance carries no margin balance and no unrealized profit; both read 0.
        /// </summary>
        [JsonIgnore]
        public decimal MarginBalance { get; }

        [JsonIgnore]
        public decimal UnrealizedProfit { get; }
    }

    /// <summary>
    /// One position ("P" of the account update, "p" of the margin call).
    /// </summary>
    internal class WsFuturesPositionData
    {
        [JsonProperty(PropertyName = "s")]
        public string Symbol { get; set; }

        [JsonProperty(PropertyName = "pa")]
        public decimal PositionAmt { get; set; }

        [JsonProperty(PropertyName = "ep")]
        public decimal EntryPrice { get; set; }

        [JsonProperty(PropertyName = "iw")]
        public decimal IsolatedWallet { get; set; }

        [JsonProperty(PropertyName = "ps")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PositionSides PositionSide { get; set; }

        /// <summary>
        /// Read from the margin type ("mt"): only "isolated" makes it true.
        /// </summary>
        [JsonIgnore]
        public bool Isolated { get; set; }

        [JsonProperty(PropertyName = "mt")]
        private string MarginType
        {
            get => Isolated ? "isolated" : "cross";
            set => Isolated = value == "isolated";
        }
    }
}
