/*
 * Object form of a subscription reply's result, holding only its status string.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages;

public class SubResult
{
    [JsonProperty("status")]
    public string? Status { get; set; }
}
