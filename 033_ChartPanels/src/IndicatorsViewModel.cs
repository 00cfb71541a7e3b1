/*
 * Drives a dialog that manages a chart's indicators. It builds a categorized tree of indicators
 * that can be added, lists the ones already on the chart's panels, and lets the user add, delete
 * and reorder them. RefreshAsync must run first: on a worker thread it saves the chart template
 * for Cancel, sorts the panels and collects the current indicators, then assigns the collections.
 * Selecting a tree node creates a preview indicator held in _creatingIndicator, and the add
 * command turns it into a real indicator on a panel. Cancel reapplies the saved template, and
 * Close clears the lists unless Cancel already did.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using static SyveFen.Chartingg.ChartControl;
using SyveFen.Indicators.IndicatorsParameters;
using SyveFen.Indicators.other;
using OBVENO.Indicators;
using OBVENO.Strategies.Chart;
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Serialization;

[Guid("814B3ED9-8190-41E7-A135-4DCFF516FCF0")]
internal sealed class IndicatorsViewModel : LoggerSourceViewModelBase, IWithDefaultDialogSize
{
    /// <summary>
    /// Sentinel panel ids looked up once. AddAsync(Indicator) treats an indicator whose Panel
    /// equals either one as a request for a new panel, and SynchronizePanels never removes them
    /// from a data provider's panel list.
    /// </summary>
    private static readonly string CreateNewPanelId = EmbeddedStringLoader.Lookup(1805348428);
    private static readonly string CreateNewOnSeparatePanePanelId = EmbeddedStringLoader.Lookup(1805347145);

    private readonly ChartViewModel _chart;
    private readonly IChartView _chartView;
    private readonly IndicatorSerializationBinder _indicatorBinder;
    private readonly IAccountInfoProvider _accountInfoProvider;
    private readonly ISerializer _serializer;
    private readonly IChartStrategyManager _strategyManager;
    /// <summary>
    /// The object the dialog was opened for. LoadIndicators preselects the matching indicator, or
    /// this object itself when none matches.
    /// </summary>
    private readonly object _initiatorObject;

    /// <summary>
    /// Serialized chart template captured by LoadIndicators and reapplied by OnCancelCommand. It
    /// stays null until RefreshAsync has run, and then Cancel only clears the lists.
    /// </summary>
    private byte[] _defaultTemplate;
    /// <summary>
    /// Preview indicator built by GetIndicator for the selected tree node. SetSelectedIndicator
    /// disposes it when another node is chosen, and AddAsync(Indicator) disposes the instance it is
    /// given after making a fresh copy.
    /// </summary>
    private Indicator _creatingIndicator;
    private ObservableCollection<object> _currentIndicatorsSource;
    private object _selectedIndicator;
    private ObservableCollection<TreeNodeViewModel2> _availableIndicatorsSource;
    private ObservableCollection<TreeNodeViewModel2> _filteredAvailableIndicatorsSource;
    private TreeNodeViewModel2 _selectedAvailableIndicator;
    private string _searchIndicatorText;
    private Size _defaultDialogSize;
    private object _selectedObject;
    private bool _isBusy;
    /// <summary>
    /// Adding while OnAddCommand runs. In that state OK and Cancel are disabled and OnCloseCommand
    /// refuses to close.
    /// </summary>
    private PendingChange _currentState;
    /// <summary>
    /// Set by Cancel so the close that follows skips clearing and refreshing panel data.
    /// OnCloseCommand resets it.
    /// </summary>
    private bool _isCanceled;

    private readonly IAsyncCommand _addCommand;
    private readonly IDelegateCommand _deleteCommand;
    private readonly IDelegateCommand _downCommand;
    private readonly IDelegateCommand _upCommand;
    private readonly ICommand _closeCommand;
    private readonly DelegateCommand _okCommand;
    private readonly DelegateCommand _cancelCommand;
    private readonly ICommand _valueChangedCommand;

    public IndicatorsViewModel(ChartViewModel chart, IChartView chartView, IndicatorSerializationBinder indicatorBinder, IAccountInfoProvider accountInfoProvider, ISerializer serializer, IChartStrategyManager strategyManager, object initiatorObject = default)
    {
        if (chart is null)
            throw new ArgumentNullException(nameof(chart));
        if (chartView is null)
            throw new ArgumentNullException(nameof(chartView));
        if (indicatorBinder is null)
            throw new ArgumentNullException(nameof(indicatorBinder));
        if (accountInfoProvider is null)
            throw new ArgumentNullException(nameof(accountInfoProvider));
        if (serializer is null)
            throw new ArgumentNullException(nameof(serializer));
        if (strategyManager is null)
            throw new ArgumentNullException(nameof(strategyManager));

        _chart = chart;
        _chartView = chartView;
        _indicatorBinder = indicatorBinder;
        _accountInfoProvider = accountInfoProvider;
        _serializer = serializer;
        _strategyManager = strategyManager;
        _initiatorObject = initiatorObject;

        DefaultDialogSize = new Size(600.0, 600.0);

        CurrentIndicatorsSource = [];
        AvailableIndicatorsSource = [];
        // Both properties start as the same instance and only diverge once search text is entered.
        FilteredAvailableIndicatorsSource = AvailableIndicatorsSource;

        _addCommand = new AsyncCommand<object>(OnAddCommand, OnAddCommandCanExecute);
        // Enabled when the parameter or SelectedIndicator is set, because OnDeleteCommand falls
        // back to SelectedIndicator when the parameter is null.
        _deleteCommand = new DelegateCommand<object>(OnDeleteCommand, value => SelectedIndicator is not null || value is not null);
        _downCommand = new DelegateCommand(OnDownCommand, OnDownCommandCanExecute);
        _upCommand = new DelegateCommand(OnUpCommand, OnUpCommandCanExecute);
        _closeCommand = new DelegateCommand<CancelEventArgs>(OnCloseCommand);
        // OK and Cancel stay disabled while busy or while an add is pending. OnCurrentStateChanged
        // makes them re-query this condition.
        _okCommand = new DelegateCommand(OnOkCommand, () => !IsBusy && CurrentState == PendingChange.None);
        _cancelCommand = new DelegateCommand(OnCancelCommand, () => !IsBusy && CurrentState == PendingChange.None);
        _valueChangedCommand = new DelegateCommand(OnValueChangedCommand);
    }

    public ObservableCollection<object> CurrentIndicatorsSource
    {
        get => _currentIndicatorsSource;
        set => SetProperty(ref _currentIndicatorsSource, value);
    }

    public object SelectedIndicator
    {
        get => _selectedIndicator;
        // The callback clears the tree selection, so only one of SelectedIndicator and
        // SelectedAvailableIndicator drives SelectedObject at a time.
        set => SetProperty(ref _selectedIndicator, value, () => ApplySelectedIndicator(value));
    }

    public ObservableCollection<TreeNodeViewModel2> AvailableIndicatorsSource
    {
        get => _availableIndicatorsSource;
        set => SetProperty(ref _availableIndicatorsSource, value);
    }

    public ObservableCollection<TreeNodeViewModel2> FilteredAvailableIndicatorsSource
    {
        get => _filteredAvailableIndicatorsSource;
        set => SetProperty(ref _filteredAvailableIndicatorsSource, value);
    }

    public TreeNodeViewModel2 SelectedAvailableIndicator
    {
        get => _selectedAvailableIndicator;
        // Choosing a tree node clears SelectedIndicator and replaces SelectedObject with a preview
        // built from the node.
        set => SetProperty(ref _selectedAvailableIndicator, value, () => SetSelectedIndicator(SelectedAvailableIndicator));
    }

    public Size DefaultDialogSize
    {
        get => _defaultDialogSize;
        set => SetProperty(ref _defaultDialogSize, value);
    }

    public string SearchIndicatorText
    {
        get => _searchIndicatorText;
        // Each change rebuilds FilteredAvailableIndicatorsSource from the full tree.
        set => SetProperty(ref _searchIndicatorText, value, () => OnSearchIndicatorValueChanged(_searchIndicatorText));
    }

    public object SelectedObject
    {
        get => _selectedObject;
        // Commands depend on the edited object, so every change re-queries their CanExecute.
        set => SetProperty(ref _selectedObject, value, OnSelectedObjectChanged);
    }

    public bool IsBusy
    {
        get => _isBusy;
        set => SetProperty(ref _isBusy, value);
    }

    public PendingChange CurrentState
    {
        get => _currentState;
        // The callback re-queries OK and Cancel, whose availability depends on this state.
        set => SetValue(ref _currentState, value, OnCurrentStateChanged);
    }

    /// <summary>
    /// Must run before the dialog is used, because it fills every list and captures the template
    /// that Cancel restores. Loading runs off the calling thread, and the results are assigned
    /// after the await.
    /// </summary>
    public async Task RefreshAsync()
    {
        try
        {
            IsBusy = true;

            var result = await Task.Run(LoadIndicators);

            AvailableIndicatorsSource = result.GetFirst();
            FilteredAvailableIndicatorsSource = result.GetFirst();
            CurrentIndicatorsSource = new ObservableCollection<object>(result.GetSecond());

            // Clearing the tree selection first runs SetSelectedIndicator(null), which sets
            // SelectedObject to null. The next assignment then sets SelectedObject to the
            // preselected indicator.
            if (result.Selected is not null)
                SelectedAvailableIndicator = null;

            SelectedIndicator = result.Selected;
        }
        catch (Exception ex)
        {
            // Failures are logged, and IsBusy is still reset in finally.
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805269099), ex, true);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Runs on the thread pool and returns the tree, the current indicators and the object to
    /// select. The selection falls back to _initiatorObject when no indicator matched it.
    /// </summary>
    private Triple<ObservableCollection<TreeNodeViewModel2>, List<object>, object> LoadIndicators()
    {
        _defaultTemplate = _serializer.Serialize(_chartView.GetTemplate(false, false));

        // Sorting before collecting makes the list follow the engine's panel order.
        _chart.Engine.SortPanels();

        var currentIndicators = new List<object>();
        var selected = GetIndicatorOnInformation(currentIndicators, _initiatorObject);

        return new Triple<ObservableCollection<TreeNodeViewModel2>, List<object>, object>(InitAvailableIndicatorsSource(), currentIndicators, selected ?? _initiatorObject);
    }

    private void OnSelectedObjectChanged()
    {
        OnContextChangedCommand();
    }

    /// <summary>
    /// Add, delete, up and down all depend on the current selection, so each one re-queries
    /// CanExecute.
    /// </summary>
    private void OnContextChangedCommand()
    {
        _addCommand.RaiseCanExecuteChanged();
        _deleteCommand.RaiseCanExecuteChanged();
        _upCommand.RaiseCanExecuteChanged();
        _downCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Models that are not an IndicatorDescriptor, such as IndicatorSettings, are returned
    /// unchanged. A descriptor yields a new indicator whose data provider already lists every
    /// multi-indicator panel id, with default colors applied.
    /// </summary>
    private object GetIndicator(TreeNodeViewModel2 node)
    {
        try
        {
            if (node is null)
                return null;

            if (node.Model is not IndicatorDescriptor descriptor)
                return node.Model;

            var provider = _chart.Engine.CreateDataProvider(descriptor.Type, false);

            foreach (var item in GetMultiIndicatorPanelIds())
            {
                // The provider's panel list is locked here, as it is in AddAsync.
                lock (provider.Panels)
                {
                    provider.Panels.Add(item);
                }
            }

            _creatingIndicator = descriptor.CreateIndicator();

            _creatingIndicator.DataProvider = provider;

            _creatingIndicator.ApplyDefaultColors();

            return _creatingIndicator;
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Error in method IndicatorSetup.InformationCommand <= creating indicators", ex, true);

            return null;
        }
    }

    /// <summary>
    /// A null node only sets SelectedObject to null and leaves any preview alive. A non-null node
    /// clears SelectedIndicator and disposes the previous preview before building a new one.
    /// </summary>
    private void SetSelectedIndicator(TreeNodeViewModel2 node)
    {
        try
        {
            if (node is not null)
                SelectedIndicator = null;

            if (node is not null && _creatingIndicator is not null)
            {
                _creatingIndicator.Dispose();
                _creatingIndicator = null;
            }

            SelectedObject = GetIndicator(node);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Error in method IndicatorSetup.InformationCommand <= creating indicators", ex, true);
        }
    }

    /// <summary>
    /// Walks every panel under the panels lock, skipping ChartStrategy objects, and inserts each
    /// object at index 0, so the result is reversed. For panels A[a1,a2] and B[b1] the list is b1,
    /// a2, a1. If selected is a panel, the last object visited in it wins (a2 for A). Otherwise the
    /// object equal to selected is returned, or null.
    /// </summary>
    private object GetIndicatorOnInformation(IList<object> currentIndicatorsSource, object selected)
    {
        object availableIndicatorsSourceSelectedIndicator = null;

        var panels = _chart.Engine.Panels;

        lock (panels)
        {
            foreach (var panel in panels)
            {
                foreach (object currentIndicator in (List<object>)panel.GetListOfObjects)
                {
                    if (currentIndicator is ChartStrategy)
                        continue;

                    currentIndicatorsSource.Insert(0, currentIndicator);

                    if (selected == panel)
                        availableIndicatorsSourceSelectedIndicator = currentIndicator;

                    if (selected == currentIndicator)
                        availableIndicatorsSourceSelectedIndicator = currentIndicator;
                }
            }
        }

        return availableIndicatorsSourceSelectedIndicator;
    }

    /// <summary>
    /// Rebuilds the list from the engine on the calling thread, then swaps the collection and
    /// reselects on the GUI thread. The rebuild brings the list back in line with the engine's
    /// order after an add or a move.
    /// </summary>
    private void OnSelectedIndicatorChanged(object value)
    {
        var currentIndicators = new List<object>();

        var availableIndicatorsSourceSelectedIndicator = GetIndicatorOnInformation(currentIndicators, value);

        this.GuiAsync(() =>
        {
            CurrentIndicatorsSource = new ObservableCollection<object>(currentIndicators);

            // Falls back to the passed value when nothing in the panels matched it.
            if (availableIndicatorsSourceSelectedIndicator is not null)
                SelectedIndicator = availableIndicatorsSourceSelectedIndicator;
            else if (value is not null)
                SelectedIndicator = value;
        });
    }

    /// <summary>
    /// Drops categories without children, sorts each category's children with
    /// IndicatorTitleComparer into FilteredItemsSource, and orders the categories by title with the
    /// default comparer.
    /// </summary>
    private ObservableCollection<TreeNodeViewModel2> InitAvailableIndicatorsSource()
    {
        var resultingNodes = BuildAvailableIndicatorsResultingNodes().ToArray();

        return new ObservableCollection<TreeNodeViewModel2>(SortSubtreeNodes(resultingNodes.Where(x => x.ItemsSource.Any()).Select(node =>
            {
                node.FilteredItemsSource = new ObservableCollection<TreeNodeViewModel2>(SortSubtreeNodes(node.ItemsSource));

                return node;
            }).OrderBy(x => x.Title)));
    }

    /// <summary>
    /// A lazy iterator that ToArray in InitAvailableIndicatorsSource forces. Categories are keyed
    /// by title: the first descriptor of an unseen category creates its node, and later descriptors
    /// with the same category are appended as children. Types without CategoryAttribute fall into
    /// one looked-up default category.
    /// </summary>
    private IEnumerable<TreeNodeViewModel2> BuildAvailableIndicatorsResultingNodes()
    {
        var categories = new Dictionary<string, TreeNodeViewModel2>();

        var orderClusterNode = GetOrderClusterNode();

        categories.Add(orderClusterNode.Title, orderClusterNode);

        yield return orderClusterNode;

        // Descriptors whose source label needs an account feature the account lacks are left out.
        var descriptors = _indicatorBinder.GetTypeInfos().Where(IsValid).ToArray();

        foreach (var descriptor in descriptors)
        {
            var category = descriptor.Type.GetCustomAttribute<CategoryAttribute>(true)?.Category ?? EmbeddedStringLoader.Lookup(1805270912);

            if (categories.ContainsKey(category))
            {
                var parent = categories[category];

                parent.ItemsSource.Add(new TreeNodeViewModel2(descriptor, parent)
                {
                    Title = descriptor.Name,
                });

                continue;
            }

            var node = new TreeNodeViewModel2(this, new[] { descriptor })
            {
                Title = category,
            };

            categories.Add(node.Title, node);

            yield return node;
        }

        var settingsList = new IndicatorSettings[0];

        var settingsCategory = EmbeddedStringLoader.Lookup(1805270924);

        // If a descriptor category already uses the settings title, the settings are appended to
        // that node and no separate node is yielded.
        if (categories.ContainsKey(settingsCategory))
        {
            var parent = categories[settingsCategory];

            parent.ItemsSource.AddRange(settingsList.Select(settings => new TreeNodeViewModel2(settings, parent)
            {
                Title = settings.ToString(),
            }));

            yield break;
        }

        var settingsNode = new TreeNodeViewModel2(this, settingsList)
        {
            Title = settingsCategory,
        };

        categories.Add(settingsNode.Title, settingsNode);

        yield return settingsNode;
    }

    /// <summary>
    /// The first category always holds the settings that IsAvailableForChartBox accepts for the
    /// current market feed, sorted by their ToString text. Its title is a fixed literal.
    /// </summary>
    private TreeNodeViewModel2 GetOrderClusterNode()
    {
        var indicatorSettings = new IndicatorSettings[]
        {
            new MarketProfiliesSettings()
        }.Where(x => IsAvailableForChartBox(x)).OrderBy(x => x.ToString());

        var node = new TreeNodeViewModel2(this, indicatorSettings)
        {
            Title = "Ценовой график"
        };

        return node;
    }

    /// <summary>
    /// Matching uses the text after ToEnglish. Blank text restores a copy of the full tree and
    /// expands every node. Otherwise only top-level nodes whose ApplyFilter returns true are kept.
    /// </summary>
    private void OnSearchIndicatorValueChanged(string value)
    {
        value = value.ToEnglish();

        if (value.IsNullOrWhiteSpace())
        {
            FilteredAvailableIndicatorsSource = new ObservableCollection<TreeNodeViewModel2>(AvailableIndicatorsSource);

            foreach (var node in FilteredAvailableIndicatorsSource)
                node.ExpandAll();
        }
        else
            FilteredAvailableIndicatorsSource = new ObservableCollection<TreeNodeViewModel2>
            (
                AvailableIndicatorsSource.Where(x => x.ApplyFilter(value))
            );
    }

    /// <summary>
    /// Settings unavailable for this chart return null, which the caller then applies as the
    /// selection. The panel is built, initialized and added on a worker thread. Its objects are
    /// then listed and synchronized after the await, and the last one is returned as the new
    /// selection.
    /// </summary>
    private async Task<object> AddAsync(IndicatorSettings settings)
    {
        if (!IsAvailableForChartBox(settings))
            return null;

        var resultingNodes = await Task.Run(() =>
        {
            var panel = settings.GetPanel(_chart);

            panel.Indicator.Init();

            _chart.Engine.AddPanel(panel);

            return panel.GetListOfObjects;
        });

        object selected = null;

        foreach (object item in resultingNodes)
        {
            CurrentIndicatorsSource.Add(item);

            SynchronizePanels(item);

            selected = item;
        }

        return selected;
    }

    /// <summary>
    /// The given indicator is a preview. A fresh instance is created by name through the binder
    /// with a new data provider, it takes over the preview's Panel choice, and the preview is
    /// disposed.
    /// </summary>
    private async Task<object> AddAsync(Indicator indicator)
    {
        var indicatorType = indicator.GetType();

        var dataProvider = _chart.Engine.CreateDataProvider(indicatorType, true);

        foreach (var panelId in GetMultiIndicatorPanelIds())
        {
            lock (dataProvider.Panels)
                dataProvider.Panels.Add(panelId);
        }

        var panelName = indicator.Panel;

        var newIndicator = await Task.Run(() => _indicatorBinder.CreateIndicator(_indicatorBinder.GetIndicatorName(indicator), dataProvider));

        newIndicator.Panel = panelName;

        indicator.Dispose();

        var newPanels = _chart.Engine.Panels;

        if (panelName == CreateNewPanelId || panelName == CreateNewOnSeparatePanePanelId)
        {
            IndicatorPanel panel;

            // For the separate-pane sentinel the new id is one more than the largest numeric panel
            // id. Ids "1", "3" and "abc" give "4", and if no id parses the result is "1".
            if (panelName != CreateNewPanelId)
            {
                int maxId = 0;

                lock (newPanels)
                {
                    foreach (var newPanel in newPanels)
                        if (int.TryParse(newPanel.Id, out int newPanelId) && newPanelId > maxId)
                            maxId = newPanelId;
                }

                maxId++;

                panel = new IndicatorPanel(_indicatorBinder, _strategyManager, _chart)
                {
                    Id = maxId.ToString(),
                };
            }
            else
                panel = new IndicatorPanel(CreateNewPanelId, _indicatorBinder, _strategyManager, _chart);

            // The indicator's provider must list the panel it now lives on, even though the id was
            // not among the multi-indicator panels when the provider was built.
            if (!newIndicator.DataProvider.Panels.Contains(panel.Id))
                newIndicator.DataProvider.Panels.Add(panel.Id);

            newIndicator.Panel = panel.Id;

            panel.AddIndicator(newIndicator);

            _chart.Engine.AddPanel(panel);
        }
        else
        {
            // Otherwise the indicator joins the existing panel whose Id equals the chosen name,
            // searched under the panels lock.
            lock (newPanels)
                newPanels.FirstOrDefault(x => x.Id == panelName)?.AddIndicator(newIndicator);
        }

        CurrentIndicatorsSource.Add(newIndicator);

        SynchronizePanels(newIndicator);

        return newIndicator;
    }

    /// <summary>
    /// Copies the ids under the lock so callers can iterate them without holding it. The new-panel
    /// sentinel is excluded.
    /// </summary>
    private IEnumerable<string> GetMultiIndicatorPanelIds()
    {
        var panels = _chart.Engine.Panels;

        lock (panels)
            return panels.Where(x => x.IsSupportedMultiIndicators && x.Id != CreateNewPanelId).Select(x => x.Id).ToArray();
    }

    /// <summary>
    /// Null is ignored, so clearing SelectedIndicator leaves SelectedObject, such as a preview,
    /// untouched.
    /// </summary>
    private void ApplySelectedIndicator(object value)
    {
        if (value is null)
            return;

        SelectedAvailableIndicator = null;

        SynchronizePanels(value);

        SelectedObject = value;
    }

    /// <summary>
    /// Makes the indicator's provider panel list equal to the multi-indicator panel ids plus any
    /// sentinels it already holds. With multi panels {"1","2"} and a provider list
    /// {"2","5",sentinel}, "1" is added and "5" removed, leaving {"2",sentinel,"1"}. Values that
    /// are not indicators, or that have no provider panel list, are skipped, and the latter case is
    /// logged as a warning.
    /// </summary>
    private void SynchronizePanels(object value)
    {
        if (value is not Indicator indicator)
            return;

        var panelIds = GetMultiIndicatorPanelIds().ToArray();

        var indicatorPanels = indicator.DataProvider?.Panels;

        if (indicatorPanels is null)
        {
            LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805269462), indicator);

            return;
        }

        foreach (var panelId in panelIds.Where(x => x is not null))
        {
            if (!indicatorPanels.Contains(panelId))
                indicatorPanels.Add(panelId);
        }

        // ToList copies the list so ids can be removed while iterating.
        foreach (var panelId in indicatorPanels.ToList())
        {
            if (panelId != CreateNewPanelId && panelId != CreateNewOnSeparatePanePanelId && !panelIds.Contains(panelId))
                indicatorPanels.Remove(panelId);
        }
    }

    private void OnClear()
    {
        AvailableIndicatorsSource.Clear();
        FilteredAvailableIndicatorsSource.Clear();
        CurrentIndicatorsSource.Clear();
    }

    private bool IsAvailableForChartBox(IndicatorSettings settings) => IsAvailableForChartBox(settings, false, false);

    /// <summary>
    /// The chart's market-feed and market checks are passed to the settings, so availability
    /// follows the loaded instrument.
    /// </summary>
    private bool IsAvailableForChartBox(IndicatorSettings settings, bool isSupported, bool isEnabled) => settings.IsAvailableForChartBox(_chart.Engine.HasMarketFeed(), _chart.Engine.IsRussianMarket(), isSupported, isEnabled);

    private void OnCurrentStateChanged()
    {
        _okCommand.RaiseCanExecuteChanged();
        _cancelCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Sorts with IndicatorTitleComparer, which pushes one looked-up title to the end of its level.
    /// </summary>
    private static IEnumerable<TreeNodeViewModel2> SortSubtreeNodes(IEnumerable<TreeNodeViewModel2> tree) => tree.OrderBy(x => x.Title, IndicatorTitleComparer.Default());

    /// <summary>
    /// Descriptors with a blank source label are always shown. Any other descriptor needs the
    /// account to have that feature.
    /// </summary>
    private bool IsValid(IndicatorDescriptor descriptor) => descriptor.GetSourceLabel().IsNullOrWhiteSpace() || _accountInfoProvider.CheckFeature(descriptor.GetSourceLabel());

#region Commands

    #region AddCommand

    public IAsyncCommand AddCommand => _addCommand;

    /// <summary>
    /// Requires a chart with series and loaded candles, a non-null parameter, and a parameter other
    /// than the current selection, so the selected indicator is not added again.
    /// </summary>
    private bool OnAddCommandCanExecute(object value) => _chart?.Engine?.Series is not null && _chart?.Engine?.Candles?.HasCandles is true && value is not null && value != SelectedIndicator;

    private async Task OnAddCommand(object value)
    {
        var vm = value as TreeNodeViewModel2;

        // Tree nodes become a preview via GetIndicator. Any other parameter is used as it is.
        var node = vm is not null ? GetIndicator(vm) : value;

        try
        {
            CurrentState = PendingChange.Adding;

            var task = node switch
            {
                IndicatorSettings indicatorSettings => AddAsync(indicatorSettings),
                Indicator indicator => AddAsync(indicator),
                _ => null,
            };

            // Unsupported types return here, and finally still resets the state.
            if (task is null)
                return;

            // If adding takes more than 100 ms, the dialog turns busy and clears every selection
            // so nothing is edited mid-change. Short adds leave the UI untouched.
            if (await Task.WhenAny(task, Task.Delay(100)) != task)
            {
                IsBusy = true;
                SelectedAvailableIndicator = null;
                SelectedIndicator = null;
                SelectedObject = null;
            }

            var internalSelected = await task;

            SelectedAvailableIndicator = null;
            SelectedIndicator = internalSelected;
            SelectedObject = internalSelected;

            // Rebuilds the current list from the engine so it matches the panel order after
            // AddAsync appended to it.
            OnSelectedIndicatorChanged(internalSelected);

            _chart.DrawNow(ChartChangedArgs.IndicatorsChanged);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Error in method IndicatorSetup.AddCommand", ex, true);
        }
        finally
        {
            // The state and busy flag are reset on the GUI thread, because this method can resume
            // elsewhere.
            this.GuiAsync(() =>
            {
                CurrentState = PendingChange.None;
                IsBusy = false;
            });
        }
    }

    #endregion

    #region DeleteCommand

    public IDelegateCommand DeleteCommand => _deleteCommand;

    /// <summary>
    /// Removes the value, or SelectedIndicator when the parameter is null, from every panel. Panels
    /// left empty are collected first and removed afterwards, so the panel list is not changed
    /// while it is being enumerated. Selection then moves to the first remaining list entry, or
    /// null.
    /// </summary>
    private void OnDeleteCommand(object value)
    {
        try
        {
            var removedPanels = new List<SyveFen.Indicators.other.IPanel>();

            value ??= SelectedIndicator;

            var panels = _chart.Engine.Panels;

            lock (panels)
            {
                foreach (var panel in panels)
                {
                    panel.RemoveIndicator(value);

                    if (panel.IsEmpty)
                        removedPanels.Add(panel);
                }

                foreach (var panel in removedPanels)
                    _chart.Engine.RemovePanel(panel);
            }

            if (SelectedObject == value)
                SelectedObject = null;

            CurrentIndicatorsSource.Remove(value);

            // Rebuilds the preview for the still-selected tree node, if any, before the list
            // selection is reset.
            SetSelectedIndicator(SelectedAvailableIndicator);

            SelectedIndicator = CurrentIndicatorsSource?.FirstOrDefault();

            _chart.DrawNow(ChartChangedArgs.IndicatorsChanged);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Error in method IndicatorSetup.DeleteCommand", ex, true);
        }
    }

    #endregion

    #region DownCommand

    public IDelegateCommand DownCommand => _downCommand;

    private bool OnDownCommandCanExecute()
    {
        var selectedIndicator = SelectedIndicator;

        var currentIndicatorsSource = CurrentIndicatorsSource;

        // Enabled unless the selected indicator is the last entry of the list.
        return selectedIndicator is not null && currentIndicatorsSource.IndexOf(selectedIndicator) < currentIndicatorsSource.Count - 1;
    }

    /// <summary>
    /// First asks each panel to move the indicator within itself; Any stops at the first panel that
    /// succeeds. If none does, the indicator's whole panel moves one place toward the start of the
    /// engine list. Because GetIndicatorOnInformation reverses that order, the panel's entries then
    /// appear lower in the dialog list.
    /// </summary>
    private void OnDownCommand()
    {
        var indicator = SelectedIndicator;

        if (indicator is null)
            return;

        var panels = _chart.Engine.Panels;

        lock (panels)
        {
            if (!panels.Any(x => x.MoveIndicator(indicator, false)))
            {
                var panel = panels.FirstOrDefault(x => x.ContainsIndicator(indicator));

                if (panel is not null)
                {
                    var index = panels.IndexOf(panel);

                    if (index > 0)
                    {
                        panels.RemoveAt(index);
                        panels.Insert(index - 1, panel);
                        OnSelectedIndicatorChanged(panel);
                    }
                }
            }
        }

        // Rebuilds the list and reselects the moved indicator, then redraws the chart.
        OnSelectedIndicatorChanged(indicator);

        _chart.DrawNow(ChartChangedArgs.IndicatorsChanged);
    }

    #endregion

    #region UpCommand

    public IDelegateCommand UpCommand => _upCommand;

    private bool OnUpCommandCanExecute()
    {
        var selectedIndicator = SelectedIndicator;

        // Enabled unless the selected indicator is first in the list.
        return selectedIndicator is not null && CurrentIndicatorsSource.IndexOf(selectedIndicator) > 0;
    }

    /// <summary>
    /// Mirrors OnDownCommand. Moving the panel one place toward the end of the engine list shows
    /// its entries higher in the reversed dialog list, and a panel already last stays put.
    /// </summary>
    private void OnUpCommand()
    {
        var indicator = SelectedIndicator;

        if (indicator is null)
            return;

        var panels = _chart.Engine.Panels;

        lock (panels)
        {
            if (!panels.Any(x => x.MoveIndicator(indicator, true)))
            {
                var panel = panels.FirstOrDefault(x => x.ContainsIndicator(indicator));

                if (panel is not null)
                {
                    var index = panels.IndexOf(panel);

                    if (index < panels.Count - 1)
                    {
                        panels.RemoveAt(index);
                        panels.Insert(index + 1, panel);
                    }
                }
            }
        }

        OnSelectedIndicatorChanged(indicator);

        _chart.DrawNow(ChartChangedArgs.IndicatorsChanged);
    }

    #endregion

    #region CloseCommand

    public ICommand CloseCommand => _closeCommand;

    /// <summary>
    /// Closing is cancelled while an add is pending. After a normal close the lists are cleared and
    /// every panel refreshes its data. After a Cancel that work is already done, so only the flag
    /// is reset. Panels are sorted in both cases.
    /// </summary>
    private void OnCloseCommand(CancelEventArgs args)
    {
        if (CurrentState != PendingChange.None)
        {
            args.Cancel = true;

            return;
        }

        if (!_isCanceled)
        {
            OnClear();

            foreach (var panel in _chart.Engine.Panels)
                panel.RefreshData();
        }

        _isCanceled = false;

        _chart.Engine.SortPanels();
    }

    #endregion

    #region OkCommand

    public DelegateCommand OkCommand => _okCommand;

    private void OnOkCommand()
    {
    }

    #endregion

    #region CancelCommand

    public DelegateCommand CancelCommand => _cancelCommand;

    /// <summary>
    /// Clears the lists and reapplies the template saved by the last RefreshAsync, undoing every
    /// add, delete and move since then. The flag tells the following close to skip its own
    /// clearing.
    /// </summary>
    private void OnCancelCommand()
    {
        _isCanceled = true;

        OnClear();

        if (_defaultTemplate is null)
            return;

        var template = _serializer.Deserialize<ChartTemplate>(_defaultTemplate, null, null);

        _chartView.ApplyTemplate(template, false);
    }

    #endregion

    #region ValueChangedCommand

    public ICommand ValueChangedCommand => _valueChangedCommand;

    /// <summary>
    /// Redraws after a property edit. Failures are only logged at debug level, so a failed redraw
    /// does not interrupt editing.
    /// </summary>
    private void OnValueChangedCommand()
    {
        try
        {
            _chart.DrawNow(ChartChangedArgs.IndicatorsChanged);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogDebug(this, ex.Message);
        }
    }

    #endregion

#endregion

    #region IndicatorTitleComparer class

    /// <summary>
    /// Orders titles case-insensitively with the invariant culture, but always sorts one looked-up
    /// title after any other. If x is that title and would sort first, it returns 1; if y is that
    /// title, it returns -1. With that title S before "A" alphabetically, Compare(S, "A") returns
    /// 1, so S ends up last.
    /// </summary>
    private sealed class IndicatorTitleComparer : IComparer<string>
    {
        private static readonly IndicatorTitleComparer _instance = new();

        public static IndicatorTitleComparer Default() => _instance;

        public int Compare(string x, string y)
        {
            var result = string.Compare(x, y, StringComparison.InvariantCultureIgnoreCase);

            if (result < 0)
                return x.CompareInvariant(EmbeddedStringLoader.Lookup(1805269029)) ? 1 : result;

            if (result > 0)
                return y.CompareInvariant(EmbeddedStringLoader.Lookup(1805269029)) ? -1 : result;

            return 0;
        }
    }

    #endregion
}
