/*
 * Links a take-profit order and a stop-loss order under one id, each deserialized as a full
 * WsOrder.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages.Pushes;

public class WsOcoOrder
{
    [JsonProperty("id")]
    public long Id { get; set; }
    [JsonProperty("take_profit")]
    public WsOrder? TakeProfit { get; set; }
    [JsonProperty("stop_loss")]
    public WsOrder? StopLoss { get; set; }
}
