/// <summary>
/// Names under which the platform stores its settings values.
/// </summary>
internal static class SettingKeys
{
	public const string ServerSettingsKey = "ServerSettings";
}
