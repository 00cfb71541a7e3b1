/*
 * Presents trade records as grid rows: a trade stream built from the connector and session feeds
 * the grid's data source, grid layout round-trips through table settings, and disposal releases
 * the stream and connector logo model.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using OBVENO.DataFeedsCore;
using ChartPanels;
using BRARIVIA.Attributes;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Platform.Settings.Common;

[Guid("A87BA6CD-3C3C-4A9A-8DDE-0513CB682BB8"), ClassFeature]
sealed class MyTradesViewModel : DataSourceViewModel<TradeRow, MyTrade>, IParameterizedViewModel<MyTradesTableSettings>
{
	readonly MyTradeStream _source;

	public MyTradesViewModel(IDataFeedConnector connector, IDataFeedSession portfolioHolder,
		IConnectorNameProvider connectorStateManager, MarketDepthGate collector)
	{
		// Both feed arguments are checked before anything is built, so a null one leaves no partly
		// created stream.
		if (connector == null)
			throw new ArgumentNullException(nameof(connector));
		if (portfolioHolder == null)
			throw new ArgumentNullException(nameof(portfolioHolder));

		ConnectorLogo = new ConnectorLogoViewModel(connectorStateManager, collector);
		_source = new MyTradeStream(connector, portfolioHolder);
	}

	public ConnectorLogoViewModel ConnectorLogo { get; }

	void IParameterizedViewModel<MyTradesTableSettings>.ParameterOnChanged(ParameterSource source, MyTradesTableSettings parameter)
	{
		this.RestoreGridControl(parameter.GridLayout);
	}

	MyTradesTableSettings IParameterizedViewModel<MyTradesTableSettings>.GetParameter(ParameterTargets target)
	{
		// Captures the current grid layout in a new settings object, which ParameterOnChanged
		// later applies back to the grid.
		return this.SaveGridControl(s => new MyTradesTableSettings { GridLayout = s });
	}

	protected override IBindableCollection<TradeRow, MyTrade> CreateDataSource() => new ActivatorFactory<TradeRow, MyTrade>
	{
		Source = _source
	};
	
	protected override void Dispose2(bool disposing)
	{
		base.Dispose2(disposing);

		// Base cleanup runs on every call, but the stream and logo model are released only when
		// disposing is true.
		if (!disposing)
			return;

		_source.Dispose();
		ConnectorLogo.Dispose();
	}
}
