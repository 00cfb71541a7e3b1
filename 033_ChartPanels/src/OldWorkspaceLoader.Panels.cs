/*
 * Turns old-format window settings into docked panels. Each loader resolves the window's contract
 * with ConverInstrument and skips the window when that gives null. It then calls
 * ShowPanelViewModel with a settings factory and a PanelParameter, which CreatePanelParameter
 * builds from the saved bounds, state and layout name. The views map turns saved layout names into
 * layout ids. A chart's panel id, returned by ShowPanelViewModel, becomes the ParentChartId of the
 * smart tapes and spread tapes saved with it, so those tapes must be opened after their chart.
 */
using System.Collections.Generic;
using System.Windows;
using OBVENO.View;
using ChartPanels;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Platform.Settings.AllPrices;
using BRARIVIA.Platform.Settings.BidAskTape;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Charting.OldSettings;
using BRARIVIA.Platform.Settings.OldSettings;
using BRARIVIA.Platform.Settings.OldSettings.NewTape;
using BRARIVIA.Platform.Settings.SmartDOM;
using BRARIVIA.Platform.Settings.SmartTape;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

/// <summary>
/// The old workspace's windows turned into panels: each on its instrument's contract, in the layout
/// it was saved with and at its old place. A window whose instrument no longer resolves is not
/// restored. Tapes saved inside a chart window are linked to that chart's panel.
/// </summary>
internal sealed partial class OldWorkspaceLoader
{
	/// <summary>
	/// All-price windows carry over their date period and price scale. They are resolved as
	/// non-continuous and are never topmost.
	/// </summary>
	private void LoadAllPriceWindows(WorkspaceViewModel workspace, IDictionary<string, string> views, IEnumerable<AllPriceWindowSettings> windows)
	{
		foreach (AllPriceWindowSettings window in windows)
		{
			// Passes false for the continuous flag; only charts and smart tapes pass a saved flag.
			BRARIVIA.Core.Models.Contract contract = ConverInstrument(window.instrument, false);
			if (contract == null)
				continue;

			workspace.ShowPanelViewModel<AllPricesViewModel>(() => new AllPricesSettings
			{
				ContractId = contract.Id,
				ContractIdentifier = contract.Identifier,
				SelectedDatePeriod = GetTimeframeAllpric(window.SelectedDatePeriod),
				PriceScale = window.PriceScale
			}, null, CreatePanelParameter(workspace, views, window.LayoutName, window.WindowPosition, new Rect(window.Left, window.Top, window.Width, window.Height), window.WindowState, false));
		}
	}

	/// <summary>
	/// Of the DOM's trading settings only the time in force is converted, through GetTimeInForce.
	/// </summary>
	private void LoadTradingDoms(WorkspaceViewModel workspace, IDictionary<string, string> views, IEnumerable<TradingDOMSettings> doms)
	{
		foreach (TradingDOMSettings dom in doms)
		{
			BRARIVIA.Core.Models.Contract contract = ConverInstrument(dom.instrument, false);
			if (contract == null)
				continue;

			workspace.ShowPanelViewModel<SmartDomViewModel>(() => new SmartDOMSettings
			{
				ContractId = contract.Id,
				ContractIdentifier = contract.Identifier,
				SelectedTif = GetTimeInForce(dom.TIF)
			}, null, CreatePanelParameter(workspace, views, dom.LayoutName, dom.WindowPosition, new Rect(dom.Left, dom.Top, dom.Width, dom.Height), dom.WindowState, false));
		}
	}

