/*
 * A tree node with the localized indicators label whose children are the data updater's indicator
 * descriptors. Descriptors are filtered by account features, sorted by name, and each is wrapped
 * in an IndicatorItem that shares the selection, data provider, indicator and series given to this
 * node. The node starts expanded only when the series is of indicator type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVENO.Indicators;

using BRARIVIA.Core.Server;
using BRARIVIA.Localization;

using Utils.Common;

internal sealed class IndicatorGroupViewModel : TreeNodeViewModel3
{
	private readonly IndicatorSelectionViewModel _selection;
	private readonly DataUpdater _dataUpdater;
	private readonly IIndicatorDataProvider _dataProvider;
	private readonly Indicator _indicator;
	private readonly IDataSeries _dataSeries;
	private readonly IAccountInfoProvider _accountInfoProvider;

	public IndicatorGroupViewModel(IndicatorSelectionViewModel selection, DataUpdater dataUpdater, IIndicatorDataProvider dataProvider,
		Indicator indicator, IDataSeries dataSeries, IAccountInfoProvider accountInfoProvider)
	{
		// All six dependencies are required because child items are built from them whenever the
		// children are read.
		if (selection == null)
			throw new ArgumentNullException(nameof(selection));
		if (dataUpdater == null)
			throw new ArgumentNullException(nameof(dataUpdater));
		if (dataProvider == null)
			throw new ArgumentNullException(nameof(dataProvider));
		if (indicator == null)
			throw new ArgumentNullException(nameof(indicator));
		if (dataSeries == null)
			throw new ArgumentNullException(nameof(dataSeries));
		if (accountInfoProvider == null)
			throw new ArgumentNullException(nameof(accountInfoProvider));

		_selection = selection;
		_dataUpdater = dataUpdater;
		_dataProvider = dataProvider;
		_indicator = indicator;
		_dataSeries = dataSeries;
		_accountInfoProvider = accountInfoProvider;

		Name = Strings.Indicators;
		IsExpanded = _dataSeries.Type == DataSeriesType.Indicator;
	}

	protected override IEnumerable<object> GetChildItems()
	{
		// The LINQ query is deferred, so GetItems and CheckFeature run each time the result is
		// enumerated, not when this method returns.
		return _dataUpdater.GetItems()
			.Where(IsAvailable)
			.OrderBy(descriptor => descriptor.Name)
			.Select(CreateItem);
	}

	private bool IsAvailable(IndicatorDescriptor descriptor)
	{
		// A descriptor with no source label is always shown; otherwise the account must have the
		// feature the label names.
		if (descriptor.GetSourceLabel().IsNullOrWhiteSpace())
			return true;

		return _accountInfoProvider.CheckFeature(descriptor.GetSourceLabel());
	}

	private IndicatorItem CreateItem(IndicatorDescriptor descriptor)
	{
		return new IndicatorItem(_selection, descriptor, _dataProvider, _indicator, _dataSeries);
	}
}
