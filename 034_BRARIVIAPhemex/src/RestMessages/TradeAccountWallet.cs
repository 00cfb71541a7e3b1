using Newtonsoft.Json;

namespace BRARIVIA.Phemex.RestMessages
{
    /// <summary>A trading (sub)account's wallet: balance, profit and what its orders hold.</summary>
    public class TradeAccountWallet
    {
        [JsonProperty("balance")]
        public decimal Balance { get; set; }

        [JsonProperty("unrealizedPnl")]
        public decimal UnrealizedPnL { get; set; }

        [JsonProperty("realizedPnl")]
        public decimal RealizedPnL { get; set; }

        [JsonProperty("orderCost")]
        public decimal OrderCost { get; set; }
    }
}
