using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages.Market;

/// <summary>
/// Asks for the open interest of the instruments of one underlying.
/// </summary>
public record OpenInterestRequest(
    [property: JsonProperty("uly")] string Uly);
