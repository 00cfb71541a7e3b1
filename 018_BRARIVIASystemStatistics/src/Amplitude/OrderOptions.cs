/*
 * Describes an order for event properties, with JSON names set by the attributes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BRARIVIA.SystemStatistics.Amplitude
{
	public class OrderOptions
	{
		/// <summary>
		/// StringEnumConverter writes the enum member name instead of its number.
		/// </summary>
		[JsonProperty("order")]
		[JsonConverter(typeof(StringEnumConverter))]
		public OrderActions Order { get; set; }

		[JsonProperty("testnet")]
		public bool TestNet { get; set; }

		[JsonProperty("instrument")]
		public string Instrument { get; set; }
	}
}
