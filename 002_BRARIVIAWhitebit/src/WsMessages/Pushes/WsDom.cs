/*
 * Order book data in which each ask and each bid is an inner array of strings.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages.Pushes;

public class WsDom
{
    [JsonProperty(("asks"))]
    public string[][]? Asks { get; set; }
    [JsonProperty("bids")]
    public string[][]? Bids { get; set; }
}
