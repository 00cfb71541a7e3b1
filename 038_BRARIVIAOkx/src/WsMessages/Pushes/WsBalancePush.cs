/*
 * Balance push model pairing the arg header with a data array.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

public class WsBalancePush
{
    [JsonProperty("arg")] public BalanceHeader Headers { get; set; }

    [JsonProperty("data")] public Balances[] Balance { get; set; }
}
