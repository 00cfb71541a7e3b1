/*
 * Trade push: instrument envelope plus a data array of trade blocks.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

public class WsTradePush : WsInstrumentResponse
{
    [JsonProperty("data")] public OkxTradesBlock[] TradeBlocks { get; set; }
}
