using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages;

/// <summary>
/// Websocket subscription result.
/// </summary>
/// <typeparam name="T">Type of the Result.</typeparam>
public class WsSubResult<T> : WsResponse
{
    /// <summary>
    /// Gets or sets the sub result.
    /// </summary>
    [JsonProperty("result")]
    public T Result
    {
        // Left at the default of T when the reply has no "result", as an error reply may.
        get;
        set;
    }
}
