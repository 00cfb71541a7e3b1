/*
 * Top-level request body: the key together with the batch of events.
 */
using Newtonsoft.Json;

namespace BRARIVIA.SystemStatistics.Amplitude.Models
{
	/// <summary>
	/// <a href="https://www.docs.developers.amplitude.com/analytics/apis/http-v2-api/#keyfields-propertyfield-example">
	/// https://www.docs.developers.amplitude.com/analytics/apis/http-v2-api/#keyfields-propertyfield-example
	/// </a>
	/// </summary>
	public class AmplitudeRequestData
	{
		[JsonProperty("api_key")]
		public string ApiKey { get; set; }

		/// <summary>
		/// AmplitudeService always sends an array holding exactly one event.
		/// </summary>
		[JsonProperty("events")]
		public AmplitudeEvent[] Events { get; set; }
	}
}
