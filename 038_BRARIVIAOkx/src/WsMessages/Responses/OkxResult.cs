using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Responses;

/// <summary>
/// A stream reply that carries a result code.
/// </summary>
public class OkxResult
{
    [JsonProperty("code")]
    public string Code { get; set; }
}
