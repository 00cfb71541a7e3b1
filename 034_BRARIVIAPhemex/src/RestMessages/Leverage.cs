/*
 * Bound from JSON: a margin given as text, an integer margin field, and the leverage options on
 * offer.
 */
namespace BRARIVIA.Phemex.RestMessages;

using Newtonsoft.Json;

public class Leverage
{
    [JsonProperty("initialMargin")]
    public string InitialMargin { get; set; }

    [JsonProperty("initialMarginEr")]
    public int InitialMarginEr { get; set; }

    [JsonProperty("options")]
    public decimal[] Options { get; set; }
}
