/*
 * Holds one docking workspace: its panels, its named layouts and its window settings. It loads a
 * saved WorkspaceSettings and writes the current state back into a new one. Loading runs
 * PreInitialize (single panels, extended parameters, layouts, then saved panels), then applies the
 * saved dock layout string, then PostInitialize (final visibility, topmost and view setup).
 * Switching layouts does not rebuild anything: panels carry a LayoutId, and the workspace hides
 * the panels of other layouts and shows those of the new one inside a dock-manager update batch.
 * Saving and cloning first make every non-skipped panel visible, so the serialized dock layout
 * covers panels of every layout, and then put visibility back. Panels skipped on load stay in
 * PanelsSource but are kept out of ActualPanelsSource, and their original settings are held so
 * they are written back unchanged.
 */
using Autofac;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using BRARIVIA.Attributes;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.DXSerialization;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.ViewModels.Workspaces
{
    /// <summary>
    /// Most public operations read or change the shared PanelsSource and LayoutsSource collections,
    /// and they mirror every visibility change in the dock manager through the injected service.
    /// </summary>
    public class WorkspaceViewModel : LoggerSourceViewModelBase
    {
        #region fields
        readonly IPanelViewModelFactory _panelViewModelFactory;
        readonly IDockingHostAppConfig _appConfig;
        readonly ICurrentDockLayoutManagerService _dockLayoutManagerService;
        /// <summary>
        /// Maps the runtime type of each saved extended parameter to the wrapper that loads it into
        /// the workspace and later produces it again for saving.
        /// </summary>
        readonly IDictionary<Type, IExtendedWorkspaceParameterWrapper> _extendedParameterMap;
        /// <summary>
        /// Settings of panels skipped on load, keyed by panel id. GetCommitedModel appends them
        /// unchanged, so skipped panels survive a save. An entry is removed when its panel is
        /// closed or shown through ShowSkippedPanelInLayout.
        /// </summary>
        readonly IDictionary<string, PanelSettings> _restorePanelsMap;
        LayoutViewModel _currentLayout;
        /// <summary>
        /// Single panels whose names were not found in the saved layout string; PostInitialize
        /// gives them defaults and then clears this field.
        /// </summary>
        IEnumerable<IPanelViewModel> _singlePanels;
        /// <summary>
        /// Intended visibility per panel id, recorded by LoadPanels while it forces panels visible.
        /// It is created in PreInitialize, applied in PostInitialize, and set to null there.
        /// </summary>
        IDictionary<string, bool> _panelsVisibleMap;
        IPanelViewModel? _oldSelectedPanel;
        IPanelViewModel? _selectedPanel;
        /// <summary>
        /// Panel selected before the current one; the SelectedPanel setter updates it on every
        /// change.
        /// </summary>
        IPanelViewModel? _oldSelectedPanel2;
        /// <summary>
        /// Single-panel instances passed to Load or PreInitialize; the single-panel show methods
        /// reuse these instances instead of creating new ones.
        /// </summary>
        IPanelViewModel[] _initialPanels;
        WindowSettings? _mainWindowSettings;
        bool _hasSkipLoadedPanels;
        bool _isDefault;
        string _name = string.Empty;
        bool _isCurrent;
        WorkspaceSettings _model;
        /// <summary>
        /// Each assignment of a new message object raises PropertyChanged, and listeners react to
        /// that notification.
        /// </summary>
        DeleteLayoutMessage _deleteLayoutMessage;
        StartLoadLayoutMessage _startLoadLayoutMessage;
        EndLoadLayoutMessage _endLoadLayoutMessage;
        ObservableCollection<ISinglePanelViewModel> _singlePanelsSource;
        ObservableCollection<IPanelViewModel> _panelsSource;
        ObservableCollection<LayoutViewModel> _layoutsSource;
        bool _hasLayouts;
        Rect? _windowNormalRect;
        Rect? _windowMaximizedRect;
        WindowState? _windowState;
        bool _windowTopmost;
        /// <summary>
        /// WorkspaceTopmost value remembered by OnPreShowDialog and put back by OnPostShowDialog.
        /// </summary>
        bool _fixTopmost;
        WindowStartupLocation _windowStartupLocation;
        Func<string>? _mainWindowStateAccessor;
        bool _doNotShowSkipPanelsOnLoadAgain;
        readonly ICommand _preShowDialogCommand;
        readonly ICommand _postShowDialogCommand;

        #endregion
        #region ctor
        /// <summary>
        /// Validates all dependencies and starts every source collection empty; a workspace built
        /// this way has no Model until one is assigned.
        /// </summary>
        public WorkspaceViewModel(IPanelViewModelFactory panelViewModelFactory,
            IEnumerable<IExtendedWorkspaceParameterWrapper> extendedParameters, IDockingHostAppConfig appConfig,
            ICurrentDockLayoutManagerService dockLayoutManagerService)
        {
            if(panelViewModelFactory == null)
                throw new ArgumentNullException(nameof(panelViewModelFactory));
            if(extendedParameters == null)
                throw new ArgumentNullException(nameof(extendedParameters));
            if(appConfig == null)
                throw new ArgumentNullException(nameof(appConfig));
            if(dockLayoutManagerService == null)
                throw new ArgumentNullException(nameof(dockLayoutManagerService));
            _panelViewModelFactory = panelViewModelFactory;
            _appConfig = appConfig;
            _dockLayoutManagerService = dockLayoutManagerService;
            // ToDictionary throws if two wrappers report the same ParameterType, so each parameter
            // type can have only one wrapper.
            _extendedParameterMap = extendedParameters.ToDictionary(c => c.ParameterType, c => c);
            LoggerName = "Workspace";
            LoggerId = new Guid("{9A7121A8-322B-45C5-80F9-A397855DE6CA}");
            _restorePanelsMap = new Dictionary<string, PanelSettings>();
            PanelsSource = new ObservableCollection<IPanelViewModel>();
            LayoutsSource = new ObservableCollection<LayoutViewModel>();
            SinglePanelsSource = new ObservableCollection<ISinglePanelViewModel>();
            // HasLayouts is recomputed after every add, remove or clear on this collection
            // instance.
            LayoutsSource.CollectionChanged += (c, e) => HasLayouts = LayoutsSource.Any();
            _preShowDialogCommand = new DelegateCommand(OnPreShowDialog);
            _postShowDialogCommand = new DelegateCommand(OnPostShowDialog);
        }
        public WorkspaceViewModel(WorkspaceSettings model,IPanelViewModelFactory panelViewModelFactory,
            IEnumerable<IExtendedWorkspaceParameterWrapper> extendedParameters, IDockingHostAppConfig appConfig,
            ICurrentDockLayoutManagerService dockLayoutManagerService)
            : this(panelViewModelFactory, extendedParameters, appConfig, dockLayoutManagerService)
        {
            if(model == null)
                throw new ArgumentNullException(nameof(model));
            // Assigned through the property so that ModelOnChanged copies the name and the window
            // fields.
            Model = model;
        }
        #endregion
        #region properties
        public bool IsDefault
        {
            get => _isDefault;
            set => SetProperty(ref _isDefault, value);
        }
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public bool IsCurrent
        {
            get => _isCurrent;
            set => SetProperty(ref _isCurrent, value);
        }
        /// <summary>
        /// The callback runs only when the reference actually changes. It copies scalar fields
        /// only; panels and layouts are read later by Load.
        /// </summary>
        public WorkspaceSettings? Model
        {
            get => _model;
            set => SetProperty(ref _model, value, nameof(Model), () => ModelOnChanged(value));
        }
        public DeleteLayoutMessage DeleteLayoutMessage
        {
            get => _deleteLayoutMessage;
            set => SetProperty(ref _deleteLayoutMessage, value);
        }

        public StartLoadLayoutMessage StartLoadLayoutMessage
        {
            get => _startLoadLayoutMessage;
            set => SetProperty(ref _startLoadLayoutMessage, value);
        }

        public EndLoadLayoutMessage EndLoadLayoutMessage
        {
            get => _endLoadLayoutMessage;
            set => SetProperty(ref _endLoadLayoutMessage, value);
        }

        public ObservableCollection<ISinglePanelViewModel> SinglePanelsSource
        {
            get => _singlePanelsSource;
            set => SetProperty(ref _singlePanelsSource, value);
        }

        /// <summary>
        /// Recomputed on each enumeration. Panels flagged SkipOnLoad are left out, so layout
        /// switching, saving and show-all never touch them.
        /// </summary>
        public IEnumerable<IPanelViewModel> ActualPanelsSource => PanelsSource.Where(c => !c.SkipOnLoad);
        public ObservableCollection<IPanelViewModel> PanelsSource
        {
            get => _panelsSource;
            set => SetProperty(ref _panelsSource, value);
        }
        public ObservableCollection<LayoutViewModel> LayoutsSource
        {
            get => _layoutsSource;
            set => SetProperty(ref _layoutsSource, value);
        }
        /// <summary>
        /// Skips identical assignments. Otherwise it raises the change first and then runs the full
        /// layout switch without forcing activation of the layout's remembered panel.
        /// </summary>
        public LayoutViewModel CurrentLayout
        {
            get => _currentLayout;
            set
            {
                if(_currentLayout == value)
                    return;
                var oldValue = _currentLayout;
                _currentLayout = value;
                RaisePropertyChanged(nameof(CurrentLayout));
                CurrentLayoutOnChanged(oldValue, value, false);
            }
        }

        public bool HasLayouts
        {
            get => _hasLayouts;
            set => SetProperty(ref _hasLayouts, value);
        }

        /// <summary>
        /// Still copied from the model in ModelOnChanged and written back in GetCommitedModel.
        /// </summary>
        [Obsolete]
        public Rect? WindowNormalRect
        {
            get => _windowNormalRect;
            set => SetProperty(ref _windowNormalRect, value);
        }
        [Obsolete]
        public Rect? WindowMaximizedRect
        {
            get => _windowMaximizedRect;
            set => SetProperty(ref _windowMaximizedRect, value);
        }
        [Obsolete]
        public WindowState? WindowState
        {
            get => _windowState;
            set => SetProperty(ref _windowState, value);
        }

        public WindowSettings? MainWindowSettings
        {
            get => _mainWindowSettings;
            set => SetProperty(ref _mainWindowSettings, value);
        }

        public bool WindowTopmost
        {
            get => _windowTopmost;
            set => SetProperty(ref _windowTopmost, value);
        }
        public WindowStartupLocation WindowStartupLocation
        {
            get => _windowStartupLocation;
            set => SetProperty(ref _windowStartupLocation, value);
        }
        /// <summary>
        /// Keeps the previous selection in _oldSelectedPanel2 before replacing it, which
        /// GetSkipClosedLayoutId relies on.
        /// </summary>
        public IPanelViewModel? SelectedPanel
        {
            get => _selectedPanel;
            set
            {
                if(_selectedPanel == value)
                    return;
                _oldSelectedPanel2 = _selectedPanel;
                _selectedPanel = value;
                RaisePropertyChanged(nameof(SelectedPanel));
            }
        }

        public bool HasSkipLoadedPanels
        {
            get => _hasSkipLoadedPanels;
            private set => SetProperty(ref _hasSkipLoadedPanels, value);
        }

        public Func<string>? MainWindowStateAccessor
        {
            get => _mainWindowStateAccessor;
            set => _mainWindowStateAccessor = value;
        }
        public bool DoNotShowSkipPanelsOnLoadAgain
        {
            get => _doNotShowSkipPanelsOnLoadAgain;
            set => _doNotShowSkipPanelsOnLoadAgain = value;
        }
        #endregion
        #region LayoutString

        /// <summary>
        /// Serializes the dock layout while every non-skipped panel is shown, so hidden panels of
        /// inactive layouts are still part of the string; the using block restores their visibility
        /// afterwards.
        /// </summary>
        string GetLayoutString()
        {
            string layoutString = string.Empty;
            using(ShowAllPanels())
            {
                layoutString = _dockLayoutManagerService.GetLayoutString();
            }
            return layoutString;
        }
        /// <summary>
        /// Recomputed after a skipped panel is closed or shown, because either one can empty the
        /// skipped set.
        /// </summary>
        void InitHasSkipPanels()
        {
            HasSkipLoadedPanels = this.PanelsSource.Any(c => c.SkipOnLoad);
        }
        /// <summary>
        /// When the selected panel is the layouts-list panel, the previous selection is returned
        /// instead. Example: select panel P, then open the list; the old layout remembers P's id
        /// rather than the list's id.
        /// </summary>
        string? GetSkipClosedLayoutId()
        {
            if(this.SelectedPanel?.DataContext is LayoutsListViewModel)
            {
                return _oldSelectedPanel2?.Id;
            }
            return this.SelectedPanel?.Id;
        }
        /// <summary>
        /// Only a wrapper registered for the exact runtime type can load a saved parameter;
        /// parameters without a matching wrapper are ignored.
        /// </summary>
        void CloneAddedParameters()
        {
            if(Model.ExtendedParameters != null)
            {
                foreach(var parameter in Model.ExtendedParameters)
                {
                    if(_extendedParameterMap.TryGetValue(parameter.GetType(), out IExtendedWorkspaceParameterWrapper extendedParameter))
                    {
                        extendedParameter.LoadParameter(parameter, this);
                    }
                }
            }
        }
        /// <summary>
        /// Runs between PreInitialize and PostInitialize, so every restored panel already exists
        /// when the saved arrangement is applied.
        /// </summary>
        void DeserializeDockManager()
        {
            // The saved layout places the panels just loaded; an empty one leaves the dock manager's default.
            if(!Model.LayoutString.IsNullOrWhiteSpace())
                _dockLayoutManagerService.SetLayoutString(Model.LayoutString.PrepareLayout());
        }
        /// <summary>
        /// The dock manager receives the layout while every non-skipped panel is visible, and each
        /// panel's earlier visibility is put back afterwards. map.Add throws if two panels share an
        /// id.
        /// </summary>
        void ApplyLayoutString(string layoutString)
        {
            var map = new Dictionary<string, bool>();
            foreach(var panel in ActualPanelsSource)
            {
                map.Add(panel.Id, panel.IsVisible);
                panel.SetIsVisible(true);
            }
            _dockLayoutManagerService.SetLayoutString(layoutString);
            foreach(var panel in ActualPanelsSource)
                panel.SetIsVisible(map[panel.Id]);
        }
        /// <summary>
        /// Only scalar and window values are copied here; layouts and panels are loaded by
        /// PreInitialize.
        /// </summary>
        protected virtual void ModelOnChanged(WorkspaceSettings value)
        {
            Name = value.Name;
            WindowState = value.WindowState;
            WindowStartupLocation = value.WindowStartupLocation;
            WindowMaximizedRect = value.WindowMaximizedRect;
            WindowNormalRect = value.WindowNormalRect;
            WindowTopmost = value.WindowTopmost;
            DoNotShowSkipPanelsOnLoadAgain = value.DoNotShowSkipPanelsOnLoadAgain;
            MainWindowSettings = value.MainWindowSettings;
        }
        /// <summary>
        /// Needs CurrentLayout already set by LoadLayouts and _panelsVisibleMap already created by
        /// PreInitialize. Only settings whose PanelInfoKey is registered as a PanelConfig produce
        /// panels; the rest are dropped and are missing from the next GetCommitedModel.
        /// </summary>
        protected virtual void LoadPanels()
        {
            _restorePanelsMap.Clear();
            var layoutIds = LayoutsSource.Select(c => c.Id).ToHashSet();
            HasSkipLoadedPanels = false;
            IPanelViewModel panel;
            // Main layouts are never in LayoutsSource, so the current layout's id is added to keep
            // its panels from being treated as orphaned.
            var mainLayoutId = CurrentLayout.Id;
            if(!layoutIds.Contains(mainLayoutId))
                layoutIds.Add(mainLayoutId);
            foreach(var settings in Model.Panels.Where(c => c.IsRegistred<PanelConfig>(c.PanelInfoKey)))
            {
                // A panel with an empty LayoutId belongs to no layout and is never skipped for
                // this reason. Example: known ids {A, M} and a panel tagged C gets SkipOnLoad and
                // the MissingLayout flag added.
                if(!settings.LayoutId.IsNullOrWhiteSpace() && !layoutIds.Contains(settings.LayoutId))
                {
                    settings.SkipOnLoad = true;
                    settings.SkipLoadType |= SkipLoadTypes.MissingLayout;
                }
                if(settings.SkipOnLoad)
                {
                    _restorePanelsMap[settings.Id] = settings;
                }

                // Skipped panels are still created and added, so they can be listed and shown
                // later; ActualPanelsSource hides them from everything else.
                panel = CreatePanel(settings);
                var panelIsVisible = panel.IsVisible;
                if(settings.SkipOnLoad)
                {
                    // A skipped panel stays hidden and keeps its settings in LastSettings;
                    // ShowSkippedPanelInLayout later restores its parameter from them.
                    panel.IsVisible = false; //reset value
                    panelIsVisible = false;
                    panel.SkipOnLoad = settings.SkipOnLoad;
                    panel.SkipLoadType = settings.SkipLoadType;
                    panel.LastSettings = settings;
                } else
                    panel.IsVisible = true; //for performance;
                _panelsVisibleMap[panel.Id] = panelIsVisible;
                PanelsSource.Add(panel);
                // Only loaded panels get their saved parameter now; skipped ones receive it when
                // they are shown.
                if(!settings.SkipOnLoad)
                    panel.ChangeParameter(ParameterSource.Restore, settings.Parameter);
            }
            // Counted over the whole PanelsSource, so panels already present from
            // InitializeSinglePanels can also count if flagged.
            var skipCount = PanelsSource.Count(c => c.SkipOnLoad);
            if(skipCount > 0)
            {
                this.HasSkipLoadedPanels = true;
                this.LogWarn($"workspace=[{Name}] has skipped panels count=[{skipCount}]");
            } else
                this.HasSkipLoadedPanels = false;
        }
        /// <summary>
        /// A single panel found by name in the saved layout string is restored, from its
        /// SinglePanels entry matched by PanelInfoKey or from config defaults, and added. Panels
        /// not found are returned instead. An empty layout string parses as an empty document, so
        /// then every panel is returned.
        /// </summary>
        protected virtual IEnumerable<IPanelViewModel>? InitializeSinglePanels(IEnumerable<IPanelViewModel> singlePanels)
        {
            var docResolver = this.Resolve<IXtraDocumentParser>();
            var document = Model.LayoutString.IsNullOrWhiteSpace() ? new XtraDocument() : docResolver.FromString(Model.LayoutString);
            List<IPanelViewModel>? addedPanels = new List<IPanelViewModel>();
            foreach(var panel in singlePanels)
            {
                var prop = docResolver.FindPropertyByObjectName(document, panel.Name);
                if(prop == null)
                {
                    addedPanels.Add(panel);
                    continue;
                }

                var settings = Model.SinglePanels.FirstOrDefault(c => c.PanelInfoKey == panel.ViewModelKey);
                if(settings != null)
                {
                    panel.IsRestored = true;
                    panel.IsActive = settings.IsActive;
                    panel.SetIsVisible(settings.IsVisible);
                    panel.Id = settings.Id;
                    panel.Name = settings.Name;
                    panel.LayoutId = settings.LayoutId;
                    panel.TargetName = settings.TargetName;
                    panel.ChangeParameter(ParameterSource.Restore, settings.Parameter);
                } else
                    RestoreDefaults(panel);
                PanelsSource.Add(panel);
            }
            return addedPanels;
        }
        /// <summary>
        /// The whole switch runs inside BeginUpdate/EndUpdate, and the finally block always closes
        /// the batch and publishes EndLoadLayoutMessage, even after an exception. The old layout
        /// first records its active panel, then panels bound to other layouts are hidden and the
        /// new layout's panels are shown.
        /// </summary>
        protected virtual void CurrentLayoutOnChanged(LayoutViewModel oldLayout, LayoutViewModel newLayout, bool alwaysActivatePanel)
        {
            try
            {
                this.LogInfo("Try change layout [{Name}->{NewName}]", oldLayout?.Name ?? LayoutViewModel.DefaultLayoutName, newLayout?.Name ?? LayoutViewModel.DefaultLayoutName);
                this._dockLayoutManagerService.BeginUpdate();
                this.StartLoadLayoutMessage = new StartLoadLayoutMessage(oldLayout);
                if(oldLayout != null)
                {
                    oldLayout.ActivePanelId = GetSkipClosedLayoutId();
                    oldLayout.IsActive = false;
                }
                // Panels with InLayout not true are not bound to a layout and keep their
                // visibility across switches.
                foreach(var item in this.ActualPanelsSource.Where(c => c.InLayout == true && c.LayoutId != newLayout.Id))
                    item.SetIsVisible(false);
                newLayout.IsActive = true;
                // Written to the field directly so the CurrentLayout setter is not re-entered;
                // ChangeCurrentLayout raises the notification itself.
                _currentLayout = newLayout;
                SetPanelsVisibility(newLayout.Id, isVisible: true);
                //find panel
                var panel = this.ActualPanelsSource.FirstOrDefault(c => c.DataContext is LayoutsListViewModel && c.IsVisible);
                // When the layouts-list panel is visible and activation is not forced, other
                // visible panels are activated if floating and the list panel last, at Background
                // priority, so the list ends up on top. Otherwise the layout's remembered panel is
                // activated.
                if(panel != null && !alwaysActivatePanel)
                {
                    this.ActualPanelsSource.Where(c => c.IsVisible && c != panel).ForEach(c => c.ActivateIfFloat());
                    panel.ActivateIfFloatAsync(DispatcherPriority.Background);
                } else
                    this.ActivateLayoutPanel(newLayout);
            } finally
            {
                EndLoadLayoutMessage = new EndLoadLayoutMessage(newLayout);
                this._dockLayoutManagerService.EndUpdate();
            }
        }
        /// <summary>
        /// Main layouts are kept out of LayoutsSource but can still become current. Each active
        /// layout is assigned in turn, so the last active one wins. With none active, the first
        /// listed layout is used, or a new default main layout.
        /// </summary>
        protected virtual void LoadLayouts()
        {
            foreach(var layoutSettings in Model.Layouts)
            {
                LayoutViewModel layout = new LayoutViewModel(layoutSettings);
                if(!layout.IsMain)
                    LayoutsSource.Add(layout);
                if(layout.IsActive)
                {
                    CurrentLayout = layout;
                }
            }
            if(CurrentLayout == null)
            {
                CurrentLayout = LayoutsSource.FirstOrDefault() ?? CreateDefaultLayout();
            }
        }
        #endregion
        #region Factory
        /// <summary>
        /// Resolves the PanelConfig by the saved key, has the factory build the panel, then copies
        /// the saved id, placement, topmost, name and visibility onto it. The saved title is used
        /// only when the config supplies no title getter. OnCreated runs last, after the panel is
        /// fully configured.
        /// </summary>
        IPanelViewModel CreatePanel(PanelSettings settings, bool clearMaster = false)
        {
            var panelSettings = this.Resolve<PanelConfig>(settings.PanelInfoKey);
            var model = _panelViewModelFactory.CreatePanel(panelSettings, this, clearMaster);
            var logowner = model.DataContext as ILoggerSource;
            if(logowner != null)
            {
                if(settings.LoggerId.HasValue)
                    logowner.LoggerId = settings.LoggerId.Value;
            }
            model.Id = settings.Id;
            model.IsActive = settings.IsActive;
            model.TargetName = settings.TargetName;
            model.LayoutId = settings.LayoutId;
            model.RestoreSelectedGroup(settings.SelectedGroup);
            model.IsRestored = true;
            model.SetStoredTopmost(settings.Topmost);
            if(panelSettings.Title == null)
                model.SetTitleGetter(_ => settings.Title);
            else
                model.SetTitleGetter(panelSettings.Title);
            model.Name = settings.Name;
            model.SetIsVisible(settings.IsVisible);
            panelSettings.OnCreated?.Invoke(model);
            return model;
        }
        /// <summary>
        /// The id is a new GUID in "N" format (32 hex digits, no dashes). Because it is marked
        /// main, it stays out of LayoutsSource, and GetCommitedModel appends it only while it is
        /// current.
        /// </summary>
        LayoutViewModel CreateDefaultLayout()
        {
            var defaultLayout = new LayoutViewModel();
            var defaultSettings = new LayoutSettings { Name = Strings.DefaultLayoutName, IsMain = true };
            defaultSettings.Id = Guid.NewGuid().ToString("N");
            defaultLayout.Model = defaultSettings;
            return defaultLayout;
        }

        #endregion
        #region internal Api
        void SetPanelsVisibility(string layoutId, bool isVisible)
        {
            foreach(var panel in ActualPanelsSource.Where(c => c.LayoutId == layoutId))
                panel.SetIsVisible(isVisible);
        }
        /// <summary>
        /// Returns an existing non-skipped panel with the config's key, or otherwise the matching
        /// initial instance reset to defaults and added. Returns null when neither exists.
        /// </summary>
        IPanelViewModel? FindOrCreateSinglePanel(PanelConfig config)
        {
            var panel = ActualPanelsSource.FirstOrDefault(c => c.ViewModelKey == config.Key);
            if(panel == null)
            {
                panel = _initialPanels.FirstOrDefault(c => c.ViewModelKey == config.Key);
                if(panel != null)
                {
                    RestoreDefaults(panel);
                    PanelsSource.Add(panel);
                }
            }
            return panel;
        }
        /// <summary>
        /// Null TargetName and FloatSize keep the panel's current values, and a null IsVisible
        /// means visible. InLayout false is checked last, so it clears LayoutId even when a
        /// LayoutId was also supplied.
        /// </summary>
        void ApplyPanelParameter(IPanelViewModel panel, PanelParameter panelParameter)
        {
            panel.RestoreSelectedGroup(panelParameter.GroupIndex);
            panel.CenterByPanel = panelParameter.CenterByPanel;
            panel.FloatLocation = panelParameter.FloatLocation;
            panel.TargetName = panelParameter.TargetName ?? panel.TargetName;
            panel.RestoreFloatBounds = panelParameter.RestoreFloatBounds;
            panel.FloatSize = panelParameter.FloatSize ?? panel.FloatSize;
            panel.IsVisible = panelParameter.IsVisible ?? true;
            if(panelParameter.Topmost.HasValue)
                panel.SetTopmost(panelParameter.Topmost.Value, false);
            if(!panelParameter.LayoutId.IsNullOrWhiteSpace())
                panel.LayoutId = panelParameter.LayoutId;
            if(panelParameter.InLayout == false)
                panel.LayoutId = string.Empty;
            panel.FloatState = panelParameter.FloatState;
            panel.IsClone = panelParameter.IsClone;
        }
        /// <summary>
        /// Returns the panel to its config state: default region, default visibility and topmost,
        /// and a Create parameter of null. IsRestored false marks that no saved state was used.
        /// </summary>
        void RestoreDefaults(IPanelViewModel panel)
        {
            var config = this.Resolve<PanelConfig>(panel.ViewModelKey);
            panel.IsRestored = false;
            panel.TargetName = PanelViewModelFactory.ToTargetName(config.Region);
            panel.SetIsVisible(config.DefaultVisible);
            panel.SetTopmost(config.Topmost, false);
            panel.ChangeParameter(ParameterSource.Create, null);
        }
        /// <summary>
        /// Nothing happens when the layout has no remembered panel or the panel is gone; a
        /// minimized floating panel is not activated.
        /// </summary>
        void ActivateLayoutPanel(LayoutViewModel layout)
        {
            if(layout.ActivePanelId.IsNullOrWhiteSpace())
                return;
            var panel = ActualPanelsSource?.FirstOrDefault(c => c.Id == layout.ActivePanelId);
            if(panel != null && panel.FloatState != FloatState.Minimized)
                panel.Activate();
        }
        protected BRARIVIA.Docking.Providers.IShowPanelConfig CreateShowConfig(string? targetName, object? parameter, PanelParameter panelParameter)
        {
            return new ShowConfig
            {
                Workspace = this,
                TargetName = targetName,
                Parameter = parameter,
                ApplicationName = _appConfig.ApplicationShortName,
                PanelInfo = panelParameter,
            };
        }
        #endregion
        #region public Api
        /// <summary>
        /// Отобразить все панели и получить дополнительный объект, при измении которого вернется предыдыдущая конфигурация
        /// </summary>
        /// <remarks>
        /// shor usage: using(ws.ShowAllPanels()){....}
        /// </remarks>
        /// <returns>Дополнительный объект</returns>
        public IDisposable ShowAllPanels()
        {
            this._dockLayoutManagerService.BeginUpdate();
            var map = new Dictionary<string, bool>();
            foreach(var panel in this.ActualPanelsSource)
            {
                map[panel.Id] = panel.IsVisible;
                panel.SetIsVisible(true);
            }
            this._dockLayoutManagerService.EndUpdate();
            return new PanelsVisibilityRestorer(this, _dockLayoutManagerService, map);
        }
        /// <summary>
        /// Изменить текущую разметку
        /// </summary>
        /// <param name="layoutId">Идентификатор разметки</param>
        /// <param name="alwaysActivatePanel">активировать панель на разметки</param>
        public void ChangeCurrentLayout(string layoutId, bool alwaysActivatePanel)
        {
            var oldLayout = CurrentLayout;
            var currentLayout = LayoutsSource.FirstOrDefault(c => c.Id == layoutId);
            if(currentLayout == null)
                return;
            CurrentLayoutOnChanged(oldLayout, currentLayout, alwaysActivatePanel);
            RaisePropertyChanged(nameof(CurrentLayout));
        }
        /// <summary>
        /// Every panel, skipped ones included, stores its current topmost first. Only then, when a
        /// value is given, is that value applied to all, so RestorePanelTopmost gets back the
        /// pre-call state.
        /// </summary>
        public void SavePanelsTopmost(bool? newTopmost = default)
        {
            foreach(var item in PanelsSource)
                item.SaveTopmost();
            if(!newTopmost.HasValue)
                return;
            foreach(var item in PanelsSource)
                item.SetTopmost(newTopmost.Value, true);
        }
        public void RestorePanelTopmost()
        {
            foreach(var item in PanelsSource)
                item.RestoreTopmost();
        }

        /// <summary>
        /// The layout is always added as non-main. If it is not activated, or is already current,
        /// it records the currently selected panel's id as its active panel instead.
        /// </summary>
        public void AddLayout(LayoutViewModel layout, bool activate)
        {
            if(layout == null)
                throw new ArgumentNullException(nameof(layout));
            layout.IsMain = false;
            LayoutsSource.Add(layout);
            if(activate && CurrentLayout != layout)
            {
                CurrentLayout = layout;
            } else
                layout.ActivePanelId = GetSkipClosedLayoutId();
        }
        /// <summary>
        /// Удалить разметку
        /// </summary>
        /// <param name="layout">Разметка</param>
        public void DeleteLayout(LayoutViewModel layout)
        {
            if(layout == null)
                throw new ArgumentNullException(nameof(layout));
            //закрываем панели разметки
            this.PanelsSource.Where(c => c.LayoutId == layout.Id).ToArray().CloseAll(CloseReason.RemoveParentLayout);
            LayoutsSource.Remove(layout);
            DeleteLayoutMessage = new DeleteLayoutMessage(layout);
            if(CurrentLayout == layout)
                CurrentLayout = LayoutsSource.LastOrDefault() ?? CreateDefaultLayout();
        }
        /// <summary>
        /// Builds a fresh WorkspaceSettings from live state. Single panels come from all of
        /// PanelsSource and regular panels only from non-skipped ones, with the untouched skipped
        /// settings appended. Window settings come from the main window service, so they are null
        /// without that service. With saveStoredTopmost, each panel's stored topmost replaces its
        /// current one, such as while a dialog has turned topmost off.
        /// </summary>
        public WorkspaceSettings? GetCommitedModel(bool saveStoredTopmost = false)
        {
            var panelSettings = PanelsSource.OfType<SinglePanelViewModel>().Select(c =>
            {
                var value = c.GetSettings();
                if(saveStoredTopmost)
                    value.Topmost = c.GetStoredTopmost();
                return value;
            }).ToList();
            var settings = ActualPanelsSource.OfType<PanelViewModel>().Select(c =>
            {
                var value = c.GetSettings();
                if(saveStoredTopmost)
                    value.Topmost = c.GetStoredTopmost();
                return value;
            }).Concat(_restorePanelsMap.Values)
            .ToList();
            var extended = _extendedParameterMap.Select(c => c.Value.GetParameter(this)).ToArray();
            var mainWindowService = this.GetService<IMainWindowService>();
            var cashWindowSettings = mainWindowService?.GetWindowSettings(); ;
            var model = new WorkspaceSettings
            {
                Name = Name,
                Layouts = LayoutsSource.Select(c => c.GetCommitedModel()).ToList(),
                WindowMaximizedRect = WindowMaximizedRect,
                WindowNormalRect = WindowNormalRect,
                WindowState = WindowState,
                MainWindowSettings = cashWindowSettings,
                WindowTopmost = WindowTopmost,
                WindowStartupLocation = WindowStartupLocation,
                SinglePanels = panelSettings,
                Panels = settings,
                LayoutString = GetLayoutString(),
                ExtendedParameters = extended,
                DoNotShowSkipPanelsOnLoadAgain = this.DoNotShowSkipPanelsOnLoadAgain
            };
            // LayoutsSource never holds main layouts, so a current main layout is saved by
            // appending it here.
            if(CurrentLayout.IsMain)
                model.Layouts.Add(CurrentLayout.GetCommitedModel());
            return model;
        }
        /// <summary>
        /// Order matters: collections are reset, extended parameters are loaded, single panels are
        /// matched against the saved layout, and layouts are loaded before panels because
        /// LoadPanels reads CurrentLayout. The caller must then apply the dock layout and call
        /// PostInitialize.
        /// </summary>
        public void PreInitialize(IEnumerable<IPanelViewModel> singlePanels)
        {
            if(singlePanels == null)
                throw new ArgumentNullException(nameof(singlePanels));
            _initialPanels = singlePanels.CastToArray();
            _panelsVisibleMap = new Dictionary<string, bool>();
            this.PanelsSource.Clear();
            this.LayoutsSource.Clear();
            this.SinglePanelsSource.Clear();
            // Replaced with a new collection holding only the initial panels that implement
            // ISinglePanelViewModel.
            this.SinglePanelsSource = new ObservableCollection<ISinglePanelViewModel>(_initialPanels.OfType<ISinglePanelViewModel>());
            CloneAddedParameters();
            _singlePanels = this.InitializeSinglePanels(_initialPanels);
            this.LoadLayouts();
            this.LoadPanels();
        }
        /// <summary>
        /// Pumps the dispatcher to SystemIdle so pending work from the applied dock layout is
        /// processed before visibility is finalized. Single panels missing from the saved layout
        /// get defaults and join only if visible by default.
        /// </summary>
        public void PostInitialize()
        {
            DevExpress.Xpf.Core.DispatcherHelper.DoEvents(DispatcherPriority.SystemIdle);
            foreach(var panel in _singlePanels ?? Array.Empty<IPanelViewModel>())
            {
                RestoreDefaults(panel);
                if(panel.IsVisible)
                    this.PanelsSource.Add(panel);
            }

            var map = new Dictionary<string, PanelSettings>();
            // Regular and single-panel settings share one id map; a single-panel entry overwrites
            // a regular one with the same id.
            foreach(var item in Model.Panels.Concat(Model.SinglePanels))
                map[item.Id] = item;

            // A skipped panel is just hidden. Any other panel takes its saved topmost, then the
            // visibility recorded by LoadPanels, or else its saved IsVisible. A panel with neither
            // keeps its current visibility, because settings is left null when the lookup fails.
            foreach(var view in PanelsSource)
            {
                if(view.SkipOnLoad)
                    view.SetIsVisible(false);
                else
                {
                    if(map.TryGetValue(view.Id, out PanelSettings settings))
                        view.SetTopmost(settings.Topmost, false);
                    if(_panelsVisibleMap.TryGetValue(view.Id, out bool isVisible))
                        view.SetIsVisible(isVisible);
                    else if(settings != null)
                        view.SetIsVisible(settings.IsVisible);
                    var config = this.Resolve<PanelConfig>(view.ViewModelKey);
                    _panelViewModelFactory.InitializeView(config, view);
                    view.Initialize();
                }
            }
            _dockLayoutManagerService.FixHiddenInTaskBar();
            if(_oldSelectedPanel != null)
                _oldSelectedPanel.IsActive = true;
            // Load-only state is dropped here.
            _panelsVisibleMap = null;
            _singlePanels = null;
            _oldSelectedPanel = null;
        }

        /// <summary>
        /// Complete load sequence: panel and layout setup, then the saved dock arrangement, then
        /// final visibility and view initialization.
        /// </summary>
        public void Load(IEnumerable<IPanelViewModel> singlePanels)
        {
            if(singlePanels == null)
                throw new ArgumentNullException(nameof(singlePanels));
            _initialPanels = singlePanels.CastToArray();
            this.PreInitialize(_initialPanels);
            this.DeserializeDockManager();
            this.PostInitialize();
        }

        /// <summary>
        /// A single panel is reused and re-activated; the IsActive false-then-true pair makes
        /// activation happen even if it was already active. Any other config creates a new panel
        /// each call. Both paths return the panel id, or an empty string when nothing is shown.
        /// </summary>
        public string? ShowPanel(PanelConfig config, object parameter, string? targetName, PanelParameter panelParameter)
        {
            if(config.IsSingle)
            {
                var panel = FindOrCreateSinglePanel(config);
                if(panel == null)
                    return string.Empty;
                panel.SetTopmost(config.Topmost, false);
                panel.SetIsVisible(true);
                panel.IsActive = false;
                panel.IsActive = true;
                return panel.Id;
            } else
            {
                var sw = Stopwatch.StartNew();
                if(CurrentLayout == null)
                    this.LogWarn("{Name}, CurrentLayout is null", Name);
                var panel = this._panelViewModelFactory.CreatePanel(config, this, initializeView: false);
                this.LogInfo("Panel created by type=[{config.ViewModelType}] elapsed=[{elapsed}]", config.ViewModelType, sw.Elapsed);
                if(!string.IsNullOrWhiteSpace(targetName))
                    panel.TargetName = targetName;
                // The panel may reject or replace the parameter; on rejection it is closed and
                // disposed before anything else sees it.
                var createFirstParameterResult = panel.CreateFirstParameter(CreateShowConfig(targetName, parameter, panelParameter));
                if(!createFirstParameterResult.IsOk)
                {
                    panel.RaiseClose(CloseReason.ClosePanel);
                    panel.Dispose();
                    return string.Empty; //canceled
                } else
                {
                    parameter = createFirstParameterResult.Result;
                }
                // Without a PanelParameter, the panel keeps the placement the factory and
                // targetName gave it.
                if(panelParameter != null)
                {
                    sw.Restart();
                    this.ApplyPanelParameter(panel, panelParameter);
                    this.LogInfo("Panel EXTENSIONS applied by type=[{config.ViewModelType}] elapsed=[{elapsed}]", config.ViewModelType, sw.Elapsed);
                }
                sw.Restart();
                this.LogInfo("Panel configuration applied by type=[{config.ViewModelType}] elapsed=[{elapsed}]", config.ViewModelType, sw.Elapsed);
                sw.Restart();
                // The parameter and view are set up before the panel enters PanelsSource, and data
                // initialization runs only after it is added and active.
                panel.ChangeParameter(ParameterSource.Create, parameter);
                _panelViewModelFactory.InitializeView(config, panel);
                PanelsSource.Add(panel); //view created
                this.LogInfo("Panel shown by type=[{config.ViewModelType}] elapsed=[{elapsed}]", config.ViewModelType, sw.Elapsed);
                panel.IsActive = true;
                panel.IsRestored = true;
                sw.Restart();
                this.LogInfo("Panel initialized parameter by type=[{config.ViewModelType}] elapsed=[{elapsed}]", config.ViewModelType, sw.Elapsed);
                sw.Restart();
                panel.Initialize();
                this.LogInfo("Panel initialized data by type=[{config.ViewModelType}] elapsed=[{elapsed}]", config.ViewModelType, sw.Elapsed);
                config.OnCreated?.Invoke(panel);
                if(panel.DataContext is ISupportInitializeAsync async)
                    async.InitializeAsync();
                return panel.Id;
            }
        }


        public void RefreshTitles()
        {
            foreach(var panel in ActualPanelsSource)
                panel.RefreshTitle();
        }
        #region protect panels
        /// <summary>
        /// Covers shown panels and initial single panels that are not yet shown; Distinct keeps a
        /// panel present in both lists from being visited twice.
        /// </summary>
        void ApplyAction(Action<IPanelViewModel> action)
        {
            foreach(var panel in PanelsSource.Concat(_initialPanels).Distinct())
                action(panel);
        }
        public void DisableCloseBehavior() => ApplyAction(x => x.DisableClosingBehavior = true);
        public void EnableCloseBehavior() => ApplyAction(x => x.DisableClosingBehavior = false);
        #endregion
        /// <summary>
        /// Duplicates every panel of the source layout into newLayout by editing the serialized
        /// dock layout. It grabs the layout string with all panels shown, copies each panel's node
        /// and its container chain up to the enclosing XtraGroup, then creates matching panels.
        /// Finally it applies the edited layout, switches to newLayout and restores visibility and
        /// topmost.
        /// </summary>
        public void CloneLayout(LayoutViewModel sourceLayout, LayoutViewModel newLayout)
        {
            if(sourceLayout == null)
                throw new ArgumentNullException(nameof(sourceLayout));
            if(newLayout == null)
                throw new ArgumentNullException(nameof(newLayout));
            this.GetService<IMainWindowService>();
            var st = GetLayoutString();
            var docResolver = this.Resolve<IXtraDocumentParser>();
            // Holds each panel's visibility and stored topmost before everything is forced visible
            // for the edit; it is reapplied at the end.
            var panelVisibleMap = new Dictionary<string, (bool IsVisible, bool Topmost)>();
            foreach(var item in ActualPanelsSource)
            {
                panelVisibleMap[item.Id] = (item.IsVisible, item.GetStoredTopmost());
                item.SetIsVisible(true);
            }
            var doc = docResolver.FromString(st);
            // Maps an original container key to its copy. It is shared across panels, so a
            // container that several panels sit in is copied only once.
            var conversMap = new Dictionary<string, XtraProperty>();
            foreach(var panel in PanelsSource.Where(_ => _.LayoutId == sourceLayout.Id).ToArray())
            {
                var mainIdPathName = docResolver.FindPropertyByObjectName(doc, panel.Name);
                var mainIdPathNameClone = mainIdPathName.Clone();
                var searchXtraGroupResult = docResolver.FindParentByType(doc, mainIdPathNameClone, "XtraGroup");
                if(searchXtraGroupResult.Exists)
                {
                    foreach(var item in searchXtraGroupResult.Path)
                    {
                        // The panel's own node is skipped here; it is copied separately below.
                        if(item.Key == mainIdPathNameClone["Name"])
                            continue;
                        if(conversMap.ContainsKey(item.Key))
                            continue;
                        var cloneSplitContainer = item.Value.Clone();
                        // Copies get a unique name made of their ObjectType and a new GUID, for
                        // example XtraGroup followed by 32 hex digits. Copied XtraGroup nodes are
                        // marked main.
                        cloneSplitContainer["Name"] = $"{cloneSplitContainer["ObjectType"]}{Guid.NewGuid():N}";
                        if(cloneSplitContainer["ObjectType"] == "XtraGroup")
                            cloneSplitContainer["IsMain"] = bool.TrueString;
                        conversMap.Add(item.Key, cloneSplitContainer);
                        var cloneSplitContainerParent = item.Value.Parent;
                        // Each copy is inserted right after its original, and the parent's
                        // children are reindexed.
                        cloneSplitContainerParent.Children.Insert(cloneSplitContainerParent.Children.IndexOf(item.Value) + 1, cloneSplitContainer);
                        docResolver.ReindexForItems(cloneSplitContainerParent);
                    }
                    // A second pass points copied containers at copied parents. This can only run
                    // after the whole chain has been copied; DockVisibility entries are left
                    // alone.
                    foreach(var item in searchXtraGroupResult.Path)
                    {
                        if(conversMap.ContainsKey(item.Key))
                        {
                            var splitElu = conversMap[item.Key];
                            if(splitElu["ObjectType"] != "DockVisibility")
                            {
                                if(conversMap.ContainsKey(splitElu["TargetName"]))
                                {
                                    splitElu["TargetName"] = conversMap[splitElu["TargetName"]]["Name"];
                                }
                            }
                        }
                    }
                }
                // The panel copy is re-parented onto the copied container when its target was
                // copied.
                if(conversMap.TryGetValue(mainIdPathNameClone["TargetName"], out XtraProperty property))
                    mainIdPathNameClone["TargetName"] = property["Name"];
                var parent = mainIdPathName.Parent;
                parent.Children.Insert(parent.Children.IndexOf(mainIdPathName) + 1, mainIdPathNameClone);
                docResolver.ReindexForItems(parent);
                #region create clone panel
                // The title is fixed to the source panel's title at cloning time.
                var restoreTilte = panel.Title;
                var panelConfig = this.Resolve<PanelConfig>(panel.ViewModelKey);
                var newPanel = _panelViewModelFactory.CreatePanel(panelConfig, this, initializeView: true);
                newPanel.IsRestored = true;
                // The node copy takes the new panel's name, so the applied layout places the new
                // panel where the copy sits.
                mainIdPathNameClone["Name"] = newPanel.Name;
                newPanel.RestoreSelectedGroup(panel.SelectedGroup);
                newPanel.LayoutId = newLayout.Id;
                newPanel.SetTitleGetter(c => restoreTilte);
                newPanel.IsVisible = true;
                newPanel.IsActive = panel.IsActive;
                newPanel.TargetName = mainIdPathNameClone["TargetName"];
                // The new panel inherits the source panel's visibility and stored topmost for the
                // final restore.
                panelVisibleMap[newPanel.Id] = (panel.IsVisible, panel.GetStoredTopmost());
                PanelsSource.Add(newPanel);
                newPanel.ChangeParameter(ParameterSource.Restore, panel.ParameterWrapper.GetParameter(ParameterTargets.Clone));
                newPanel.Initialize();
                #endregion

            }
            LayoutsSource.Add(newLayout);
            {
                // The edited document is applied while all panels are visible; the dispatcher is
                // then pumped before the switch.
                var cloneLayoutD = docResolver.ConvertToString(doc);
                ApplyLayoutString(cloneLayoutD);
                DevExpress.Xpf.Core.DispatcherHelper.DoEvents(DispatcherPriority.SystemIdle);
                // Switching hides panels bound to other layouts, the source layout included.
                CurrentLayout = newLayout;
                foreach(var panel in ActualPanelsSource)
                {
                    if(panelVisibleMap.TryGetValue(panel.Id, out (bool IsVisible, bool Topmost) value))
                    {
                        panel.SetTopmost(value.Topmost, false);
                        // Only panels with no layout or on the new layout get their recorded
                        // visibility back; the others keep the hidden state set by the switch.
                        if(panel.LayoutId.IsNullOrWhiteSpace() || panel.LayoutId == newLayout.Id)
                            panel.SetIsVisible(value.IsVisible);
                    }
                }
            }
        }
        public void SetPanelsVisibility(LayoutViewModel layoutViewModel, bool isVisible)
        {
            if(layoutViewModel == null)
                throw new ArgumentNullException(nameof(layoutViewModel));
            SetPanelsVisibility(layoutViewModel.Id, isVisible);
        }
        /// <summary>
        /// Acts as a toggle. A visible panel is hidden but stays in PanelsSource; a hidden member
        /// is shown again; a panel not yet added is reset to defaults, shown, added and
        /// initialized.
        /// </summary>
        public void ShowHideSinglePanel(ISinglePanelViewModel singlePanel)
        {
            if(singlePanel == null)
                throw new ArgumentNullException(nameof(singlePanel));
            if(singlePanel.IsVisible)
                singlePanel.SetIsVisible(false);
            else if(PanelsSource.Contains(singlePanel))
            {
                singlePanel.SetIsVisible(true);
            } else
            {
                RestoreDefaults(singlePanel);
                singlePanel.SetIsVisible(true);
                PanelsSource.Add(singlePanel);
                (singlePanel.DataContext as ISupportInitialize)?.Initialize();
            }
        }
        /// <summary>
        /// Looks only among the initial panels, by data-context type, and returns null when none
        /// match. A null parameter resets the panel to defaults, which also sets its default
        /// visibility. An already-added panel is just shown, and panelParameter is then ignored.
        /// </summary>
        public IPanelViewModel ShowSinglePanel<TPanel>(object parameter = null, PanelParameter panelParameter = null)
        {
            var searchPanel = _initialPanels.FirstOrDefault(c => c.DataContext is TPanel);
            if(searchPanel == null)
                return null;
            if(parameter == null)
                RestoreDefaults(searchPanel);
            else
                searchPanel.ChangeParameter(ParameterSource.Restore, parameter);
            if(PanelsSource.Contains(searchPanel))
            {
                searchPanel.SetIsVisible(true);
                return searchPanel;
            }
            if(panelParameter != null)
                this.ApplyPanelParameter(searchPanel, panelParameter);
            PanelsSource.Add(searchPanel);
            return searchPanel;
        }
        /// <summary>
        /// Dropping the stored settings means a closed skipped panel is not written back by
        /// GetCommitedModel.
        /// </summary>
        public void TryCloseAndRemove(IPanelViewModel panel)
        {
            panel.Close();
            _restorePanelsMap.Remove(panel.Id);
            InitHasSkipPanels();
        }
        /// <summary>
        /// Turns a skipped panel into a loaded one bound to layoutId. It is visible only if that
        /// layout is current or layoutId is empty. Its view is initialized before the parameter is
        /// restored from the settings LoadPanels stored in LastSettings.
        /// </summary>
        public void ShowSkippedPanelInLayout(IPanelViewModel panel, string layoutId)
        {
            if(panel == null)
                throw new ArgumentNullException(nameof(panel));
            panel.LayoutId = layoutId;
            panel.SkipOnLoad = false;
            panel.SkipLoadType = SkipLoadTypes.None;
            _restorePanelsMap.Remove(panel.Id);
            var active = layoutId.IsNullOrWhiteSpace() || CurrentLayout.Id == layoutId;
            this._panelViewModelFactory.InitializeView(this.Resolve<PanelConfig>(panel.ViewModelKey), panel);
            panel.SetIsVisible(active);
            panel.ChangeParameter(ParameterSource.Restore, panel.LastSettings.Parameter);
            panel.Initialize();
            InitHasSkipPanels();
        }
        public ICommand PreShowDialogCommand => _preShowDialogCommand;
        /// <summary>
        /// Turns topmost off for the window and every panel, and keeps the prior values for
        /// OnPostShowDialog. A second call before the matching post call would record the
        /// already-cleared values.
        /// </summary>
        protected virtual void OnPreShowDialog()
        {
            _fixTopmost = WindowTopmost;
            WindowTopmost = false;
            SavePanelsTopmost(false);
        }
        public ICommand PostShowDialogCommand => _postShowDialogCommand;
        /// <summary>
        /// Puts back the window topmost saved by OnPreShowDialog and each panel's stored topmost.
        /// </summary>
        protected virtual void OnPostShowDialog()
        {
            WindowTopmost = _fixTopmost;
            RestorePanelTopmost();
        }
        #endregion

        /// <summary>
        /// Returned by ShowAllPanels. Dispose reapplies the recorded visibility in one update batch
        /// and leaves panels missing from the map alone.
        /// </summary>
        sealed class PanelsVisibilityRestorer : IDisposable
        {
            readonly WorkspaceViewModel _workspace;
            readonly ICurrentDockLayoutManagerService _dockLayoutManagerService;
            readonly IDictionary<string, bool> _visibleMap;

            public PanelsVisibilityRestorer(WorkspaceViewModel workspace, ICurrentDockLayoutManagerService dockLayoutManagerService, IDictionary<string, bool> visibleMap)
            {
                _workspace = workspace;
                _dockLayoutManagerService = dockLayoutManagerService;
                _visibleMap = visibleMap;
            }

            public void Dispose()
            {
                _dockLayoutManagerService?.BeginUpdate();
                foreach(var panel in _workspace.ActualPanelsSource)
                    if(_visibleMap.TryGetValue(panel.Id, out bool value))
                        panel.SetIsVisible(value);
                _dockLayoutManagerService?.EndUpdate();
            }
        }
    }
}
