/*
 * Carries the body of a hedge-mode order request: a caller fills the properties, and
 * Newtonsoft.Json writes each one under the key named in its JsonProperty attribute, so renaming a
 * C# property leaves the key that is sent unchanged.
 */
namespace BRARIVIA.Phemex.RestMessages;

public class PhemexPlaceHedgeOrderReq
{
    [Newtonsoft.Json.JsonProperty("clOrdID")]
    public string ClOrdID { get; set; }

    /// <summary>
    /// Bools are value types, so they are written as false even when never set; unlike the string
    /// fields, a null-skipping serializer setting cannot leave them out.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("closeOnTrigger")]
    public bool CloseOnTrigger { get; set; }

    [Newtonsoft.Json.JsonProperty("displayQtyRq")]
    public string DisplayQtyRq { get; set; }

    [Newtonsoft.Json.JsonProperty("ordType")]
    public string OrdType { get; set; }

    /// <summary>
    /// Quantities and prices are strings, so they go out as JSON strings exactly as assigned, and
    /// the caller must format them, for example with invariant culture so that 1.5 is not written
    /// as 1,5.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("orderQtyRq")]
    public string OrderQtyRq { get; set; }

    [Newtonsoft.Json.JsonProperty("pegOffsetValueRp")]
    public string PegOffsetValueRp { get; set; }

    [Newtonsoft.Json.JsonProperty("pegPriceType")]
    public string PegPriceType { get; set; }

    [Newtonsoft.Json.JsonProperty("posSide")]
    public string PosSide { get; set; }

    [Newtonsoft.Json.JsonProperty("priceRp")]
    public string PriceRp { get; set; }

    [Newtonsoft.Json.JsonProperty("reduceOnly")]
    public bool ReduceOnly { get; set; }

    [Newtonsoft.Json.JsonProperty("side")]
    public string Side { get; set; }

    [Newtonsoft.Json.JsonProperty("slTrigger")]
    public string SlTrigger { get; set; }

    [Newtonsoft.Json.JsonProperty("stopLossRp")]
    public string StopLossRp { get; set; }

    [Newtonsoft.Json.JsonProperty("stopPxRp")]
    public string StopPxRp { get; set; }

    [Newtonsoft.Json.JsonProperty("symbol")]
    public string Symbol { get; set; }

    [Newtonsoft.Json.JsonProperty("takeProfitRp")]
    public string TakeProfitRp { get; set; }

    [Newtonsoft.Json.JsonProperty("text")]
    public string Text { get; set; }

    [Newtonsoft.Json.JsonProperty("timeInForce")]
    public string TimeInForce { get; set; }

    [Newtonsoft.Json.JsonProperty("tpTrigger")]
    public string TpTrigger { get; set; }

    [Newtonsoft.Json.JsonProperty("triggerType")]
    public string TriggerType { get; set; }
}
