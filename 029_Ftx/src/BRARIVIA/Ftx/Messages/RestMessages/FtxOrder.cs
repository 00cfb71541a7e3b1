namespace BRARIVIA.Ftx.Messages.RestMessages;

/// <summary>
/// A regular (limit or market) order, as the orders channel and the REST order lists give it; the shared
/// order fields come from BaseFtxOrder.
/// </summary>
public class FtxOrder : BaseFtxOrder
{
    [Newtonsoft.Json.JsonProperty("clientId")]
    public string ClientId { get; set; }
    /// <summary>
    /// Null for a market order.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("price")]
    public decimal? Price { get; set; }
    [Newtonsoft.Json.JsonProperty("remainingSize")]
    public decimal? RemainingSize { get; set; }
}
