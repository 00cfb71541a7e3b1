/// <summary>
/// The settings folders of the chart's view context, named by these members: the chart templates
/// and the stored snapshots under its templates folder.
/// </summary>
internal static class ViewContextSettings
{
    public const string CandlesTemplatesSubGroup = nameof(CandlesTemplatesSubGroup);

    public const string Templates = nameof(Templates);

    public const string StoredCandlesTemplatesSubGroup = nameof(StoredCandlesTemplatesSubGroup);
}
