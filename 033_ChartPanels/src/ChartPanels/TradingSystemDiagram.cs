/*
 * Chart control that reloads its data when its DataContext, an EquityStatisticsPanel, refreshes
 * its DataSource. On each DataContext change it moves its Refreshed handler from the old panel to
 * the new one, and each Refreshed event calls Chart.UpdateData.
 */
using System;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;

namespace ChartPanels;

internal sealed partial class TradingSystemDiagram : UserControl
{
	public TradingSystemDiagram()
	{
		InitializeComponent();
		base.DataContextChanged += OnDataContextChanged;
	}

	private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
	{
		EquityStatisticsPanel oldContext = e.OldValue as EquityStatisticsPanel;
		if (null != oldContext)
		{
			// Without this, the old panel would keep updating this chart and would hold a
			// reference to it. DataContexts of other types are ignored.
			oldContext.DataSource.Refreshed -= OnDataSourceChanged;
		}
		EquityStatisticsPanel newContext = e.NewValue as EquityStatisticsPanel;
		if (null != newContext)
		{
			newContext.DataSource.Refreshed += OnDataSourceChanged;
		}
	}

	private void OnDataSourceChanged(object sender, EventArgs e)
	{
		Chart.UpdateData();
	}
}
