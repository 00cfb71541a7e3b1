using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

// ReSharper disable once InconsistentNaming
public class WsOiPush : WsInstrumentResponse
{
    /// <summary>
    /// The data field holds one or more open interest records.
    /// </summary>
    [JsonProperty("data")] public OiData[] Oi { get; set; }
}
