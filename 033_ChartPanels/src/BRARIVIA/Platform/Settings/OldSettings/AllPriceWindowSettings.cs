/*
 * Public fields for a window's saved state: period name, price scale, layout name, instrument,
 * placement, window state and bounds. The text fields and the scale start with defaults.
 */
using OBVENO.View;

namespace BRARIVIA.Platform.Settings.OldSettings;

public class AllPriceWindowSettings
{
	public string SelectedDatePeriod = "Day";

	public int PriceScale = 1;

	public string LayoutName = "AllPriceDefaultLayout";

	public WindowPlacementPosition WindowPosition;

	public string instrument = string.Empty;

	public System.Windows.WindowState WindowState;

	public double Left;

	public double Top;

	public double Width;

	public double Height;
}
