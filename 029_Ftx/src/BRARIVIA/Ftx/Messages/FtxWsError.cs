using Newtonsoft.Json;

namespace BRARIVIA.Ftx.Messages
{
	/// <summary>
	/// An "error" or "info" message of the websocket: its code and text.
	/// </summary>
	public class FtxWsError
	{
		[JsonProperty("type")]
		public string Type { get; set; }

		[JsonProperty("code")]
		public int Code { get; set; }

		[JsonProperty("msg")]
		public string Message { get; set; }
	}
}
