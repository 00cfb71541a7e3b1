/*
 * Deserialization target for one currency's details, with each property bound to the JSON field
 * named in its attribute.
 */
namespace BRARIVIA.Phemex.RestMessages;

using Newtonsoft.Json;

public class CurrencyInfo
{
    [JsonProperty("currency")]
    public string Currency { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("code")]
    public int Code { get; set; }

    /// <summary>
    /// Stored as given; nothing in this class scales the Ev fields by it.
    /// </summary>
    [JsonProperty("valueScale")]
    public int ValueScale { get; set; }

    /// <summary>
    /// Typed int while MaxValueEv is long, so a minimum outside the int range fails
    /// deserialization.
    /// </summary>
    [JsonProperty("minValueEv")]
    public int MinValueEv { get; set; }

    [JsonProperty("maxValueEv")]
    public long MaxValueEv { get; set; }

    [JsonProperty("needAddrTag")]
    public int NeedAddrTag { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("displayCurrency")]
    public string DisplayCurrency { get; set; }

    [JsonProperty("inAssetsDisplay")]
    public int InAssetsDisplay { get; set; }

    [JsonProperty("perpetual")]
    public int Perpetual { get; set; }

    [JsonProperty("stableCoin")]
    public int StableCoin { get; set; }
}
