/*
 * Push whose params stay an untyped array of raw objects, shared by several methods.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages.Pushes;

public class WsDefaultPush : WsPush
{
    [JsonProperty("params")]
    public object[]? Params { get; set; }
}
