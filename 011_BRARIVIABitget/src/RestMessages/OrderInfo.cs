using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// The placed order's ids, as the place-order reply gives them.
/// </summary>
public class OrderInfo
{
    [JsonProperty("orderId")]
    public string OrderId { get; set; }

    [JsonProperty("clientOid")]
    public string ClientOid { get; set; }
}
