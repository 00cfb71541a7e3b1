using System;
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages;

/// <summary>
/// Request sent via websocket.
/// </summary>
public class WsRequest
{
    /// <summary>
    /// Default id comes from a hash of the clock ticks, so it stays within int range after
    /// Math.Abs; two requests built in the same tick get the same id.
    /// </summary>
    private readonly long _id;
    private string _method;
    /// <summary>
    /// Starts empty rather than null so a request without parameters still serializes "params" as
    /// an empty array.
    /// </summary>
    private object[] _parameters = Array.Empty<object>();

    /// <summary>
    /// Initializes a new instance of the <see cref="WsRequest"/> class.
    /// </summary>
    public WsRequest()
        => _id = Math.Abs(DateTime.Now.Ticks.GetHashCode());

    /// <summary>
    /// Initializes a new instance of the <see cref="WsRequest"/> class.
    /// </summary>
    /// <param name="id">custom request id</param>
    public WsRequest(long id) => _id = id;

    /// <summary>
    /// Gets request id.
    /// </summary>
    [JsonProperty("id")]
    public long Id => _id;

    /// <summary>
    /// Gets or sets the ws method name to be called in this request.
    /// </summary>
    [JsonProperty("method")]
    public string Method
    {
        get => _method;
        set => _method = value;
    }

    /// <summary>
    /// Gets or sets the parameters of the ws request.
    /// </summary>
    [JsonProperty("params")]
    public object[] Parameters
    {
        get => _parameters;
        // Assigning null here makes "params" serialize as null instead of an empty array.
        set => _parameters = value;
    }
}
