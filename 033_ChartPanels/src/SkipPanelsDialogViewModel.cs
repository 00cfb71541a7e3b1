using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using ChartPanels;

using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;

using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Charting;

using Utils.Common;
using Utils.Common.Logging;

internal sealed class SkipPanelsDialogViewModel : ViewModelBase, IWithDefaultDialogSize
{
    #region Fields

    /* Panels */
    private readonly WorkspaceViewModel _workspace;
    private readonly IInstrumentsProvider _instrumentsProvider;
    private DialogPageViewModel[] _panelsSource;
    private ObservableCollection<LoadInLayoutViewModel> _skipActionsSource;
    private DialogPageViewModel _selectedItem;

    /* Settings */
    private bool _doNotShowDialogAgain;
    private bool _showInLoading;
    private LoadInLayoutViewModel _allSelectedSkip;
    private bool _hasPanelsWithoutInstruments;
    private IEnumerable<String> _skippedConnectorsSource;

    /* Dialog */
    private readonly Size _loadSkippedLayoutsDefaultSize;

    /* Commands */
    private readonly ICommand _applyCommand;
    private readonly ICommand _addLayoutCommand;
    private readonly ICommand _closingCommand;

    #endregion

    #region Properties

    public LoadInLayoutViewModel AllSelectedSkipAction
    {
        get => _allSelectedSkip;
        set => SetProperty(
            ref _allSelectedSkip, value, nameof(AllSelectedSkipAction),
            () =>
            {
                // Picking an action for all overwrites the choice of every top-level entry; groups
                // pass it down through their own SelectedAction.
                foreach (DialogPageViewModel panelParameters in PanelsSource)
                    panelParameters.SelectedAction = AllSelectedSkipAction;
            });
    }

    public DialogPageViewModel[] PanelsSource
    {
        get => _panelsSource; 
        set => SetProperty(ref _panelsSource, value, nameof(PanelsSource));
    }

    public DialogPageViewModel SelectedItem
    {
        get => _selectedItem; 
        set => SetProperty(ref _selectedItem, value, nameof(SelectedItem));
    }

    public ObservableCollection<LoadInLayoutViewModel> SkipActionsSource
    {
        get => _skipActionsSource; 
        set => SetProperty(ref _skipActionsSource, value, nameof(SkipActionsSource));
    }

    public Boolean DoNotShowDialogAgain
    {
        get => _doNotShowDialogAgain; 
        set => SetProperty(ref _doNotShowDialogAgain, value, nameof(DoNotShowDialogAgain));
    }

    /// <summary> Показывать в загрузке, так как данные загружались из лейаута. </summary>
    public Boolean ShowInLoading
    {
        get => _showInLoading; 
        set => SetProperty(ref _showInLoading, value, nameof(ShowInLoading));
    }
    
    public Boolean HasPanelsWithoutInstruments
    {
        get => _hasPanelsWithoutInstruments; 
        set => SetProperty(ref _hasPanelsWithoutInstruments, value, nameof(HasPanelsWithoutInstruments));
    }

    /// <summary> Коннекторы, уточняющие почему инструменты не загружены. </summary>
    public IEnumerable<String> SkippedConnectorsSource
    {
        get => _skippedConnectorsSource; 
        set => SetProperty(ref _skippedConnectorsSource, value, nameof(SkippedConnectorsSource));
    }

    public Size DefaultDialogSize => _loadSkippedLayoutsDefaultSize;

    public ICommand ApplyCommand => _applyCommand;

    public ICommand AddLayoutCommand => _addLayoutCommand;

    public ICommand ClosingCommand => _closingCommand;

    #endregion

    #region Ctor

