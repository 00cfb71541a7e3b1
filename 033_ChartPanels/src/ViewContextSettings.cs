/// <summary>
/// The names of the settings folders that chart templates and stored chart snapshots are kept in.
/// </summary>
internal static class ViewContextSettings
{
	public const string Templates = nameof(Templates);

	public const string CandlesTemplatesSubGroup = nameof(CandlesTemplatesSubGroup);

	public const string StoredCandlesTemplatesSubGroup = nameof(StoredCandlesTemplatesSubGroup);
}
