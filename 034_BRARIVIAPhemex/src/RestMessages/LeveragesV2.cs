/*
 * Leverage options as decimals, plus initialMarginRr kept as text.
 */
namespace BRARIVIA.Phemex.RestMessages;

using Newtonsoft.Json;

public class LeveragesV2
{
    [JsonProperty("options")]
    public decimal[] Options { get; set; }

    [JsonProperty("initialMarginRr")]
    public string InitialMarginRr { get; set; }
}
