/*
 * Builds one analytics event for each SendAsync call and posts it as indented JSON to the
 * configured Uri. Before each send, UpdateSessionData renews the session id only once 30 minutes
 * have passed since it was last renewed, so events inside that window share one id. The single
 * UserProperties dictionary gets the account fields from the session store and is attached by
 * reference to every event. ApiKey and Uri must be assigned before the first send, because nothing
 * here sets them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using static BRARIVIA.Core.Extensions.ComputerInformation;
using BRARIVIA.SystemStatistics.Amplitude.Models;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;

namespace BRARIVIA.SystemStatistics.Amplitude
{
	[Guid("4FA9183A-1662-4AE6-84FA-D9768F8A9147")]
	public class AmplitudeService : BaseLoggerSource, IAmplitudeService
	{
		private readonly ISystemStatisticSessionStore _systemStatisticSessionStore;
		/// <summary>
		/// Age a session id may reach before the next send starts a new one.
		/// </summary>
		private readonly TimeSpan _sessionTimeout = TimeSpan.FromMinutes(30);

		private readonly ISerializer _serializer;
		private readonly HttpClient _client;
		private readonly Dictionary<string, string> _userProperties = new();

		/// <summary>
		/// Starts at DateTime.MinValue, so the first UpdateSessionData call always opens a session.
		/// </summary>
		private DateTime _sessionUtcLastCheck;
		private long _sessionId;
		private string _apiKey;
		private string _uri;

		public AmplitudeService(ISystemStatisticSessionStore systemStatisticSessionStore)
		{
			if (systemStatisticSessionStore == null)
			{
				throw new ArgumentNullException("systemStatisticSessionStore");
			}

			_systemStatisticSessionStore = systemStatisticSessionStore;
			LoggerId = GetType().GUID;
			LoggerName = "Amplitude";

			_serializer = new NewtonsoftJsonSerializer
			{
				IncludeNullValues = false,
				IncludeTypeName = false,
				IndentedOutput = true
			};

			_client = new HttpClient();

			// Gives the service a valid session id before any event is sent.
			UpdateSessionData();
		}

		public string ApiKey
		{
			get => _apiKey;
			set => _apiKey = value;
		}

		public string Uri
		{
			get => _uri;
			set => _uri = value;
		}

		public Dictionary<string, string> UserProperties => _userProperties;

		public Task SendAsync(string eventType, object eventProperties = null)
		{
			UpdateSessionData();

			// The dictionary is never cleared, so a key written by an earlier send stays until it
			// is overwritten.
			UserProperties["account_type"] = _systemStatisticSessionStore.GetAccountType();
			bool? isExpired = _systemStatisticSessionStore.GetAccountIsExpired();

			if (isExpired != null)
			{
				// bool.ToString yields "True" or "False", and lowering makes that "true" or
				// "false".
				UserProperties["account_is_expired"] = isExpired.Value.ToString().ToLower();
			}

			var operationData = new AmplitudeRequestData
			{
				ApiKey = ApiKey,
				Events = new[]
				{
					new AmplitudeEvent
					{
						UserId = _systemStatisticSessionStore.GetUserToken(),
						DeviceId = _systemStatisticSessionStore.GetInstanceId(),
						EventType = eventType,
						UserProperties = UserProperties,
						EventProperties = eventProperties,
						AppVersion = _systemStatisticSessionStore.GetAppVersion(),
						Platform = "Obveno",
						OsName = OSInformation.Caption,
						OsVersion = OSInformation.VersionString,
						Language = GetCurrentLanguage(),
						SessionId = _sessionId,
						InsertId = Guid.NewGuid().ToString()
					}
				}
			};

			// The task is returned without being awaited here, so any HTTP failure reaches whoever
			// awaits SendAsync.
			return SendEventAsync(operationData);
		}

		private async Task SendEventAsync(AmplitudeRequestData data)
		{
			var content = new StringContent(_serializer.Serialize(data).GetString(), Encoding.UTF8, "application/json");
			var response = await _client.PostAsync(Uri, content).ConfigureAwait(false);
			var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
		}


		private void UpdateSessionData()
		{
			// The window counts from the session start, not from the last event: started at 10:00,
			// a send at 10:29 keeps the id, while one at 10:30 opens a new session.
			if (DateTime.UtcNow - _sessionUtcLastCheck < _sessionTimeout)
			{
				return;
			}

			_sessionUtcLastCheck = DateTime.UtcNow;
			// The new session id is taken from the same instant that was stored as the check time.
			_sessionId = _sessionUtcLastCheck.ToUnixTimestampMs();
		}

		private static string GetCurrentLanguage()
		{
			// Uses the culture the OS was installed with, not the current thread's culture, and
			// prefers its parent: for en-US the parent is en, so this returns "English".
			CultureInfo culture = CultureInfo.InstalledUICulture;
			if (culture.Parent == null)
				return culture.EnglishName;
			else
				return culture.Parent.EnglishName;
		}
	}
}
