using System.Collections.Generic;
using BRARIVIA.Platform.Settings.Common;

/// <summary>
/// Reads and replaces a list of time zone settings.
/// </summary>
internal interface ITimeZoneStore
{
	IEnumerable<TimeZoneSettings> GetTimeZones();

	void SetTimeZones(IEnumerable<TimeZoneSettings> timeZones);
}
