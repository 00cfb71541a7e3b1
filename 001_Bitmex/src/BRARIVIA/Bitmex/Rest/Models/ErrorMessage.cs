/*
 * REST error body, whose "error" object is read into a Message.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitmex.Rest.Models;

class ErrorMessage
{
    [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
    public Message Error { get; set; }
}
