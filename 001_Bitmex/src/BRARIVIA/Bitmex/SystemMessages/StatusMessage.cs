using Newtonsoft.Json;

namespace BRARIVIA.Bitmex.SystemMessages;

/// <summary>
/// Reply of the stream that starts with "status" (the HTTP-like code) and carries its text in "error".
/// </summary>
internal sealed class StatusMessage : BaseResponse
{
	public StatusMessage() : base(MessageChannelTypes.Status)
	{
	}

	[JsonProperty(Fields.Status, NullValueHandling = NullValueHandling.Ignore)]
	public int Status { get; set; }

	[JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
	public string Message { get; set; }

	public static class Fields
	{
		public const string Status = "status";
	}
}
