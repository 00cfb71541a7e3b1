using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// Base of every REST reply: its code ("00000" when it succeeded) and message; the derived replies carry "data".
/// </summary>
public class RestResponse : IResponse
{
    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("msg")]
    public string Msg { get; set; }
}
