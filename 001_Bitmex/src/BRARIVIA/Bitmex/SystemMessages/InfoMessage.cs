using Newtonsoft.Json;

namespace BRARIVIA.Bitmex.SystemMessages;

/// <summary>
/// Greeting of the stream ("info"), only logged.
/// </summary>
internal sealed class InfoMessage : BaseResponse
{
	public InfoMessage() : base(MessageChannelTypes.Info)
	{
	}

	[JsonProperty("info", NullValueHandling = NullValueHandling.Ignore)]
	public string Info { get; set; }
}
