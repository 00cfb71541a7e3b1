using System.Collections.Generic;
using BRARIVIA.Platform.Settings.Common;

/// <summary>
/// The time zones a settings page edits (SettingsZoneCatalogBase): read, replaced, and whether they
/// differ from the stored ones.
/// </summary>
internal interface ITimeZoneStore
{
	IEnumerable<TimeZoneSettings> GetTimeZones();

	void SetTimeZones(IEnumerable<TimeZoneSettings> timeZones);

	bool HasTimeZoneChanges();
}
