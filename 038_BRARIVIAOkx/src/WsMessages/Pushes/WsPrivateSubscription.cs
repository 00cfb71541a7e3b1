/*
 * Private channel subscription argument, serialized as channel and instType, with no instId.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

// ReSharper disable once InconsistentNaming
public class WsPrivateSubscription : IWsRequest
{
    [JsonProperty("channel")] public string Channel { get; set; }
    [JsonProperty("instType")] public string InstType { get; set; }
}
