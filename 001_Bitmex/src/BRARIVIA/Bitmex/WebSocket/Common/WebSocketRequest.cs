using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BRARIVIA.Bitmex.WebSocket.Common;

/// <summary>
/// Command sent on the stream: {"op": …, "args": […]}.
/// </summary>
internal sealed class WebSocketRequest
{
	[JsonProperty("op")]
	[JsonConverter(typeof(StringEnumConverter))]
	public RequestOperations Operation { get; set; }

	[JsonProperty("args")]
	public object[] Arguments { get; set; }
}
