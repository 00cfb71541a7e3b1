/// <summary>
/// Names of the groups the DOM settings are shown under in the property grid; each is the key of
/// the group's caption in Strings.
/// </summary>
internal static class GroupName
{
    public const string AutoCenterSettings = nameof(AutoCenterSettings);
    public const string CenterLineSettings = nameof(CenterLineSettings);
    public const string Scale = nameof(Scale);
    public const string StopSettings = nameof(StopSettings);
    public const string Tradingfunctions = nameof(Tradingfunctions);
    public const string UpdateIntervals = nameof(UpdateIntervals);
    public const string VisualSettings = nameof(VisualSettings);
    public const string VolumeVisualization = nameof(VolumeVisualization);
}
