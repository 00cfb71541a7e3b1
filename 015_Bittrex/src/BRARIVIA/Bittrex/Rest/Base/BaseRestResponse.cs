/*
 * Defines the JSON envelope for REST replies: a non-generic base with the success flag and
 * message, and a generic subclass that adds the typed result payload. Both pass their message
 * channel type up to SystemMessages.BaseResponse.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.Base;

internal class BaseRestResponse : SystemMessages.BaseResponse
{
    protected BaseRestResponse(SystemMessages.MessageChanelTypes chanelType) : base(chanelType)
    {
    }

    /// <summary>
    /// With NullValueHandling.Ignore, a null "success" in the JSON is skipped, so the property
    /// keeps its default of false.
    /// </summary>
    [JsonProperty(PropertyName = "success", NullValueHandling = NullValueHandling.Ignore)]
    public bool Success { get; set; }

    [JsonProperty(PropertyName = "message", NullValueHandling = NullValueHandling.Ignore)]
    public string Message { get; set; }
}

/// <summary> 
/// REST API base response class.
/// </summary>
/// <typeparam name="TResultType">Response data type.</typeparam>
internal class BaseRestResponse<TResultType> : BaseRestResponse
{
    protected BaseRestResponse(SystemMessages.MessageChanelTypes chanelType) : base(chanelType)
    {
    }

    /// <summary>
    /// Response data.
    /// </summary>
    [JsonProperty(PropertyName = "result", NullValueHandling = NullValueHandling.Ignore)]
    public TResultType Result { get; set; }
}
