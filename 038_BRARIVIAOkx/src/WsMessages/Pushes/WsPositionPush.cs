/*
 * Position push model: the arg header with a data array of positions.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

// ReSharper disable once InconsistentNaming
public class WsPositionPush
{
    [JsonProperty("arg")] public Header Headers { set; get; }

    [JsonProperty("data")] public OkxPosition[] Positions { set; get; }
}
