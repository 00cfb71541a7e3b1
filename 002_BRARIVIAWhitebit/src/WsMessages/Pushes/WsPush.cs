/*
 * Base for push messages, carrying the id and method fields. The converter switches on method, and
 * implementing IConvertibleData lets that converter handle these types.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages.Pushes;

public abstract class WsPush : IConvertibleData
{
    [JsonProperty("id")]
    public int? Id { get; set; }
    [JsonProperty("method")]
    public string? Method { get; set; }
}