    public SkipPanelsDialogViewModel(WorkspaceViewModel workspace, IInstrumentsProvider instrumentsProvider)
    {
        if (workspace is null)
            throw new ArgumentNullException(nameof(workspace));
        
        if (instrumentsProvider is null)
            throw new ArgumentNullException(nameof(instrumentsProvider));

        _workspace = workspace;
        _instrumentsProvider = instrumentsProvider;

        DoNotShowDialogAgain = true;
        _loadSkippedLayoutsDefaultSize = new Size(width: 450d, height: 500d);
        
        // Empty, not null, so AllSelectedSkipAction can iterate it during construction.
        PanelsSource = Array.Empty<DialogPageViewModel>();

        SkipActionsSource = new (GetSkipActions(workspace.LayoutsSource)); 
        // SkipLoading is yielded first, so it is the initial choice for every panel.
        AllSelectedSkipAction = SkipActionsSource.FirstOrDefault();
        
        _applyCommand = new DelegateCommand(Apply);
        _addLayoutCommand = new DelegateCommand<Boolean>(AddLayout);
        _closingCommand = new DelegateCommand(Closing);
    }

    #endregion

    #region Private methods

    public void RebuildPanels()
    {
        // Stays null unless an Instrument group is built.
        String[] skippedConnectors = default;
        
        DialogPageViewModel[] panelsSource = _workspace.PanelsSource
            .Where(predicate: _ => _.SkipOnLoad)
            .Select(selector: CreatePanelParameters)
            .OrderBy(keySelector: _ => _.SkipLoadType switch
            {
                var type when (type & SkipLoadTypes.Instrument) == SkipLoadTypes.Instrument => 0,
                var type when (type & SkipLoadTypes.Layout) == SkipLoadTypes.Layout         => 1,
                _ => 2
            })
            .GroupBy(keySelector: _ => _.SkipLoadType switch
            {
                var type when (type & SkipLoadTypes.Instrument) == SkipLoadTypes.Instrument => SkipLoadTypes.Instrument,
                var type when (type & SkipLoadTypes.Layout) == SkipLoadTypes.Layout         => SkipLoadTypes.Layout,
                _ => throw new ArgumentOutOfRangeException()
            })
            .Select(
                selector: type => type.Key switch
                {
                    SkipLoadTypes.Instrument => FormInstrumentSkipLayoutGroup(type, out skippedConnectors), 
                    SkipLoadTypes.Layout     => FormLayoutUnloadedGroup(type), 
                    _ => throw new ArgumentOutOfRangeException()
                })
            .ToArray();
        
        // Null and empty both count as no missing instruments.
        HasPanelsWithoutInstruments = skippedConnectors is { Length: > 0 };
        SkippedConnectorsSource = skippedConnectors;
        
        PanelsSource = panelsSource;
    }

    private void Apply()
    {
        ISplashScreenService splashScreen = GetService<ISplashScreenService>();
        try
        {
            PanelConnectorBinding[] panelsSource = GetAllPanels().ToArray();
            Int32 count = panelsSource.Length;
            
            splashScreen.SetSplashScreenProgress(0, count);
            splashScreen.ShowSplashScreen();

            // Progress is reported with the index before the increment, so the last step shows
            // count - 1 of count before the dialog closes.
            for (Int32 progress = 0; progress < count; progress++)
            {
                PanelConnectorBinding panel = panelsSource[progress];
                IPanelViewModel viewModel = panel.Panel;
                
                switch (panel.SelectedAction.SkipAction)
                {
                    case WorkspaceLoadAction.Delete:
                        _workspace.TryCloseAndRemove(viewModel);

                        break;
                    
                    // A panel missing its instrument is not shown now; it only gets the target
                    // layout stored and its Layout flag toggled off, so it is placed there once
                    // its instrument loads.
                    case WorkspaceLoadAction.LoadInActiveLayout  when (panel.SkipLoadType & SkipLoadTypes.Instrument) == SkipLoadTypes.Instrument:
                    case WorkspaceLoadAction.LoadAsWithoutLayout when (panel.SkipLoadType & SkipLoadTypes.Instrument) == SkipLoadTypes.Instrument:
                    case WorkspaceLoadAction.LoadInLayout        when (panel.SkipLoadType & SkipLoadTypes.Instrument) == SkipLoadTypes.Instrument:
                    
                        viewModel.LayoutId = panel.SelectedAction.NewLayoutId;
                        // XOR toggles the flag rather than clearing it, so this relies on Layout
                        // being set on the panel at this point; if it is not, the flag gets set
                        // instead.
                        viewModel.SkipLoadType ^= SkipLoadTypes.Layout;

                        break;

                    // Reached only by panels without the Instrument flag, since the guarded cases
                    // above take the rest; these are shown immediately in the chosen layout.
                    case WorkspaceLoadAction.LoadInActiveLayout:
                    case WorkspaceLoadAction.LoadAsWithoutLayout:
                    case WorkspaceLoadAction.LoadInLayout:
                        _workspace.ShowSkippedPanelInLayout(viewModel, panel.SelectedAction.NewLayoutId);

                        break;
                }
                
                // Lets the splash screen repaint between panels, since the loop runs on the UI
                // thread.
                DispatcherHelper.DoEvents();
                splashScreen.SetSplashScreenProgress(progress, count);
            }

            ((ICurrentWindowService)GetService<ICurrentDialogService>()).Close();
        }
        finally
        {
            // Runs even if an action throws, so the splash screen is never left open; the dialog
            // then stays open.
            splashScreen.HideSplashScreen();
        }
    }

