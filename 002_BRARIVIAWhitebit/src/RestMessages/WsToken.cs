/*
 * Reads the reply's websocket_token key into Token, beside the base code, message and errors.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

public class WsToken : RestResponse
{
	private string token;

	[JsonProperty("websocket_token")]
	public string Token
	{
		get
		{
			return token;
		}
		set
		{
			token = value;
		}
	}
}
