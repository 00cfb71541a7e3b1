/// <summary>
/// The action names user-action traces record for the chart panel's trading commands.
/// </summary>
internal static class LocalizationKeys
{
	/// <summary>
	/// Orders cancelled from the chart (its limit or stop orders).
	/// </summary>
	public const string CancelExternalOrder = nameof(CancelExternalOrder);
}
