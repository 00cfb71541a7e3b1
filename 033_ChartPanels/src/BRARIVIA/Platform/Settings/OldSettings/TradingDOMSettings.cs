namespace BRARIVIA.Platform.Settings.OldSettings;

/// <summary>
/// Older trading DOM window settings as public fields, read from old workspaces: the instrument it
/// shows and the layout it was saved with.
/// </summary>
public class TradingDOMSettings
{
	public string LayoutName = string.Empty;

	public string instrument = string.Empty;
}
