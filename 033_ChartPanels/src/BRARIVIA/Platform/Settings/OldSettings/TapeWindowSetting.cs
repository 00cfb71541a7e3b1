namespace BRARIVIA.Platform.Settings.OldSettings;

/// <summary>
/// Older tape window settings as public fields, read from old workspaces: the instrument it shows
/// and the layout it was saved with.
/// </summary>
public class TapeWindowSetting
{
	public string LayoutName = string.Empty;

	public string instrument = string.Empty;
}
