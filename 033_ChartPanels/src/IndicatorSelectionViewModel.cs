/*
 * Backs a dialog for picking a data series as an indicator input. The constructor builds two tree
 * roots, candle parts and indicators, gives each this view model, and preselects the passed
 * series. Changing SelectedItem runs SelectedItemChanged, which turns the chosen node into
 * SelectedSeries and, for indicator series, also SelectedObject. Both commands are enabled only
 * while a series is selected, and a row double-click closes the dialog through its default button.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using OBVENO.Indicators;
using DevExpress.Mvvm;

using BRARIVIA.Core.Server;
using BRARIVIA.Core.Models;

internal sealed class IndicatorSelectionViewModel : ViewModelBase
{
	private readonly Indicator _indicator;
	private readonly IIndicatorDataProvider _indicatorDataProvider;
	private readonly ICommand _okCommand;
	private readonly ICommand _doubleClickRowCommand;

	public IndicatorSelectionViewModel(Indicator indicator, DataUpdater dataUpdater, IIndicatorDataProvider indicatorDataProvider, IDataSeries pSmartListSeries, IAccountInfoProvider accountInfoProvider)
	{
		if(indicator == null)
		{
			throw new ArgumentNullException(nameof(indicator));
		}

		if(indicatorDataProvider == null)
		{
			throw new ArgumentNullException(nameof(indicatorDataProvider));
		}

		if(pSmartListSeries == null)
		{
			throw new ArgumentNullException(nameof(pSmartListSeries));
		}

		if(accountInfoProvider == null)
		{
			throw new ArgumentNullException(nameof(accountInfoProvider));
		}

		_indicator = indicator;
		_indicatorDataProvider = indicatorDataProvider;
		this.SelectedSeries = pSmartListSeries;

		// DevExpress runs the change callback when the value changes, so this passes through
		// SelectedItemChanged. A series that is neither a CandlePartSeries nor an IndicatorSeries
		// leaves SelectedSeries null.
		this.SelectedItem = this.SelectedSeries;

		this.GroupsSource = new ObservableCollection<TreeNodeViewModel3>
		{
			new FilteredCandlePartsSource(this, indicatorDataProvider, pSmartListSeries),
			new IndicatorGroupViewModel(this, dataUpdater, indicatorDataProvider, _indicator, pSmartListSeries, accountInfoProvider),
		};

		this._okCommand = new DelegateCommand(this.OkCommandExecute, this.OkCommandCanExecute);

		this._doubleClickRowCommand = new DelegateCommand(this.DoubleClickRowCommandExecute, this.DoubleClickRowCommandCanExecute);
	}

	public IDataSeries SelectedSeries
	{
		get { return this.GetProperty(() => this.SelectedSeries); }
		set { this.SetProperty(() => this.SelectedSeries, value); }
	}

	public object SelectedItem
	{
		get { return this.GetProperty(() => this.SelectedItem); }
		set
		{
			this.SetProperty(() => this.SelectedItem,
				value,
				() => this.SelectedItemChanged(value));
		}
	}

	public object SelectedObject
	{
		get { return this.GetProperty(() => this.SelectedObject); }
		set { this.SetProperty(() => this.SelectedObject, value); }
	}

	public ObservableCollection<TreeNodeViewModel3> GroupsSource
	{
		get { return this.GetProperty(() => this.GroupsSource); }
		set { this.SetProperty(() => this.GroupsSource, value); }
	}

	private void SelectedItemChanged(object pSelectedItem)
	{
		// Both are cleared first, so choosing a node that is not a series leaves no stale
		// selection and disables both commands.
		this.SelectedObject = null;
		this.SelectedSeries = null;

		// CandlePartSeries is tested first and sets only the series; an indicator series also
		// exposes its indicator as SelectedObject.
		if(pSelectedItem is CandlePartSeries candlePartSeries)
		{
			this.SelectedSeries = candlePartSeries;
			return;
		}

		if(pSelectedItem is IndicatorSeries indicatorSeries)
		{
			this.SelectedObject = indicatorSeries.Indicator;
			this.SelectedSeries = indicatorSeries;
		}
	}

	public ICommand OkCommand
	{
		get { return this._okCommand; }
	}

	private bool OkCommandCanExecute()
	{
		return this.SelectedSeries != null;
	}

	private void OkCommandExecute()
	{
	}

	public ICommand DoubleClickRowCommand
	{
		get { return this._doubleClickRowCommand; }
	}

	private bool DoubleClickRowCommandCanExecute()
	{
		return this.SelectedSeries != null;
	}

	private void DoubleClickRowCommandExecute()
	{
		ICurrentDialogService currentDialogService = this.GetService<ICurrentDialogService>();
		// The dialog closes as if its default button were pressed. First throws
		// InvalidOperationException when no command is marked default.
		currentDialogService.Close(currentDialogService.UICommands.First(pCommand => pCommand.IsDefault));
	}
}
