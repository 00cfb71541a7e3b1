/// <summary>
/// Texts of the CQG demo request that the localized strings do not hold (DemoRequestViewModel).
/// </summary>
internal static class UIStrings
{
	public static string CqgDemoSettingsCreationError => "The CQG demo connection could not be set up.";

	public static string CqgDemoPreloadErrorLogMessage => "CQG demo request failed.";
}
