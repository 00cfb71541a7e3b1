/*
 * Deserializes one order-detail entry: its ids, the requested and average price, the filled
 * quantity and amount, the fee, the state and the sides.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// One order as the order-detail request gives it; map it with ToWsOrder.
/// </summary>
public class OrderDetails
{
    [JsonProperty("symbol")]
    public string Symbol { get; set; }

    [JsonProperty("orderId")]
    public string OrderId { get; set; }

    [JsonProperty("clientOid")]
    public string ClientOid { get; set; }

    [JsonProperty("orderType")]
    public string OrderType { get; set; }

    /// <summary>
    /// Price is nullable, so a missing or null price stays null rather than 0, while PriceAvg and
    /// the fills default to 0.
    /// </summary>
    [JsonProperty("price")]
    public decimal? Price { get; set; }

    [JsonProperty("priceAvg")]
    public decimal PriceAvg { get; set; }

    [JsonProperty("filledQty")]
    public decimal FilledQty { get; set; }

    [JsonProperty("filledAmount")]
    public decimal FilledAmount { get; set; }

    [JsonProperty("fee")]
    public decimal Fee { get; set; }

    [JsonProperty("state")]
    public string State { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("timeInForce")]
    public string TimeInForce { get; set; }

    [JsonProperty("posSide")]
    public string PosSide { get; set; }

    [JsonProperty("marginCoin")]
    public string MarginCoin { get; set; }

    /// <summary>
    /// The creation time is a number here, unlike the string times in BitgetOrdersResponse.
    /// </summary>
    [JsonProperty("cTime")]
    public long CTime { get; set; }
}
