namespace BRARIVIA.Platform.ViewModels.Connections
{
	using BRARIVIA.Platform.Settings.Charting;

	/// <summary>
	/// The names the sign-in view model logs under and stores its settings by: the same keys the
	/// main view model saves the platform and time frame settings under.
	/// </summary>
	internal static class Constants
	{
		public const string LogAuthorizationViewModelName = nameof(AuthorizationViewModel);

		public static readonly string PlatformSettingsName = EmbeddedStringLoader.Lookup(1805333922);

		public const string TimeFrameSettingsName = nameof(TimeFrameSettings);

		public const string HotKeysSettingsName = "HotKeys";
	}
}