    private void AddLayout(Boolean applyToSelected = false)
    {
        DialogResult<LayoutViewModel> addLayoutDialogResult = CommonDialogsExtensions.AddLayout(GetService<IDialogService>(), _workspace, this, false);
        
        if (!addLayoutDialogResult.IsOk)
            return;

        // The new layout becomes an extra choice for every entry; it is given to the selected
        // entry only when asked and an entry is selected.
        LoadInLayoutViewModel newSkip = new LoadInLayoutViewModel(addLayoutDialogResult.Result).SetParentViewModel(this);
        SkipActionsSource.Add(newSkip);

        // Если надо применить его к выбранному пункту
        if (applyToSelected && SelectedItem is not null)
            SelectedItem.SelectedAction = newSkip;
    }

    private void Closing()
    {
        // The preference is saved only when the dialog was opened during workspace loading; a
        // manual opening leaves it unchanged.
        if (!ShowInLoading)
            return;
        
        _workspace.DoNotShowSkipPanelsOnLoadAgain = DoNotShowDialogAgain;
    }

    private DialogPageViewModel FormInstrumentSkipLayoutGroup(IEnumerable<PanelConnectorBinding> panelsSource, out String[] parameters)
    {
        // Filled as a side effect of FormChildSource, which runs inside ToArray before the array
        // below is built, so the order of these statements matters.
        Collection<String> skippedConnectors = new Collection<String>();
        
        ActionSourceViewModel parent = new ActionSourceViewModel(SkipLoadTypes.Instrument)
        {
            Title = Strings.PanelsWithoutInstrument,
            SelectedAction = AllSelectedSkipAction,
            ChildSource = panelsSource
                .GroupBy(keySelector: _ => _.ConnectorName)
                .Select(FormChildSource)
                .Cast<DialogPageViewModel>()
                .ToArray()
        };

        parameters = skippedConnectors.ToArray();

        return parent;


        // One subgroup per connector; a blank or null connector name is shown as the unknown
        // connector but still kept in the connector list.
        ActionSourceViewModel FormChildSource(IGrouping<String, PanelConnectorBinding> group)
        {
            skippedConnectors.Add(group.Key);
            
            return new ActionSourceViewModel(SkipLoadTypes.Instrument)
            {
                Title = Strings.ConnectorFormart.Put(string.IsNullOrWhiteSpace(group.Key) ? Strings.UnknownConnector : group.Key),
                SelectedAction = AllSelectedSkipAction,
                ChildSource = group.Cast<DialogPageViewModel>().ToArray()
            };
        }
    }

    /// <summary>
    /// Subgroups are keyed by instrument title, which may be null when the contract cannot be
    /// resolved; all such panels share one group.
    /// </summary>
    private DialogPageViewModel FormLayoutUnloadedGroup(IEnumerable<PanelConnectorBinding> panelsSource) =>
        new ActionSourceViewModel(SkipLoadTypes.Layout)
        {
            Title = Strings.PanelsWithoutLayout,
            SelectedAction = AllSelectedSkipAction,
            ChildSource = panelsSource
                .GroupBy(keySelector: _ => _.Instrument)
                .Select(group =>
                    new ActionSourceViewModel(SkipLoadTypes.Layout)
                    {
                        Title = group.Key,
                        SelectedAction = AllSelectedSkipAction,
                        ChildSource = group.Cast<DialogPageViewModel>().ToArray()
                    })
                .Cast<DialogPageViewModel>()
                .ToArray()
        };

