/*
 * Holds one asset's balance, split into free and locked amounts, and exposes it through
 * IBalanceData.
 */
namespace BRARIVIA.Binance.WebSocket.Model
{
    using Newtonsoft.Json;
    using BRARIVIA.Binance.Common;

    internal class SpotBalanceData : IBalanceData
    {
        [JsonProperty(PropertyName = "a")]
        public string Asset { get; set; }

        [JsonProperty(PropertyName = "f")]
        public decimal Free { get; set; }

        [JsonProperty(PropertyName = "l")]
        public decimal Locked { get; set; }
    }
    
}
