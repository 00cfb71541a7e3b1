/*
 * Shows a header panel whose data source tracks the equity series of the current trading
 * statistics. Each statistics change repoints that source, and any event raised to this listener
 * empties it.
 */
using OBVENO.DataFeedsCore.Statistics;
using ChartPanels;

[ClassFeature]
internal sealed class EquityStatisticsPanel : StatisticsHeaderViewModelBase, IEventListener
{
    private readonly ActivatorFactory<EquityValueViewModel, EquityValue> _dataSource = new ActivatorFactory<EquityValueViewModel, EquityValue>();

    public EquityStatisticsPanel() { }

    public ActivatorFactory<EquityValueViewModel, EquityValue> DataSource
    {
        get { return _dataSource; }
    }

    protected override string GetHeaderText() => BRARIVIA.Localization.Strings.Equity;

    /// <summary>
    /// When there are no statistics, the source is set to null rather than keeping the previous
    /// series attached.
    /// </summary>
    protected override void OnTradingStatisticsChanged() { ActivatorFactory<EquityValueViewModel, EquityValue> source = DataSource;
        OBVENO.DataFeedsCore.Statistics.ITradingStatistics statistics = TradingStatistics;
        Utils.Common.Collections.IMutableEnumerable<EquityValue> equity;
        if (statistics != null) {
            equity = statistics.Equity;
        }
        else {
            equity = null;
        } source.Source = equity;
    }

    /// <summary>
    /// Raising any event, whatever its sender or arguments, clears the data source.
    /// </summary>
    public void OnEventRaised(object sender, System.EventArgs e) { DataSource.Clear(); }
}
