using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Requests;

/// <summary>
/// A request on the stream: the operation and its arguments.
/// </summary>
public class OkxWsRequestWrapper<T>
{
    [JsonProperty("op")]
    public string Operation { get; set; }

    [JsonProperty("args")]
    public T[] Args { get; set; }
}
