using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

/// <summary>
/// The exchange's answer to a new order or a cancellation.
/// </summary>
public class PlaceOrderResponse : RestResponse
{
    [JsonProperty("success")]
    public bool Success { get; set; }

    [JsonProperty("error")]
    public string Error { get; set; }

    [JsonProperty("orderId")]
    public long OrderId { get; set; }
}
