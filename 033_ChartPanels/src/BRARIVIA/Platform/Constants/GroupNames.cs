namespace BRARIVIA.Platform.Constants;

/// <summary>
/// Names of the settings groups (subfolders of the settings folder).
/// </summary>
internal static class GroupNames
{
	public const string TimeZoneSettings = "TimeZoneSettings";
}
