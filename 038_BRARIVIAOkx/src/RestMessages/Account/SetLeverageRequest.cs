using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages.Account;

/// <summary>
/// Sets the leverage (and with it the margin mode) of an instrument; a null value is not sent.
/// </summary>
public record SetLeverageRequest(
    [property: JsonProperty("mgnMode", NullValueHandling = NullValueHandling.Ignore)] string MgnMode,
    [property: JsonProperty("lever", NullValueHandling = NullValueHandling.Ignore)] string Lever,
    [property: JsonProperty("instId", NullValueHandling = NullValueHandling.Ignore)] string instId,
    [property: JsonProperty("posSide", NullValueHandling = NullValueHandling.Ignore)] string PosSide,
    [property: JsonProperty("ccy", NullValueHandling = NullValueHandling.Ignore)] string Ccy);
