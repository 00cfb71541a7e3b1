/*
 * Tree node for one indicator type in the selection view; expanding it creates a fresh instance of
 * that type and yields one IndicatorSeries per data series that matches the owning indicator's
 * UseCandles mode, marking the currently chosen series as the owner's selection.
 */
using System;
using System.Collections.Generic;
using OBVENO.Indicators;
using DevExpress.Mvvm;

internal sealed class IndicatorItem : TreeNodeViewModel3
{
	private readonly IndicatorSelectionViewModel _owner;
	private readonly IIndicatorDataProvider _provider;
	private readonly Indicator _indicator;
	private readonly IDataSeries _series;

	public IndicatorItem(IndicatorSelectionViewModel owner, IndicatorDescriptor model, IIndicatorDataProvider provider, Indicator indicator, IDataSeries series)
	{
		_owner = owner ?? throw new ArgumentNullException(nameof(owner));
		Model = model ?? throw new ArgumentNullException(nameof(model));
		_provider = provider ?? throw new ArgumentNullException(nameof(provider));
		_indicator = indicator ?? throw new ArgumentNullException(nameof(indicator));
		_series = series ?? throw new ArgumentNullException(nameof(series));

		// The node starts expanded when the current selection belongs to this node's indicator
		// type.
		if (series is IndicatorSeries ser)
			IsExpanded = ser.Indicator.GetType() == model.Type;
	}

	public IndicatorDescriptor Model
	{
		get => GetProperty(() => Model);
		set => SetProperty(() => Model, value, () => RefreshName(value));
	}

	private void RefreshName(IndicatorDescriptor model) => Name = model.Name;

	protected override IEnumerable<object> GetChildItems()
	{
		var current = (Indicator)Activator.CreateInstance(Model.Type);
		((ExtendedIndicator)current).DataProvider = _provider;

		// Starts at -1 so the first pre-increment gives index 0; the index counts every series,
		// skipped ones too, so it matches positions in DataSeries.
		var seriesId = -1;
		var indicatorSeries = _series as IndicatorSeries;
		var equals = (indicatorSeries?.Indicator?.GetType() == current.GetType());
		foreach (var series in current.DataSeries)
		{
			++seriesId;

			if ((_indicator.UseCandles && series is not CandleDataSeries) || ((!_indicator.UseCandles) && series is CandleDataSeries))
				continue;

			var item = new IndicatorSeries(current, seriesId)
			{
				Name = series.Name,
			};

			// Selects the item whose indicator type and index match the current series.
			if (equals && indicatorSeries.SeriesId == seriesId)
				_owner.SelectedItem = item;

			yield return item;
		}
	}
}
