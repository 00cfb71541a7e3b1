/*
 * Balance push whose params are an array of dictionaries keyed by string, with each value typed as
 * T.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages.Pushes;

public class WsBalance<T> : WsPush
{
    [JsonProperty("params")]
    public Dictionary<string, T>[]? Params { get; set; }
}
