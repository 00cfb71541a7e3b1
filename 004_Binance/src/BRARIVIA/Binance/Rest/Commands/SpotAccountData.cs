/*
 * Maps only the balances list of a spot account reply. Balances stays null if the field is absent.
 */
namespace BRARIVIA.Binance.Rest.Commands;

using System.Collections.Generic;

using Newtonsoft.Json;

internal class SpotAccountData
{
    [JsonProperty(PropertyName = "balances")]
    public IEnumerable<SpotBalanceData> Balances { get; set; }
}
