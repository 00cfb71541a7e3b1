/*
 * Tick push: instrument envelope plus a data array of ticks.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

public class WsTickPush : WsInstrumentResponse
{
    [JsonProperty("data")] public OkxTick[] Ticks { get; set; }
}
