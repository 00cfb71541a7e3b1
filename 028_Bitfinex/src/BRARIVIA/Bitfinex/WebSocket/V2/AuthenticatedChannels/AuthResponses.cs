/*
 * Defines the message shapes for the authentication exchange. AuthRequest is serialized outbound
 * under event "auth". The response classes receive the reply's status plus either user details or
 * an error code and message. The success and failure types default their channel type to AuthOk
 * and AuthFail, and a second constructor lets a caller pick another one.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels
{
    using Common;
    using Newtonsoft.Json;
    using SystemMessages;

    internal class AuthRequest : BaseWebSocketRequest
    {
        public AuthRequest()
            : base("auth")
        {
        }

        /// <summary>
        /// apiKey and authSig are left out of the JSON when null.
        /// </summary>
        [JsonProperty(PropertyName = "apiKey", NullValueHandling = NullValueHandling.Ignore)]
        public string ApiKey { get; set; }

        [JsonProperty(PropertyName = "authSig", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthSig { get; set; }

        /// <summary>
        /// This has no NullValueHandling.Ignore, so a null payload is written as JSON null instead
        /// of being omitted.
        /// </summary>
        [JsonProperty(PropertyName = "authPayload")]
        public string AuthPayload { get; set; }

        /// <summary>
        /// This is a long, so it is always written, as 0 when never set.
        /// </summary>
        [JsonProperty(PropertyName = "authNonce")]
        public long AuthNonce { get; set; }

    }

    /// <summary>
    /// Shared base for both replies. Status is read from the reply before a caller decides which
    /// outcome applies.
    /// </summary>
    internal class AuthResponseBase : BaseWebSocketResponse
    {
        public AuthResponseBase(MessageChannelTypes channelType) : base(channelType)
        {
        }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
    }

    internal class AuthOkResponse : AuthResponseBase
    {
        public AuthOkResponse() : this(MessageChannelTypes.AuthOk)
        {
        }

        public AuthOkResponse(MessageChannelTypes channelType) : base(channelType)
        {
        }

        [JsonProperty(PropertyName = "userId", NullValueHandling = NullValueHandling.Ignore)]
        public string UserId { get; set; }

        /// <summary>
        /// Left untyped, so Newtonsoft keeps whatever JSON shape arrives here without further
        /// parsing.
        /// </summary>
        [JsonProperty(PropertyName = "caps", NullValueHandling = NullValueHandling.Ignore)]
        public object Caps { get; set; }
    }

    internal class AuthFailureResponse : AuthResponseBase
    {
        public AuthFailureResponse() : this(MessageChannelTypes.AuthFail)
        {
        }

        public AuthFailureResponse(MessageChannelTypes channelType) : base(channelType)
        {
        }

        /// <summary>
        /// Kept as a string, so a numeric code in the JSON is read as text.
        /// </summary>
        [JsonProperty(PropertyName = "code", NullValueHandling = NullValueHandling.Ignore)]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "msg", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }
    }
}
