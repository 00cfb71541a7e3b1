using BRARIVIA.Platform.Settings.Common;

/// <summary>
/// All behaviour comes from the base panel, bound to WatchlistSettings.
/// </summary>
internal sealed class WatchlistSettingsPanel : SettingsPanelBase<WatchlistSettings> {
}
