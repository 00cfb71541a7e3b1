/*
 * Stop order push: arg header, named Arg here, plus a data array of orders.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

// ReSharper disable once InconsistentNaming
public class WsStopOrderPush
{
    [JsonProperty("arg")] public Header Arg { get; set; }

    [JsonProperty("data")] public OkxStopOrder[] Orders { get; set; }
}
