/// <summary>
/// Keys under which services store their settings in the settings group.
/// </summary>
internal static class SettingsKeys
{
    public const string NewsFeedSources = "NewsFeedSources";
}
