using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Responses;

/// <summary>
/// A stream reply read by its event alone.
/// </summary>
public class OkxTwoFaResult
{
    [JsonProperty("event")]
    public string Event { get; set; }
}
