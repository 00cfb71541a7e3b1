/*
 * Error detail from JSON: "name" goes to Name and the "message" text to Msg.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.Rest.Models;

class Message
{
    [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
    public string Name { get; set; }

    [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
    public string Msg { get; set; }
}
