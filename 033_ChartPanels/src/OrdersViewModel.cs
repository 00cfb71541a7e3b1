/*
 * Statistics panel listing orders. Its data source follows the trading statistics' order
 * collection, and its grid layout is restored from and saved into the statistics settings. Any
 * raised event clears the listed orders.
 */
using System;
using OBVENO.DataFeedsCore;
using ChartPanels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;

[ ClassFeature]
sealed class OrdersViewModel : ChartPanels.StatisticsHeaderViewModelBase, IStatisticsSettingsSink, GridControlStoreHost, IEventListener
{
	readonly ActivatorFactory<OrderSnapshot, Order> _source;
	[ FieldDescription]
	string? _gridControlSettings;

	public OrdersViewModel()
	{
		_source = new ActivatorFactory<OrderSnapshot, Order>();
	}
	public ActivatorFactory<OrderSnapshot, Order> DataSource => _source;

	protected override string GetHeaderText()
	{
		return Strings.Orders;
	}

	protected override void OnTradingStatisticsChanged()
	{
		// Null statistics set the source to null.
		_source.Source = TradingStatistics?.Orders;
	}

	void IStatisticsSettingsSink.ApplyStatisticsSettings(StatisticsSettings settings)
	{
		this.RestoreGridControl(settings.OrdersGridLayout);
	}

	void IStatisticsSettingsSink.SaveStatisticsSettings(StatisticsSettings settings)
	{
		// The callback writes the layout into the passed settings and returns that same object.
		this.SaveGridControl<StatisticsSettings>(v =>
		{
			settings.OrdersGridLayout = v;
			return settings;
		});
	}

	void IEventListener.OnEventRaised(object sender, EventArgs e)
	{
		_source.Clear();
	}

	public string? GridControlSettings
	{
		get => _gridControlSettings;
		set
		{
			// Equal values raise no change notification.
			if (Equals(_gridControlSettings, value))
				return;
			_gridControlSettings = value;
			this.RaisePropertyChanged(nameof(GridControlSettings));
		}
	}
}
