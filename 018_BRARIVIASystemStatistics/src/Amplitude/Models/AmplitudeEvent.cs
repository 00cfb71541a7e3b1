/*
 * Holds one event, with JSON names fixed by the attributes; AmplitudeService fills each field from
 * the session store, OS information and its own session state.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRARIVIA.SystemStatistics.Amplitude.Models
{
	/// <summary>
	/// <a href="https://www.docs.developers.amplitude.com/analytics/apis/http-v2-api/#keyfields-propertyfield-example">
	/// https://www.docs.developers.amplitude.com/analytics/apis/http-v2-api/#keyfields-propertyfield-example
	/// </a>
	/// </summary>
	public class AmplitudeEvent
	{
		[JsonProperty("user_id")]
		public string UserId { get; set; }

		[JsonProperty("device_id")]
		public string DeviceId { get; set; }

		[JsonProperty("event_type")]
		public string EventType { get; set; }

		/// <summary>
		/// Typed as object, so it serializes in whatever shape the caller passes, such as a
		/// ConnectorPropertiesDto.
		/// </summary>
		[JsonProperty("event_properties")]
		public object EventProperties { get; set; }

		/// <summary>
		/// AmplitudeService puts its own shared dictionary here, so later changes to that
		/// dictionary also show in events that still hold it.
		/// </summary>
		[JsonProperty("user_properties")]
		public Dictionary<string, string> UserProperties { get; set; }

		[JsonProperty("app_version")]
		public string AppVersion { get; set; }

		[JsonProperty("platform")]
		public string Platform { get; set; }

		[JsonProperty("os_name")]
		public string OsName { get; set; }

		[JsonProperty("os_version")]
		public string OsVersion { get; set; }

		[JsonProperty("language")]
		public string Language { get; set; }

		[JsonProperty("session_id")]
		public long SessionId { get; set; }

		/// <summary>
		/// AmplitudeService sets a fresh GUID string here for every event.
		/// </summary>
		[JsonProperty("insert_id")]
		public string InsertId { get; set; }
	}
}
