/*
 * The body of a trigger-order cancel request, with each property mapped to the exchange's field
 * name.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

/// <summary>A trigger (plan) order to cancel.</summary>
public class BitgetCancelTriggerOrder
{
    [JsonProperty("symbol")]
    public string Symbol { get; set; }

    [JsonProperty("marginCoin")]
    public string MarginCoin { get; set; }

    [JsonProperty("orderId")]
    public string OrderId { get; set; }

    [JsonProperty("planType")]
    public string PlanType { get; set; }
}
