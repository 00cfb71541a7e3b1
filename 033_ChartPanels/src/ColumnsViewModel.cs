/*
 * Manages the columns shown in a panel. A fixed catalog of column types, split into a general
 * group and an analytical group, is shared by every instance. Beside it sits an ordered observable
 * list of the columns in use. Commands add a fresh column from the selected catalog entry, delete
 * the selected column, or move it up or down. Columns that join the list are subscribed to, and
 * each alert they raise becomes a highlighted chart marker handed to the alerts provider.
 * AvailableColumnsSource stays null until InitializeAsync or its setter assigns it.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using SyveFen.TradingModule;
using SyveFen.TradingModule.Columns;
using DevExpress.Mvvm;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using Utils.Common.Logging;

/// <summary>
/// Commands are wired in the constructor. The catalog is loaded separately through InitializeAsync.
/// </summary>
[Guid("F1D1C8EA-66B5-428B-B135-53831256FD78")]
internal sealed class ColumnsViewModel : ViewModelBase, ISupportInitializeAsync
{
	#region Fields

	/// <summary>
	/// Supplies the selected instrument whose unique name is stamped on each alert marker.
	/// </summary>
	private readonly SmartDomViewModel _instance;
	/// <summary>
	/// Supplies the Id and LayoutId recorded on each alert marker.
	/// </summary>
	private readonly IPanelViewModel _panelViewModel;
	private readonly IAlertsSettingsProvider _dockingDataProvider;
	/// <summary>
	/// Taken only by DeleteCommand, so the selection change and the removal happen as one step.
	/// </summary>
	private object _syncRoot = new object();

	/// <summary>
	/// The catalog is static and lazy, so it is built at most once per process and shared by all
	/// instances. Each entry holds a factory lambda rather than a column. Group titles are passed
	/// as delegates, not fixed strings.
	/// </summary>
	private static readonly Lazy<IEnumerable<ColumnsViewModel2>> _availableColumnsLazy = new(() =>
	{
		return new[]
		{
			new ColumnsViewModel2(() => Strings.GeneralColumnsGroup)
			{
				ColumnsSource = new ObservableCollection<ColumnViewModel>
				{
					new(() => new PriceColumn()),
					new(() => new Limits { Side = Side.Bid }),
					new(() => new Limits { Side = Side.Offer }),
					new(() => new BothLimits()),
					new(() => new BothOrders()),
					new(() => new Orders { Side = Side.Bid }),
					new(() => new Orders { Side = Side.Offer }),
					new(() => new Queue()),
					new(() => new PnL()),
                    new(() => new LatestTradeQuantityColumn()),
				}
			},
			new ColumnsViewModel2(() => Strings.AnalyticalColumnsGroup)
			{
				ColumnsSource = new ObservableCollection<ColumnViewModel>
				{
					new(() => new HistogramColumn()),
					new(() => new InformationalColumn { Type = InformationalColumn.InformationType.HistogramVolume }),
					new(() => new BuySellColumn { IsBuy = true }),
					new(() => new BuySellColumn { IsBuy = false }),
					new(() => new DomChanges()),
					new(() => new NotesColumn())
				}
			}
		};
	});

	#endregion

	#region Constructor

	public ColumnsViewModel(
		SmartDomViewModel instance,
		IPanelViewModel panelViewModel,
		IAlertsSettingsProvider dockingDataProvider
		)
	{
		if (instance == null)
			throw new ArgumentNullException(nameof(instance));
		if (panelViewModel == null)
			throw new ArgumentNullException(nameof(panelViewModel));
		if (dockingDataProvider == null)
			throw new ArgumentNullException(nameof(dockingDataProvider));

		_instance = instance;
		_panelViewModel = panelViewModel;
		_dockingDataProvider = dockingDataProvider;

        // Assigning through the property attaches the CollectionChanged handler before any command
        // can add a column.
        ColumnsSource = new ObservableCollection<IColumn>();
        #region AddCommand

        // The enable check requires a ColumnViewModel to be selected in the catalog.
        AddCommand = new DelegateCommand(() =>
        {
            var columnModel = (ColumnViewModel)SelectedAvailableColumn!;
            var newColumn = columnModel.CreateModel();

            // The match is on the exact runtime type. An Orders entry set to Offer therefore
            // matches an existing Orders column set to Bid.
            var existingColumn = ColumnsSource.FirstOrDefault(x => x.GetType() == newColumn.GetType());

            // There are three cases. If a column of the same type exists, its settings are copied.
            // If not, but the list has columns, shared settings come from the first column. If the
            // list is empty, the new column keeps its defaults.
            if (existingColumn == null && ColumnsSource.Any())
            {
                var defaultColumn = (BaseColumn)ColumnsSource.First();

                // The template here is a different column type, so only public writable properties
                // that the new type also declares are copied. Name and Side are skipped so the new
                // column keeps its own.
                foreach (var prop in defaultColumn.GetType().GetProperties())
                {
                    // Each property has its own try block, so one failing getter or setter is
                    // logged and the rest are still copied.
                    try
                    {
                        if (prop.CanWrite)
                        {
                            if (prop.Name == "Name" || prop.Name == "Side")
                                continue;

                            if (newColumn.GetType().GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public) == null)
                                continue;

                            newColumn.GetType().GetProperty(prop.Name)?.SetValue(newColumn, prop.GetValue(defaultColumn));
                        }
                    }
                    catch (Exception exception)
                    {
                        this.LogError("Column add error", exception, true);
                    }
                }
            }
            else if(existingColumn != null)
            {
                foreach (var prop in newColumn.GetType().GetProperties())
                {
                    try
                    {
                        // A NotesColumn copied from another NotesColumn starts without the
                        // existing notes. A column offered as a buy and a sell variant keeps its
                        // own side. All other writable properties are copied.
                        if (newColumn.GetType() == typeof(NotesColumn) && prop.Name == "Notes")
                            continue;

                        // Example: adding the Offer Orders entry while a Bid Orders column exists
                        // copies every other setting but leaves Side as Offer.
                        if (newColumn is Limits or Orders or BuySellColumn && prop.Name is "Side" or "IsBuy")
                            continue;

                        if (prop.CanWrite)
                        {
                            if (existingColumn.GetType().GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public) == null)
                                continue;

                            newColumn.GetType().GetProperty(prop.Name)?.SetValue(newColumn, prop.GetValue(existingColumn));
                        }
                    }
                    catch (Exception exception)
                    {
                        this.LogError("Column add error", exception, true);
                    }
                }
            }

            // The Add raises CollectionChanged, which subscribes the new column to alerts.
            ColumnsSource.Add(newColumn);
        }, () => SelectedAvailableColumn is ColumnViewModel);
        #endregion

        #region DeleteCommand

        DeleteCommand = new DelegateCommand(() => {
            try
            {
                lock (_syncRoot)
                {
                    var selectedColumn = SelectedColumn;
                    // The selection moves to the column after the deleted one, clamped to the last
                    // index. With three columns and the first one deleted, index is min(1, 2) = 1.
                    // The second column is selected and then shifts to position 0 once the first
                    // is removed.
                    var index = Math.Min(ColumnsSource.IndexOf(selectedColumn!) + 1, ColumnsSource.Count - 1);
                    SelectedColumn = index < 0 ? null : ColumnsSource[index];
                    ColumnsSource.Remove(selectedColumn!);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Column delete error", exception, true);
            }
        }, () => SelectedColumn != null);

        #endregion
        #region UpCommand

        // The enable check allows moving up only when the selected column is found at index 1 or
        // later.
        UpCommand = new DelegateCommand(() => {
                var index = ColumnsSource.IndexOf(SelectedColumn!);
                ColumnsSource.Move(index, index - 1);
            }, () => ColumnsSource.IndexOf(SelectedColumn!) > 0);

        #endregion
        #region DownCommand

        // The enable check requires the selection to be in the list and not already last.
        DownCommand = new DelegateCommand(() => {
                var index = ColumnsSource.IndexOf(SelectedColumn!);
                ColumnsSource.Move(index, index + 1);

            }, () => {
                var index = ColumnsSource.IndexOf(SelectedColumn!);
                return index > -1 && index < ColumnsSource.Count - 1;
            });

        #endregion
    }

    #endregion

    #region Commands

    public ICommand AddCommand { get; }

    public ICommand DeleteCommand { get; }

    public ICommand UpCommand { get; }

    public ICommand DownCommand { get; }

    #endregion

    #region ColumnsSource

    private ObservableCollection<IColumn>? _columnsSource;

    /// <summary>
    /// The setter moves the CollectionChanged handler from the old collection to the new one. It
    /// then subscribes to alerts from every column already in the new collection and raises
    /// PropertyChanged.
    /// </summary>
    public ObservableCollection<IColumn> ColumnsSource
    {
        get => _columnsSource!;
        set
        {
            if (_columnsSource == value)
                return;

            if (_columnsSource != null)
                _columnsSource.CollectionChanged -= OnColumnsCollectionChanged;

            _columnsSource = value;

			if (_columnsSource != null)
                _columnsSource.CollectionChanged += OnColumnsCollectionChanged;

            ColumnsCollectionChanged(_columnsSource);
            RaisePropertyChanged(nameof(ColumnsSource));
        }
    }

    private void OnColumnsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Add and Remove change alert subscriptions. Move, as used by the up and down
        // commands, keeps the same items, so their handlers stay attached.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                ColumnsCollectionChanged(e.NewItems?.OfType<IColumn>());
                break;

            case NotifyCollectionChangedAction.Remove:
                ColumnsCollectionRemoved(e.OldItems?.OfType<IColumn>());
                break;
        }
    }

    private void ColumnsCollectionChanged(IEnumerable<IColumn>? columns)
    {
        // A null sequence, such as missing NewItems, is treated as empty.
        foreach (var item in columns ?? Enumerable.Empty<IColumn>())
            item.NewAlert += OnNewAlert;
    }

    private void ColumnsCollectionRemoved(IEnumerable<IColumn>? columns)
    {
        foreach (var item in columns ?? Enumerable.Empty<IColumn>())
            item.NewAlert -= OnNewAlert;
    }

    /// <summary>
    /// Builds a marker from the alert's colours, message and sound. It adds the current instrument
    /// name (empty when none is selected), local time, and the panel's Id and LayoutId, then
    /// highlights it and enables it through the provider.
    /// </summary>
    private void OnNewAlert(object? sender, ColumnAlertEventArgs e)
    {
        var par = e.Parameter;
        var marker = new ChartMarker()
        {
            Background = par.Background,
            Message = par.Message,
            Foreground = par.Foreground,
			Instrument = _instance.SelectedInstrument?.UniqueName ?? string.Empty,
			Time = DateTime.Now,
            Key = par.Sound,
            Caption = _panelViewModel.Id,
            LayoutId = _panelViewModel.LayoutId
        };
        marker.SetIsHighlighted(true);
        _dockingDataProvider.SetNotifierEnabled(marker, true);
    }

	#endregion

	#region AvailableColumnsSource

	private IEnumerable<ColumnsViewModel2>? _availableColumnsSource;

	public IEnumerable<ColumnsViewModel2> AvailableColumnsSource
	{
		get => _availableColumnsSource!;
		set => SetValue(ref _availableColumnsSource, value);
	}

	#endregion

	#region SelectedAvailableColumn

	private object? _selectedAvailableColumn;

	public object? SelectedAvailableColumn
    {
        get => _selectedAvailableColumn;
        set => SetProperty(ref _selectedAvailableColumn, value);
    }

	#endregion

	#region SelectedColumn

	private IColumn? _selectedColumn;

	public IColumn? SelectedColumn
	{
		get => _selectedColumn;
		set => SetProperty(ref _selectedColumn, value);
	}

	#endregion

	#region InitializeAsync

	/// <summary>
	/// Guards InitializeAsync so repeat calls return at once after the first one completes.
	/// </summary>
	private bool _isInitialized;

	public bool IsInitialized
	{
		get => _isInitialized;
		private set => _isInitialized = value;
	}

	public async Task InitializeAsync()
	{
		if (IsInitialized)
			return;

		// If the lazy catalog already exists, it is read directly. Otherwise it is built on a
		// thread-pool thread. The default Lazy mode lets only one caller run the factory, even
		// when several instances start together.
		AvailableColumnsSource = _availableColumnsLazy.IsValueCreated 
			? _availableColumnsLazy.Value 
			: await Task.Run(() => _availableColumnsLazy.Value);

		IsInitialized = true;
	}

	#endregion
}
