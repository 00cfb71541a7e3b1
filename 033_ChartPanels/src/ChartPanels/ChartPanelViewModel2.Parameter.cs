using System.Linq;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Charting;

namespace ChartPanels;

/// <summary>
/// The panel's settings: the contract and what the panel keeps itself, the chart's own state
/// through its view (which loads from and saves to the settings).
/// </summary>
internal sealed partial class ChartPanelViewModel2
{
	protected override void ParameterOnChanged(ParameterSource source, ChartSettings settings)
	{
		SelectedTPlusLimit = settings.TPlusLimit;
		VolumeSelectorItemSettings = settings.VolumeSelectorItemSettings;
		if (InstrumentExtensions2.GetContractIdentifier(settings) is { } contractId)
		{
			Contract = candleTypeProvider.TryGetContractById(contractId);
		}

		ApplyChartSettings(settings);
		this.TraceParameterAction(source);
	}

	protected override ChartSettings GetParameter(ParameterTargets target)
	{
		var settings = new ChartSettings
		{
			TPlusLimit = SelectedTPlusLimit,
			VolumeSelectorItemSettings = VolumeSelectorItemSettings,
			LinkedPanels = LinkedPanels.Select(panel => panel.Id).ToArray()
		};
		View?.SetChartSettings(settings);
		return settings.SetContractIdentifier(Contract?.Identifier);
	}

	/// <summary>
	/// The chart's settings as a template takes them (the view leaves out drawings still being
	/// placed).
	/// </summary>
	internal ChartSettings FilterDrawingObjects() => GetParameter(ParameterTargets.Template);

	/// <summary>
	/// A snapshot replaces the chart's settings wholesale.
	/// </summary>
	internal void ApplyChartSettings(ChartSettings settings) => View?.ApplyChartSettings(settings);

	/// <summary>
	/// A template changes only the chart's look (its template), not its contract or drawings.
	/// </summary>
	internal void ApplyChartTemplate(ChartSettings settings) => View?.ApplyTemplate(settings.Template, false);
}
