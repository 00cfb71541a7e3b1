/*
 * Holds one optional message string for JSON; when it is null, Newtonsoft.Json leaves out the
 * "message" property.
 */
using Newtonsoft.Json;

internal sealed class MessageBody
{
    private string message;

    [JsonProperty(PropertyName = "message", NullValueHandling = NullValueHandling.Ignore)]
    public string Message
    {
        get
        {
            return message;
        }
        set
        {
            message = value;
        }
    }
}
