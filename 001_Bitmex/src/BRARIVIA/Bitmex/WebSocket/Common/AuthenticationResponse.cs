using Newtonsoft.Json;

using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.WebSocket.Common;

/// <summary>
/// Reply to the authentication command: {"success": true, "request": {…}}.
/// </summary>
internal sealed class AuthenticationResponse : BaseResponse
{
	public AuthenticationResponse() : base(MessageChannelTypes.Auth)
	{
	}

	[JsonProperty(OperationErrorMessage.Fields.Success, NullValueHandling = NullValueHandling.Ignore)]
	public bool RequestSuccess { get; set; }
}
