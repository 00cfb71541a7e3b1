/*
 * Carries the openCount value from a REST reply, kept as text.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

public class VolumeInfo
{
	[JsonProperty("openCount")]
	public string OpenCount { get; set; }
}
