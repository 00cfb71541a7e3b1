namespace BRARIVIA.Platform.Settings.OldSettings;

/// <summary>
/// Older trading DOM window settings as public fields, read from old workspaces: the instrument it
/// shows, the layout it was saved with, its time in force (0 day, 1 good till cancel) and its place.
/// </summary>
public class TradingDOMSettings
{
	public string LayoutName = string.Empty;

	public string instrument = string.Empty;

	public int TIF;

	public OBVENO.View.WindowPlacementPosition WindowPosition;

	public System.Windows.WindowState WindowState;

	public double Left;

	public double Top;

	public double Width;

	public double Height;
}
