namespace BRARIVIA.Ftx.Messages.RestMessages;

/// <summary>
/// Request body for placing a regular (limit or market) order.
/// </summary>
public class FtxPostOrder
{
    [Newtonsoft.Json.JsonProperty("market")]
    public string Market { get; set; }
    [Newtonsoft.Json.JsonProperty("side")]
    public string Side { get; set; }
    /// <summary>
    /// Null for a market order.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("price")]
    public decimal? Price { get; set; }
    [Newtonsoft.Json.JsonProperty("type")]
    public string Type { get; set; }
    [Newtonsoft.Json.JsonProperty("size")]
    public decimal Size { get; set; }
    [Newtonsoft.Json.JsonProperty("reduceOnly")]
    public bool ReduceOnly { get; set; }
    [Newtonsoft.Json.JsonProperty("ioc")]
    public bool Ioc { get; set; }
    [Newtonsoft.Json.JsonProperty("postOnly")]
    public bool PostOnly { get; set; }
    [Newtonsoft.Json.JsonProperty("clientId")]
    public string ClientId { get; set; }
}
