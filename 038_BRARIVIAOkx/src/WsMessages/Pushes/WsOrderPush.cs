/*
 * Order push: arg header plus a data array of orders.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

public class WsOrderPush
{
    [JsonProperty("arg")] public Header Headers { get; set; }

    [JsonProperty("data")] public OkxOrder[] Orders { get; set; }
}
