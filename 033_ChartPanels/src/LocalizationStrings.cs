/// <summary>
/// Texts of the instrument cache's log and error messages that the localized strings do not hold
/// (CachedInstrumentsProvider).
/// </summary>
internal static class LocalizationStrings
{
	public static string DuplicateDetected => "Duplicate contract skipped: {0}";

	public static string SupportedCandleTypesNoConnection => "No connected candle provider for the instrument's supported candle types.";

	public static string SupportedCandleTypesConnectionNotFound => "The connection that serves this instrument was not found.";
}
