/*
 * Maps an error's JSON message and name fields; null fields are omitted when writing.
 */
using Newtonsoft.Json;

internal sealed class ErrorDetail
{
	[JsonProperty(PropertyName = "message", NullValueHandling = NullValueHandling.Ignore)]
	public string Message { get; set; }

	[JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
	public string Name { get; set; }
}
