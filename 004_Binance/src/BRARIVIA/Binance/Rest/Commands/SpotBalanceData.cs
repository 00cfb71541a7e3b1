/*
 * Holds one asset's free and locked amounts from a spot balance entry and exposes them through
 * IBalanceData.
 */
namespace BRARIVIA.Binance.Rest.Commands;


using Newtonsoft.Json;

using BRARIVIA.Binance.Common;

internal class SpotBalanceData : IBalanceData
{
    [JsonProperty(PropertyName = "asset")]
    public string Asset { get; set; }
    
    [JsonProperty(PropertyName = "free")]
    public decimal Free { get; set; }
    
    [JsonProperty(PropertyName = "locked")]
    public decimal Locked { get; set; }
}
