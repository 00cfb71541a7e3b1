/*
 * Backs a dialog that lists the chart strategies currently placed on the chart's panels, shows a
 * category tree of available chart strategy types, and exposes commands to add, delete, reorder,
 * start and stop them. The constructor checks its services and then, on a background task, sorts
 * the engine's panels, reads the existing strategies and builds the available tree, handing each
 * result to the GUI thread through GuiAsync. The selection properties route through
 * UpdateSelected, which syncs an indicator's data-provider panel list and sets SelectedObject, the
 * object being edited. Commands change the engine's shared panel list, rebuild the current list
 * from it and ask the chart to redraw.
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
using SyveFen.Indicators.other;
using OBVENO.Indicators;
using OBVENO.Strategies;
using OBVENO.Strategies.Chart;
using DevExpress.Mvvm;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Platform.Settings.Strategies;
using Utils.Common;
using Utils.Common.Logging;

[Guid("57F05C23-F9F2-46CC-A7A5-9034E2969213")]
internal sealed partial class StrategiesViewModel : LoggerSourceViewModelBase, IWithDefaultDialogSize
{
    /// <summary>
    /// Handed to every IndicatorPanel this class creates for a new strategy.
    /// </summary>
    private readonly IndicatorSerializationBinder _serialization;
    /// <summary>
    /// Its Engine.panels list is shared with the chart. The loops in SetExistingStrategies, the
    /// move, delete and OK commands, and the panel numbering all lock that list while they walk or
    /// reorder it.
    /// </summary>
    private readonly ChartViewModel _tradingManagerService;
    private readonly IChartStrategyManager _strategyService;
    /// <summary>
    /// Supplies the strategy types for the available tree; only items whose kind is
    /// StrategyTypes.Chart are used.
    /// </summary>
    private readonly ContractWatcher _contractWatcher;
    private readonly IAccountInfoProvider _accountInfoProvider;
    private ChartStrategy _defaultStrategy;
    private readonly ICommand _addCommand;
    private readonly ICommand _deleteCommand;
    private readonly ICommand _downCommand;
    private readonly ICommand _upCommand;
    private readonly ICommand _closeCommand;
    private readonly ICommand _okCommand;
    private readonly ICommand _valueChangedCommand;
    private readonly ICommand _startStrategyCommand;
    private readonly ICommand _stopStrategyCommand;

    /// <summary>
    /// Initializes a new instance of the <see cref="StrategiesViewModel"/> class.
    /// </summary>
    public StrategiesViewModel(ChartViewModel tradingManagerService, IndicatorSerializationBinder serialization, IChartStrategyManager strategyService, ContractWatcher contractWatcher, IAccountInfoProvider accountInfoProvider, ChartStrategy defaultStrategy = null)
    {
        // Each service is required, and a null one throws before any field is assigned.
        // defaultStrategy is optional and is only passed to SetExistingStrategies so it can be
        // preselected once loading finishes.
        if (tradingManagerService == null)
        {
            throw new ArgumentNullException(nameof(tradingManagerService));
        }

        if (serialization == null)
        {
            throw new ArgumentNullException(nameof(serialization));
        }

        if (strategyService == null)
        {
            throw new ArgumentNullException(nameof(strategyService));
        }

        if (contractWatcher == null)
        {
            throw new ArgumentNullException(nameof(contractWatcher));
        }

        if (accountInfoProvider == null)
        {
            throw new ArgumentNullException(nameof(accountInfoProvider));
        }

        _tradingManagerService = tradingManagerService;
        _serialization = serialization;
        _contractWatcher = contractWatcher;
        _strategyService = strategyService;
        _accountInfoProvider = accountInfoProvider;
        // The dialog opens at 600 by 600 unless the host changes DefaultDialogSize.
        DefaultDialogSize = new Size(600, 600);

        // Delete needs a selected strategy, and Down and Up also need a neighbour in that
        // direction. Close, OK and ValueChanged are always enabled.
        _addCommand = new DelegateCommand(AddExecute, AddCanExecute);
        _deleteCommand = new DelegateCommand(DeleteExecute, () => SelectedStrategy != null);
        _downCommand = new DelegateCommand(DownExecute, CanDown);
        _upCommand = new DelegateCommand(UpExecute, CanUp);
        _closeCommand = new DelegateCommand(CloseExecute);
        _okCommand = new DelegateCommand(OkExecute);
        _valueChangedCommand = new DelegateCommand(ValueChangedCommandExecute);
        
        // These generic commands take the strategy as the command parameter from the view rather
        // than from SelectedStrategy.
        _startStrategyCommand = new DelegateCommand<ChartStrategy>(StartStrategyCommandExecute, StartStrategyCommandCanExecute);
        _stopStrategyCommand = new DelegateCommand<ChartStrategy>(StopStrategyCommandExecute, StopStrategyCommandCanExecute);

        // The collections start empty so bindings have a target before the background load
        // replaces them.
        CurrentStrategiesSource = new ObservableCollection<ChartStrategy>();
        AvailableStrategiesSource = new ObservableCollection<TreeNodeViewModel>();
        // Both properties point to the same collection until a search assigns a filtered copy.
        FilteredAvailableStrategiesSource = AvailableStrategiesSource;

        // Panels are sorted first so the existing strategies are read in sorted panel order. The
        // results reach the bound properties later through GuiAsync, so the lists stay empty until
        // then.
        Task.Run(() =>
        {
            tradingManagerService.Engine.SortPanels();
            SetExistingStrategies(defaultStrategy);
            UpdateAvailableStrategies();
        });
    }

    #region Поля и свойства

    /// <summary>
    /// Список добавленных индикаторов
    /// </summary>
    public ObservableCollection<ChartStrategy> CurrentStrategiesSource
    {
        get => GetProperty(() => CurrentStrategiesSource);
        set => SetProperty(() => CurrentStrategiesSource, value);
    }

    /// <summary>
    /// Выбранный индикатор
    /// </summary>
    public ChartStrategy SelectedStrategy
    {
        get => GetProperty(() => SelectedStrategy);
        // After the value is stored, UpdateSelected runs, so picking a current strategy also syncs
        // its panels and makes it the edited object.
        set => SetProperty(
            () => SelectedStrategy,
            value,
            () => UpdateSelected(value));
    }

    /// <summary>
    /// Список-дерево доступных индикаторов
    /// </summary>
    public ObservableCollection<TreeNodeViewModel> AvailableStrategiesSource
    {
        get => GetProperty(() => AvailableStrategiesSource);
        set => SetProperty(() => AvailableStrategiesSource, value);
    }

    /// <summary>
    /// Список-дерево отфильтрованных доступных индикаторов
    /// </summary>
    public ObservableCollection<TreeNodeViewModel> FilteredAvailableStrategiesSource
    {
        get => GetProperty(() => FilteredAvailableStrategiesSource);
        set => SetProperty(() => FilteredAvailableStrategiesSource, value);
    }

    /// <summary>
    /// Выбранный в списке доступных индикаторов
    /// </summary>
    public TreeNodeViewModel SelectedAvailableStrategy
    {
        get => GetProperty(() => SelectedAvailableStrategy);
        // UpdateSelected sets this property back to null. The nested setter then reaches
        // UpdateSelected(null), which returns at once.
        set => SetProperty(
            () => SelectedAvailableStrategy,
            value,
            () => UpdateSelected(value));
    }

    /// <summary>
    /// Размер окна по умолчанию
    /// </summary>
    public Size DefaultDialogSize
    {
        get => GetProperty(() => DefaultDialogSize);
        set => SetProperty(() => DefaultDialogSize, value);
    }

    /// <summary>
    /// Текст из поиска
    /// </summary>
    public string SearchStrategyText
    {
        get => GetProperty(() => SearchStrategyText);
        // Each change of the search text filters the available tree again.
        set => SetProperty(
            () => SearchStrategyText,
            value,
            () => SearchIndicators(value));
    }

    /// <summary>
    /// Выбранный объект к которому применяются настройки
    /// </summary>
    public object SelectedObject
    {
        get => GetProperty(() => SelectedObject);
        set => SetProperty(() => SelectedObject, value);
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Получить существующие индикаторы с графика
    /// </summary>
    private void SetExistingStrategies(object selected)
    {
        // Walks every panel in order and collects its ChartStrategy objects, skipping other kinds
        // of object.
        var resultList = new List<ChartStrategy>();
        ChartStrategy needToSelect = null;

        lock (_tradingManagerService.Engine.panels)
        {
            foreach (var indicatorPanel in _tradingManagerService.Engine.panels)
            {
                foreach (var strategy in indicatorPanel.GetListOfObjects)
                {
                    if (strategy is not ChartStrategy IStrategyChart)
                    {
                        continue;
                    }

                    // Each object is inserted at the front, so the list comes out reversed. For
                    // example, panel A holding s1 and s2 followed by panel B holding s3 gives [s3,
                    // s2, s1].
                    resultList.Insert(0, IStrategyChart);

                    // Matching is by reference against the object passed in.
                    if (strategy == selected)
                    {
                        needToSelect = IStrategyChart;
                    }
                }
            }
        }

        // If the match was found, selection goes through SelectedStrategy and therefore
        // UpdateSelected. If a non-null object was passed but sits on no panel, it is still made
        // the edited object directly.
        this.GuiAsync(() =>
        {
            CurrentStrategiesSource = new ObservableCollection<ChartStrategy>(resultList);
            if (needToSelect != null)
            {
                SelectedStrategy = needToSelect;
                return;
            }

            if (selected != null)
            {
                SelectedObject = selected;
            }
        });
    }

    /// <summary>
    /// Получить список доступных индикаторов
    /// </summary>
    private void UpdateAvailableStrategies()
    {
        // ToArray runs GetStrategyTypes to the end. Without it, a category would be checked as
        // soon as it is yielded, before the later members of that category were added.
        var array = GetStrategyTypes().ToArray();
        // This query is deferred. The Select that assigns FilteredItemsSource runs when the
        // collection constructor enumerates it inside GuiAsync. Categories are ordered by title,
        // and so are the items within each category.
        var orderedDictionary = array
            .Where(x => x.ItemsSource.Any())
            .Select(x =>
            {
                x.FilteredItemsSource = new ObservableCollection<TreeNodeViewModel>(x.ItemsSource.OrderBy(g => g.Title));
                return x;
            }).OrderBy(x => x.Title);

        this.GuiAsync(() =>
        {
            AvailableStrategiesSource = new ObservableCollection<TreeNodeViewModel>(orderedDictionary);
            FilteredAvailableStrategiesSource = AvailableStrategiesSource;
        });
    }

    private IEnumerable<TreeNodeViewModel> GetStrategyTypes()
    {
        // Groups chart strategy types by their CategoryAttribute, using "Others" when a type has
        // none. The first type of a category is passed to the new category node's constructor, and
        // later ones are added as child nodes whose parent is that category. For example, types A
        // (category X), B (no attribute) and C (category X) yield X holding A and Others holding
        // B, and C is then added to X.
        var data = new Dictionary<string, TreeNodeViewModel>();
        var array = _contractWatcher.GetItems().Where(x => x.GetKind() == StrategyTypes.Chart).ToArray();
        foreach (var value in array)
        {
            var categoryAttribute = value.Type.GetCustomAttribute<CategoryAttribute>();
            var key = categoryAttribute?.Category ?? "Others";
            if (data.ContainsKey(key))
            {
                var indicatorWrapper = data[key];
                indicatorWrapper.ItemsSource.Add(new TreeNodeViewModel(value, indicatorWrapper)
                {
                    Title = value.Name
                });
                continue;
            }

            var vm = new TreeNodeViewModel(this, new[] { value })
            {
                Title = key
            };
            data.Add(vm.Title, vm);
            // The category node is yielded as soon as it is created, and its later members are
            // added to it afterwards.
            yield return vm;
        }
    }

    /// <summary>
    /// Поиск по названию индикатора
    /// </summary>
    private void SearchIndicators(string value)
    {
        // The text goes through ToEnglish before the blank check. Blank text restores a fresh copy
        // of the full tree and resets the filter of each category.
        var text = value.ToEnglish();
        if (text.IsNullOrWhiteSpace())
        {
            FilteredAvailableStrategiesSource = new ObservableCollection<TreeNodeViewModel>(AvailableStrategiesSource);
            foreach (var category in FilteredAvailableStrategiesSource)
            {
                category.ResetFilter();
            }
        }
        else
        {
            // Otherwise only categories whose ApplyTextFilter returns true are kept, in their
            // existing order.
            FilteredAvailableStrategiesSource = new ObservableCollection<TreeNodeViewModel>(AvailableStrategiesSource.Where(x => x.ApplyTextFilter(text)));
        }
    }

    /// <summary>
    /// Обновить списки отображающиеся в окне
    /// </summary>
    private ChartStrategy UpdateCurrentStrategies(ChartStrategy selectedStrategy)
    {
        // Replaces the given strategy with a new one of the same name. The new strategy gets a
        // fresh data provider for its type that lists every multi-indicator panel.
        var type = selectedStrategy.GetType();
        var dataProvider = _tradingManagerService.Engine.CreateDataProvider(type, true);

        foreach (var panel in CollectPanels())
        {
            lock (dataProvider.Panels)
            {
                dataProvider.Panels.Add(panel);
            }
        }

        // The panel is read before Dispose, which runs on the old object once the new one is
        // created.
        var selectedStrategyPanel = selectedStrategy.Panel;

        var newStrategy = _strategyService.CreateStrategy(_strategyService.GetStrategyName(selectedStrategy), dataProvider);

        IndicatorPanel panelControl = null;

        newStrategy.Panel = selectedStrategyPanel;
        selectedStrategy.Dispose();

        // A Strategies or StrategiesChart panel gets a newly created panel. Any other id reuses
        // the existing panel with that id.
        if (selectedStrategyPanel == PanelsDescription.Strategies || selectedStrategyPanel == PanelsDescription.StrategiesChart)
        {
            if (selectedStrategyPanel != PanelsDescription.Strategies)
            {
                // The new id is one above the largest numeric panel id, starting from 0. For
                // example, ids "0", "2" and "Strategies" give "3", and a list with no numeric ids
                // gives "1".
                var newPanelNumber = 0;
                lock (_tradingManagerService.Engine.panels)
                {
                    foreach (var p in _tradingManagerService.Engine.panels)
                    {
                        if (int.TryParse(p.Id, out var result))
                        {
                            if (result > newPanelNumber)
                            {
                                newPanelNumber = result;
                            }
                        }
                    }
                }

                newPanelNumber++;
                panelControl = new IndicatorPanel(_serialization, _strategyService, _tradingManagerService)
                {
                    Id = newPanelNumber.ToString()
                };
            }
            else
            {
                panelControl = new IndicatorPanel(PanelsDescription.Strategies, _serialization, _strategyService, _tradingManagerService);
            }

            // This keeps the new panel's id listed once in the provider.
            if (!newStrategy.DataProvider.Panels.Contains(panelControl.Id))
            {
                newStrategy.DataProvider.Panels.Add(panelControl.Id);
            }

            newStrategy.Panel = panelControl.Id;
            panelControl.AddIndicator(newStrategy);

            _tradingManagerService.Engine.AddPanel(panelControl);
        }
        else
        {
            // If no panel has this id, the strategy is placed on no panel but is still added to
            // the current list below.
            _tradingManagerService.Engine.panels.FirstOrDefault(x => x.Id == selectedStrategyPanel)?.AddIndicator(newStrategy);
        }

        // Selecting the new strategy also runs UpdateSelected on it.
        CurrentStrategiesSource.Add(newStrategy);
        SelectedStrategy = newStrategy;

        return newStrategy;
    }

    /// <summary>
    /// Получить список доступных панелей
    /// </summary>
    private IEnumerable<string> CollectPanels()
    {
        // The result is evaluated at once into an array, so callers get a snapshot. It leaves out
        // the Strategies panel and any panel that does not support multiple indicators.
        var array = _tradingManagerService.Engine.panels
            .Where(x => x.IsSupportedMultiIndicators && x.Id != PanelsDescription.Strategies)
            .Select(x => x.Id)
            .ToArray();
        return array;
    }

    /// <summary>
    /// Обновить выбранный объект
    /// </summary>
    private void UpdateSelected(object value)
    {
        // A null value changes nothing, which ends the nested call caused by clearing
        // SelectedAvailableStrategy.
        if (value == null)
        {
            return;
        }

        SelectedAvailableStrategy = null;

        // Only an Indicator has its panel list synced; any other value is simply made the edited
        // object.
        Indicator selectedStrategy = value as Indicator;
        if (selectedStrategy != null)
        {
            var panels = CollectPanels().ToArray();
            var dataProvider = selectedStrategy.DataProvider?.Panels;
            // With no provider panels, a warning is logged and SelectedObject is left unchanged.
            if (dataProvider == null)
            {
                this.LogWarn("Failed to get panel for delete {0}.", selectedStrategy);
                return;
            }

            // Makes the provider list match the current multi-indicator panels, always keeping
            // Strategies and StrategiesChart. For example, a provider list {"1", "Strategies",
            // "5"} with panels {"1", "2"} becomes {"1", "Strategies", "2"}.
            foreach (var panelNumber in panels.Where(x => x != null))
            {
                if (!dataProvider.Contains(panelNumber))
                {
                    dataProvider.Add(panelNumber);
                }
            }

            // The list is copied so it can be changed while being iterated.
            foreach (var listedPanel in dataProvider.ToList())
            {
                if (listedPanel != PanelsDescription.Strategies && listedPanel != PanelsDescription.StrategiesChart && !panels.Contains(listedPanel))
                {
                    dataProvider.Remove(listedPanel);
                }
            }
        }

        SelectedObject = value;
    }

    /// <summary>
    /// Очистить все списки
    /// </summary>
    private void ClearStrategies()
    {
        // When the filtered list still points to the available list, the second Clear acts on a
        // collection that is already empty.
        AvailableStrategiesSource.Clear();
        FilteredAvailableStrategiesSource.Clear();
        CurrentStrategiesSource.Clear();
    }

    #endregion

    #region COMMANDS

    public ICommand AddCommand => _addCommand;

    public ICommand DeleteCommand => _deleteCommand;

    public ICommand DownCommand => _downCommand;

    public ICommand UpCommand => _upCommand;

    public ICommand CloseCommand => _closeCommand;

    public ICommand OkCommand => _okCommand;

    public ICommand ValueChangedCommand => _valueChangedCommand;

    public ICommand StartStrategyCommand => _startStrategyCommand;

    public ICommand StopStrategyCommand => _stopStrategyCommand;

    #region AddCommand

    /// <summary>
    /// Adding requires series and candles on the chart, a selected node in the tree, and an edited
    /// object that is not the selected current strategy.
    /// </summary>
    private bool AddCanExecute()
    {
        if (this._tradingManagerService?.Engine?.Series != null)
        {
            if (this._tradingManagerService.Engine.Candles?.HasCandles ?? false)
            {
                if (SelectedAvailableStrategy != null && SelectedObject != null)
                {
                    return SelectedObject != SelectedStrategy;
                }
            }
        }
        return false;
    }

    private void AddExecute()
    {
        ChartStrategy chartStrategy = null;

        // Only a ChartStrategy is rebuilt and placed; in any other case the current list is just
        // reloaded.
        if (SelectedObject is ChartStrategy strategyChart)
        {
            chartStrategy = strategyChart;
        }

        if (chartStrategy != null)
        {
            chartStrategy = UpdateCurrentStrategies(chartStrategy);
        }

        // Reloads the list from the panels and preselects the new strategy. SelectedStrategy
        // already holds that strategy, so the explicit UpdateSelected syncs its panels again even
        // though the setter would not run for an unchanged value.
        SetExistingStrategies(chartStrategy);
        this._tradingManagerService.DrawNow(ChartChangedArgs.CustomTypingData);

        UpdateSelected(SelectedStrategy);
        SelectedAvailableStrategy = null;
    }

    #endregion

    #region DeleteCommand

    private bool DeleteCanExecute() => SelectedStrategy != null;

    private void DeleteExecute()
    {
        try
        {
            // Removes the strategy from every panel. Panels left empty are collected and removed
            // after the loop, so the panel list is not changed while it is being enumerated.
            var needToDelete = new List<IPanel>();
            var selectedStrategy = SelectedStrategy;

            lock (_tradingManagerService.Engine.panels)
            {
                foreach (var panel in _tradingManagerService.Engine.panels)
                {
                    panel.RemoveIndicator(selectedStrategy);
                    if (panel.IsEmpty)
                    {
                        needToDelete.Add(panel);
                    }
                }

                foreach (var panel in needToDelete)
                {
                    _tradingManagerService.Engine.RemovePanel(panel);
                }
            }

            // The edited object is cleared only if it is the strategy being deleted.
            if (SelectedObject == selectedStrategy)
            {
                SelectedObject = null;
            }

            CurrentStrategiesSource.Remove(selectedStrategy);

            // When nothing is selected in the tree, this call returns at once.
            UpdateSelected(SelectedAvailableStrategy);

            // Selection moves to the first remaining strategy, or to null when the list is empty.
            SelectedStrategy = CurrentStrategiesSource.FirstOrDefault();
            _tradingManagerService.DrawNow(ChartChangedArgs.CustomTypingData);
        }
        catch (Exception exception)
        {
            // Any failure is logged and not rethrown, so the lists may stay partly updated.
            LoggerHelper.LogError(this, "Failed to remove indicator.", exception, true);
        }
    }

    #endregion DeleteCommand

    #region DownCommand

    private bool CanDown()
    {
        var currentStrategy = SelectedStrategy;
        var currentStrategiesSource = CurrentStrategiesSource;
        // With three strategies, index 2 disables Down. A strategy that is not in the list gives
        // -1 and leaves Down enabled.
        return currentStrategy != null && currentStrategiesSource.IndexOf(currentStrategy) < currentStrategiesSource.Count - 1;
    }

    private void DownExecute()
    {
        var selectedIndicator = SelectedStrategy;
        if (selectedIndicator == null)
        {
            return;
        }

        var isContain = false;
        lock (_tradingManagerService.Engine.panels)
        {
            // Any stops at the first panel whose MoveIndicator reports a move, so at most one
            // panel moves the strategy within itself.
            if (_tradingManagerService.Engine.panels.Any(panel => panel.MoveIndicator(selectedIndicator, false)))
            {
                isContain = true;
            }

            // If no panel moved it, the panel holding it moves one place earlier in the panel
            // list. At index 0 nothing moves.
            if (!isContain)
            {
                var indicatorControl = _tradingManagerService.Engine.panels.FirstOrDefault(x => x.ContainsIndicator(selectedIndicator));
                if (indicatorControl != null)
                {
                    var indexOf = _tradingManagerService.Engine.panels.IndexOf(indicatorControl);

                    if (indexOf > 0)
                    {
                        _tradingManagerService.Engine.panels.RemoveAt(indexOf);
                        _tradingManagerService.Engine.panels.Insert(indexOf - 1, indicatorControl);
                        SetExistingStrategies(selectedIndicator);
                    }
                }
            }
        }

        // The list is reloaded from the new panel order, and the chart redraws.
        SetExistingStrategies(selectedIndicator);
        _tradingManagerService.DrawNow(ChartChangedArgs.CustomTypingData);
    }

    #endregion

    #region UpCommand

    private bool CanUp()
    {
        var currentStrategy = SelectedStrategy;
        // Up is disabled at index 0, and also for a strategy missing from the list (index -1).
        return currentStrategy != null && CurrentStrategiesSource.IndexOf(currentStrategy) > 0;
    }

    private void UpExecute()
    {
        var selectedIndicator = SelectedStrategy;
        if (selectedIndicator == null)
        {
            return;
        }

        var isContain = false;
        lock (_tradingManagerService.Engine.panels)
        {
            // This is the same first-match rule as DownExecute, with the direction flag set to
            // true.
            if (_tradingManagerService.Engine.panels.Any(panel => panel.MoveIndicator(selectedIndicator, true)))
            {
                isContain = true;
            }

            if (isContain == false)
            {
                var indicatorControl = _tradingManagerService.Engine.panels.FirstOrDefault(x => x.ContainsIndicator(selectedIndicator));
                if (indicatorControl != null)
                {
                    var indexOf = _tradingManagerService.Engine.panels.IndexOf(indicatorControl);

                    // The holding panel moves one place later, unless it is already the last one.
                    if (indexOf < _tradingManagerService.Engine.panels.Count - 1)
                    {
                        _tradingManagerService.Engine.panels.RemoveAt(indexOf);
                        _tradingManagerService.Engine.panels.Insert(indexOf + 1, indicatorControl);
                    }
                }
            }
        }

        SetExistingStrategies(selectedIndicator);
        _tradingManagerService.DrawNow(ChartChangedArgs.CustomTypingData);
    }

    #endregion

    #region CloseCommand

    /// <summary>
    /// Closing only sorts the panels again; the dialog's lists are left as they are.
    /// </summary>
    private void CloseExecute() => _tradingManagerService.Engine.SortPanels();

    #endregion

    #region OkCommand

    private void OkExecute()
    {
        // Each panel's data is refreshed under the panel lock before all three lists are emptied.
        var panels = _tradingManagerService.Engine.panels;
        lock (panels)
        {
            foreach (var indicatorControl in _tradingManagerService.Engine.panels)
            {
                indicatorControl.RefreshData();
            }
        }

        ClearStrategies();
    }

    #endregion

    #region ValueChangedCommand

    private void ValueChangedCommandExecute()
    {
        try
        {
            // Redraws after a settings edit. Errors are logged at debug level and not rethrown.
            _tradingManagerService.DrawNow(ChartChangedArgs.CustomTypingData);
        }
        catch (Exception exception)
        {
            this.LogDebug(exception.Message);
        }
    }

    #endregion

    #region StartStrategyCommand

    /// <summary>
    /// Start is enabled while the strategy is not Started and Stop only when it is, so for any
    /// given state exactly one of the two is enabled.
    /// </summary>
    private bool StartStrategyCommandCanExecute(
        ChartStrategy chartStrategy) =>
            chartStrategy.State != StrategyStates.Started;

    private void StartStrategyCommandExecute(
        ChartStrategy chartStrategy) =>
            _strategyService.RemoveStrategy(chartStrategy);

    #endregion StartStrategyCommand

    #region StopStrategyCommand

    private bool StopStrategyCommandCanExecute(
        ChartStrategy chartStrategy) =>
            chartStrategy.State == StrategyStates.Started;

    private void StopStrategyCommandExecute(
        ChartStrategy chartStrategy) =>
            _strategyService.RenameStrategy(chartStrategy, null);

    #endregion StopStrategyCommand

    #endregion
}
