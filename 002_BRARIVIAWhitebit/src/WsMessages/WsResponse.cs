using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages;

/// <summary>
/// Ws response.
/// </summary>
public abstract class WsResponse : IConvertibleData
{
    /// <summary>
    /// Gets ws response error.
    /// </summary>
    public class WsError
    {
        /// <summary>
        /// Gets or sets error code.
        /// </summary>
        [JsonProperty("code")]
        public int Code
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets human-readable description of the error.
        /// </summary>
        [JsonProperty("message")]
        public string Message
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Gets or sets the id of the request corresponding to this response.
    /// </summary>
    [JsonProperty("id")]
    public int Id
    {
        // Typed int while request ids are long; matching a reply to its request relies on request
        // ids fitting in an int, as the default constructor's ids do.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the error status of the response.
    /// </summary>
    [JsonProperty("error")]
    public WsError Error
    {
        // Null when the reply carries no error object; check it before reading the result.
        get;
        set;
    }
}