	private void LoadChartWindows(WorkspaceViewModel workspace, IDictionary<string, string> views, IEnumerable<ChartWindowSetting> charts)
	{
		foreach (ChartWindowSetting chart in charts)
		{
			// Charts are resolved with their own IsContinious flag.
			BRARIVIA.Core.Models.Contract contract = ConverInstrument(chart.instrument, chart.IsContinious);
			if (contract == null)
				continue;

			// The float bounds come from WindowWidth and WindowHeight, while chart.Width is copied
			// into the chart settings unchanged.
			string chartId = workspace.ShowPanelViewModel<ChartPanelViewModel2>(() => new ChartSettings
			{
				ContractId = contract.Id,
				ContractIdentifier = contract.Identifier,
				ChartTraderIsEnabled = chart.ChartTraderIsEnabled,
				Template = chart.template,
				Width = chart.Width,
				ScaleByLowerValue = chart.ScaleByLowerValue
			}, null, CreatePanelParameter(workspace, views, chart.LayoutName, chart.WindowPosition, new Rect(chart.Left, chart.Top, chart.WindowWidth, chart.WindowHeight), chart.ChartWindowState, false));

			// The linked windows are reached only after the chart's contract resolved; when the
			// chart is skipped by continue, its linked tapes are skipped with it.
			foreach (StyledWindowSettings linked in SmartTapeBackGroundSetings(chart.LinkedWindows))
				LoadChart(workspace, views, linked, chartId);

			foreach (SpreadTapeWindowSettings tape in chart.LinkedSpreadTapes)
				LoadSpreadTape(workspace, views, tape, chartId);
		}
	}

	/// <summary>
	/// A smart tape window, its filters, colours and alerts carried over from the old tape settings.
	/// </summary>
	private void LoadChart(WorkspaceViewModel workspace, IDictionary<string, string> views, StyledWindowSettings window, string parentChartId)
	{
		// A styled window that yields no tape settings leaves contract null, so nothing is shown.
		WPFTapeSettings tape = GetSettingsFromStyledWindow<WPFTapeSettings>(window);
		BRARIVIA.Core.Models.Contract contract = tape == null ? null : ConverInstrument(tape.InstrumentName, tape.IsContinuous);
		if (contract == null)
			return;

		// The layout name comes from the tape settings, not the window. This is the one loader
		// that passes the saved Topmost flag instead of false.
		workspace.ShowPanelViewModel<SmartTapeViewModel>(() => new SmartTapeSettings
		{
			ContractId = contract.Id,
			ContractIdentifier = contract.Identifier,
			FiltersSettings = GetNewTapeTrapeFilterSettings(tape.CalculationSettings),
			ColorSettings = GetSmartTapeColorSettings(tape.ColorSettings),
			AlertSettings = GetNewTapeAlertSettings(tape.AlertSettings),
			ParentChartId = parentChartId
		}, null, CreatePanelParameter(workspace, views, tape.Layout, window.WindowPosition, new Rect(window.Left, window.Top, window.Width, window.Height), window.WindowState, window.Topmost));
	}

	private void LoadSpreadTape(WorkspaceViewModel workspace, IDictionary<string, string> views, SpreadTapeWindowSettings tape, string parentChartId)
	{
		BRARIVIA.Core.Models.Contract contract = ConverInstrument(tape.instrument, false);
		if (contract == null)
			return;

		// A spread tape gets only a layout id, with no float location, size or state.
		views.TryGetValue(tape.LayoutName, out string layoutId);
		workspace.ShowPanelViewModel<BidAskTapeViewModel>(() => new BidAskTapeSettings
		{
			ContractId = contract.Id,
			ContractIdentifier = contract.Identifier,
			ParentChartId = parentChartId
		}, null, new PanelParameter { LayoutId = layoutId });
	}

	/// <summary>
	/// The saved rectangle goes through UpdateRect with its placement before use. A null layout
	/// name is looked up as an empty string, and a name not found in views leaves LayoutId null.
	/// </summary>
	private PanelParameter CreatePanelParameter(WorkspaceViewModel workspace, IDictionary<string, string> views, string layoutName, WindowPlacementPosition placement, Rect bounds, WindowState state, bool topmost)
	{
		Rect rect = UpdateRect(workspace, placement, bounds.Location, bounds.Size);
		views.TryGetValue(layoutName ?? string.Empty, out string layoutId);
		return new PanelParameter
		{
			FloatLocation = rect.Location,
			FloatSize = rect.Size,
			FloatState = WindowToFloatState(state),
			LayoutId = layoutId,
			Topmost = topmost
		};
	}
}
