using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages.Market;

/// <summary>
/// Asks for the instruments of one type (SPOT, SWAP).
/// </summary>
public record GetInstrumentsRequest(
    [property: JsonProperty("instType")] string InstType);
