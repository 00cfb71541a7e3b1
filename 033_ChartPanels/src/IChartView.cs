/*
 * Contract for a chart view that is also an IChart and a logging source. It combines UI event
 * handlers with commands and view upkeep. The handlers cover time frame changes, chart changes and
 * save or load clicks. The commands set the data source, chart settings, portfolio and templates.
 * The upkeep covers zoom, refresh, layout and size queries.
 */
using System.Threading.Tasks;
using System.Windows;
using OBVENO.DataFeedsCore;
using SyveFen.Chartingg;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common.Logging;

public interface IChartView : IChart, ILoggerSource
{
	void OnTimeFrameChanged(object p0, TimeFrameParametersEventArgs p1);

	void ApplyTimeFrame(TimeFrameParameters p0);

	void OnChartChanged(SyveFen.Chartingg.ChartControl.ChartChangedArgs p0);

	void OnSaveClick(object p0, RoutedEventArgs p1);

	void OnLoadClick(object p0, RoutedEventArgs p1);

	void ApplyChartSettings(ChartSettings p0);

	void SetDataSource(InstrumentFeed p0);

	void SetChartSettings(ChartSettings p0);

	void SetPortfolio(Portfolio p0);

	void ShowSettings();

	void RefreshChart();

	void ResetZoom();

	void ClearChart();

	/// <summary>
	/// canCancelOperation and isTemporary are the named flags here. The ChartTemplate this returns
	/// is the type that ApplyTemplate and TryApplyTemplate take back.
	/// </summary>
	ChartTemplate GetTemplate(bool canCancelOperation, bool isTemporary);

	void ApplyTemplate(ChartTemplate p0, bool isTemporary);

	void SaveChartSettings(ChartSettings p0);

	Task LoadChartAsync();

	void SetAutoScale(bool p0);

	void SetBarCount(int p0);

	void HideCrosshair();

	void Invalidate();

	bool TryApplyTemplate(bool showOnlyFavorites, ChartTemplate chartTemplate);

	Size GetChartSize();

	void UpdateLayout();
}
