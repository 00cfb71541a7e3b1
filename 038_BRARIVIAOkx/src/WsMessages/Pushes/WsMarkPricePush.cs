/*
 * Mark price push: instrument envelope plus a data array of prices.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

// ReSharper disable once InconsistentNaming
public class WsMarkPricePush : WsInstrumentResponse
{
    [JsonProperty("data")] public MarkPriceInfo[] Data { get; set; }
}
