/// <summary>
/// Names of the platform's settings entries that the instrument cache loads and saves
/// (CachedInstrumentsProvider).
/// </summary>
internal static class AppSettingsSection
{
	public const string INSTRUMENTS_SETTINGS = "InstrumentsSettings";
}
