namespace BRARIVIA.Platform.Settings.OldSettings;

/// <summary>
/// Older spread tape window settings as public fields, read from old workspaces and chart windows:
/// the instrument it shows and the layout it was saved with.
/// </summary>
public class SpreadTapeWindowSettings
{
	public string LayoutName = string.Empty;

	public string instrument = string.Empty;
}