    private IEnumerable<LoadInLayoutViewModel> GetSkipActions(IEnumerable<LayoutViewModel> layouts)
    {
        yield return new LoadInLayoutViewModel(WorkspaceLoadAction.SkipLoading); // Пропустить
        yield return new LoadInLayoutViewModel(WorkspaceLoadAction.Delete); // Удалить
        yield return new LoadInLayoutViewModel(WorkspaceLoadAction.LoadAsWithoutLayout); // Загрузить без лейаута
        // Reads CurrentLayout when the list is enumerated, in the constructor, so it must be set
        // by then; this entry keeps that layout id even if the current layout changes later.
        yield return new LoadInLayoutViewModel(WorkspaceLoadAction.LoadInActiveLayout, _workspace.CurrentLayout.Id); // Загрузить в текущий лейаут

        foreach (LayoutViewModel layout in layouts)
            yield return new LoadInLayoutViewModel(layout);
    }

    /// <summary>
    /// Flattens the tree into leaf bindings; entries of any other type are skipped.
    /// </summary>
    private IEnumerable<PanelConnectorBinding> GetAllPanels()
    {
        foreach (DialogPageViewModel panel in PanelsSource)
        {
            if (panel is PanelConnectorBinding binding)
            {
                yield return binding;
                continue;
            }
         
            if (panel is not ActionSourceViewModel group)
                continue;
         
            foreach (PanelConnectorBinding children in group.EnumerateActions())
            {
                yield return children;
            }
        }
    }

    private String GetInstrumentTitle(IPanelViewModel panel)
    {
        // Null when the panel has no contract settings or no contract id, or when the provider
        // does not know the contract.
        if (panel.LastSettings is not { Parameter: IContractSettings contractSettings, })
            return null;
        
        if (contractSettings.ContractId is null)
            return null;

        return _instrumentsProvider
                   .TryGetContractById(contractSettings.ContractId!.Value)?
                   .ToString();
    }

    private String GetPanelTitle(IPanelViewModel panel)
    {
        // The logger name registered for the panel's data context type is preferred over the panel
        // title; ChartSettings add the time frame, for example "Chart" plus its time-frame title.
        String title = this
                           .TryResolve<ILoggerSource>(panel.DataContext.GetType().FullName)?
                           .LoggerName
                       ??
                       panel.Title?.ToString();
        
        return panel.LastSettings?.Parameter switch
        {
            ChartSettings chartSettings => $"{title} {chartSettings.TimeFrame.GetTimeFrameTitle()}",
            _ => title
        };
    }

    private PanelConnectorBinding CreatePanelParameters(IPanelViewModel viewModel)
    {
        // Panels missing an instrument are grouped by connector name from their saved settings;
        // panels missing only a layout are grouped by resolved instrument title.
        PanelConnectorBinding panelParameters = viewModel.SkipLoadType switch
        {
            var type when (type & SkipLoadTypes.Instrument) == SkipLoadTypes.Instrument => new PanelConnectorBinding(viewModel)
            {
                ConnectorName = (viewModel.LastSettings?.Parameter as IContractSettings)?.ConnectorName,
                Title = viewModel.LastSettings?.Title ?? viewModel.Title?.ToString(),
            },
            var type when (type & SkipLoadTypes.Layout) == SkipLoadTypes.Layout => new PanelConnectorBinding(viewModel)
            {
                Instrument = GetInstrumentTitle(viewModel),
                Title = GetPanelTitle(viewModel),
            },
            
            _ => throw new ArgumentOutOfRangeException()
        };

        // New entries start with the current all-panels action and are parented to this dialog.
        panelParameters.SelectedAction = AllSelectedSkipAction;

        return panelParameters.SetParentViewModel(this);
    }

    #endregion
}
