/*
 * Deserializes an order-list reply: the base code and message, plus the orders under "data", each
 * one an inner BitgetOrder with the exchange's field names.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// REST reply listing orders; each entry can be mapped with ToWsOrder.
/// </summary>
public class BitgetOrdersResponse : RestResponse
{
    /// <summary>
    /// This stays null when the reply has no "data" field, so read Code before using it.
    /// </summary>
    [JsonProperty("data")]
    public BitgetOrder[] Data { get; set; }

    /// <summary>
    /// One order of the list; its times arrive as text.
    /// </summary>
    public class BitgetOrder
    {
        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("orderId")]
        public string OrderId { get; set; }

        [JsonProperty("clientOid")]
        public string ClientId { get; set; }

        [JsonProperty("orderType")]
        public string OrderType { get; set; }

        [JsonProperty("marginCoin")]
        public string MarginCoin { get; set; }

        /// <summary>
        /// Json.NET parses size, price and fee as decimals, whether the reply gives them as JSON
        /// numbers or numeric strings.
        /// </summary>
        [JsonProperty("size")]
        public decimal Size { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("fee")]
        public decimal Fee { get; set; }

        [JsonProperty("posSide")]
        public string PosSide { get; set; }

        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("timeInForce")]
        public string TimeInForce { get; set; }

        /// <summary>
        /// These times stay as text, unlike OrderDetails.CTime, which is a long, so callers parse
        /// them before use.
        /// </summary>
        [JsonProperty("cTime")]
        public string CTime { get; set; }

        [JsonProperty("uTime")]
        public string UTime { get; set; }
    }
}
