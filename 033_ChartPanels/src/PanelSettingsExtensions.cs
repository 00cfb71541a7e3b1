/*
 * Extension checks over a layout's panel settings. One weights panels by their settings type and
 * tests the total against a fixed threshold. The other asks whether any chart panel, sized from
 * the layout document, makes ComputeBarCount report true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BRARIVIA.Docking.DXSerialization;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Platform.Settings.AllPrices;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.SmartDOM;
using BRARIVIA.Platform.Settings.SmartTape;

internal static class PanelSettingsExtensions
{
	/// <summary>
	/// Each panel counts once by the first type that matches: chart 1.0, DOM 0.7, tape, bid/ask,
	/// all-prices and watchlist 0.5, anything else 0. The sum must reach 30, for example 20 charts
	/// plus 20 watchlists gives 20 + 10 = 30, which returns true. An empty sequence sums to 0 and
	/// returns false.
	/// </summary>
	public static bool HasEnoughWeight(this IEnumerable<PanelSettings> panelSettings)
	{
		return panelSettings.Select(delegate(PanelSettings x)
		{
			if (x.Parameter is BRARIVIA.Platform.Settings.Charting.ChartSettings)
			{
				return 1.0;
			}
			if (x.Parameter is BRARIVIA.Platform.Settings.SmartDOM.SmartDOMSettings)
			{
				return 0.7;
			}
			if (x.Parameter is BRARIVIA.Platform.Settings.SmartTape.SmartTapeSettings)
			{
				return 0.5;
			}
			if (x.Parameter is SyveFen.Indicators.IndicatorsParameters.BidAskSettings)
			{
				return 0.5;
			}
			if (x.Parameter is BRARIVIA.Platform.Settings.AllPrices.AllPricesSettings)
			{
				return 0.5;
			}
			if (x.Parameter is BRARIVIA.Platform.Settings.Common.WatchlistSettings)
			{
				return 0.5;
			}
			return 0.0;
		}).Sum() >= 30.0;
	}

	/// <summary>
	/// Non-chart panels are skipped, and the check stops at the first chart that passes. An empty
	/// sequence gives false.
	/// </summary>
	public static bool HasSizedChartPanel(this IEnumerable<PanelSettings> panelSettings, IXtraDocumentParser parser, XtraDocument doc)
	{
		return panelSettings.Any(delegate(PanelSettings x)
		{
			BRARIVIA.Platform.Settings.Charting.ChartSettings chartSettings = x.Parameter as BRARIVIA.Platform.Settings.Charting.ChartSettings;
			return chartSettings != null && CheckIfChartOnEmptyWorkspace(x, chartSettings, parser, doc);
		});
	}

	private static bool CheckIfChartOnEmptyWorkspace(PanelSettings cs, BRARIVIA.Platform.Settings.Charting.ChartSettings chartSettings, IXtraDocumentParser parser, XtraDocument doc)
	{
		// 1024×800 is passed as the default size for the parser lookup by panel name. Only the
		// panel width is used, together with the chart's own width, and the second tuple item is
		// returned.
		Size panelSize = parser.GetPanelSize(doc, cs.Name, new Size(1024.0, 800.0));
		return chartSettings.TimeFrame.ComputeBarCount((double)chartSettings.Width, panelSize.Width, null).Item2;
	}
}
