using System.Collections.Generic;
using OBVENO.View;
using BRARIVIA.Platform.Settings.Charting.OldSettings;

namespace BRARIVIA.Platform.Settings.OldSettings;

/// <summary>
/// An old-format workspace as public fields, read from its XML file by the old workspace loader:
/// the window's place, the layouts, and the chart, tape, price, DOM, news and alert windows it held.
/// </summary>
public class WorkSpace
{
	public bool TopMost;

	public double Left;

	public double Top;

	public double Width;

	public double Height;

	public List<string> Layouts = new List<string>();

	public string LayoutName = string.Empty;

	public List<ChartWindowSetting> charts = new List<ChartWindowSetting>();

	public List<TapeWindowSetting> tapes = new List<TapeWindowSetting>();

	public List<SpreadTapeWindowSettings> sTapes = new List<SpreadTapeWindowSettings>();

	public List<AllPriceWindowSettings> aPrices = new List<AllPriceWindowSettings>();

	public List<TradingDOMSettings> TradingDOMs = new List<TradingDOMSettings>();

	public LayoutsPanelSettings LayoutsSettings;

	public List<NewsWindowSetting> NewsWindows = new List<NewsWindowSetting>();

	public bool ShowAlert;

	public AlertWindowSettings AlertWindow;

	public List<StyledWindowSettings> WindowSettings = new List<StyledWindowSettings>();
}
