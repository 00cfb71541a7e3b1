/*
 * Manages the active workspace of a docking host, together with its single panels and default
 * panel templates, and stores these in settings that derived classes load and save. The
 * constructor subscribes to messenger requests for showing panels and switching workspaces, and
 * builds the commands. Initialize creates the single panels, loads settings and installs the first
 * workspace through OnInitializing without the teardown path. Later switches go through the
 * ActiveWorkspace setter into ActiveWorkspaceOnChanged, which mirrors the workspace into the
 * session. On window closing, OnClosingExecute may ask the user about the current workspace,
 * applies the answer, then commits and saves the settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Docking.Views.Panels;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Xaml.Localization;
using LocalizationProvider = Utils.Xaml.Localization.LocalizationProvider;

namespace BRARIVIA.Docking.ViewModels;

/// <summary>
/// Базовый класс для ViewModel менеджеров для поддержки сохранения позиций панелей
/// </summary>
public abstract partial class DockingViewModelBase<TSettings> : LoggerSourceViewModelBase
    where TSettings : DockingViewModelSettingsBase, new()
{
    #region private

    /// <summary>
    /// Провайдер сессии
    /// </summary>
    private readonly ISession _sessionProvider;
    /// <summary>
    /// Фабрика панелей
    /// </summary>
    private readonly IPanelViewModelFactory _panelFactory;
    /// <summary>
    /// Фабрика рабочих болстей
    /// </summary>
    private readonly IWorkspaceViewModelFactory _workspaceFactory;
    /// <summary>
    /// Поставщик рабочих областей
    /// </summary>
    private readonly IWorkspaceProvider _workspaceProvider;
    /// <summary>
    /// Загружаемая рабочая область
    /// </summary>
    private WorkspaceSettings _loadedWorkspace;
    /// <summary>
    /// Активная рабочая область
    /// </summary>
    private WorkspaceViewModel _activeWorkspace;
    /// <summary>
    /// Набор одиночных панелей варианта приложения
    /// </summary>
    private ObservableCollection<IPanelViewModel> _singlePanelsSource;
    /// <summary>
    /// Шаблны по-умолчанию для открытия панелей
    /// </summary>
    private Dictionary<string, string> _defaultTemplates;
    /// <summary>
    /// Элементы меню доступных панелей для закрепления
    /// </summary>
    private ObservableCollection<AttachMenuItemViewModel> _attachMenuItemsSource;
    /// <summary>
    /// Команда открытия списка рабочих областей
    /// </summary>
    private readonly IDelegateCommand _workspacesListCommand;
    /// <summary>
    /// Команда открытия менеджера рабочих областей
    /// </summary>
    private readonly IDelegateCommand _showWorkspaceManagerCommand;
    /// <summary>
    /// Команда закрытия групп вкладок
    /// </summary>
    private readonly ICommand _closingGroupPanelsCommand;
    /// <summary>
    /// Команда открытия настроек внешних документов
    /// </summary>
    private readonly IDelegateCommand _layoutsSettingsCommand;
    /// <summary>
    /// Команда открытия списка доступных экранов
    /// </summary>
    private readonly ICommand _layoutsListCommand;

    #endregion

    #region ^ Constructor ^

    /// <summary>
    /// Every dependency is checked before anything is registered, so a null argument throws before
    /// any messenger or culture subscription is made.
    /// </summary>
    protected DockingViewModelBase(
        IMessenger messenger,
        LocalizationProvider localizationProvider,
        ISession session,
        IPanelViewModelFactory panelViewModelFactory,
        IWorkspaceViewModelFactory workspaceFactory,
        IWorkspaceProvider workspaceProvider)
    {
        if (messenger == null)
        {
            throw new ArgumentNullException(nameof (messenger));
        }

        if (localizationProvider == null)
        {
            throw new ArgumentNullException(nameof (localizationProvider));
        }

        if (session == null)
        {
            throw new ArgumentNullException(nameof (session));
        }

        if (panelViewModelFactory == null)
        {
            throw new ArgumentNullException(nameof (panelViewModelFactory));
        }

        if (workspaceFactory == null)
        {
            throw new ArgumentNullException(nameof (workspaceFactory));
        }

        if (workspaceProvider == null)
        {
            throw new ArgumentNullException(nameof (workspaceProvider));
        }

        // Both collections must exist before Initialize, which adds panels to SinglePanelsSource
        // and passes it to the workspace.
        DefaultTemplates = new Dictionary<string, string>();
        SinglePanelsSource = new ObservableCollection<IPanelViewModel>();

        // This object is the recipient for all three messages. The two show-panel handlers
        // dereference ActiveWorkspace, so they rely on Initialize having set it.
        messenger.Register<ShowPanelByTypeMessage>(this, OnShowPanelByType);
        messenger.Register<ShowPanelByNameMessage>(this, OnShowPanelByName);
        messenger.Register<SetActiveWorkspaceMessage>(this, OnSetActiveWorkspace);

        _sessionProvider = session;
        _panelFactory = panelViewModelFactory;
        _workspaceFactory = workspaceFactory;
        _workspaceProvider = workspaceProvider;

        localizationProvider.CultureChanged += LocalizationProviderOnCultureChanged;
        // One menu item is built for each resolved AttachMenuConfig, once, at construction. Their
        // titles are refreshed later by LocalizationProviderOnCultureChanged.
        AttachMenuItemsSource = new ObservableCollection<AttachMenuItemViewModel>(
            this.Resolve<IEnumerable<AttachMenuConfig>>().Select(c => new AttachMenuItemViewModel(c)));

        _workspacesListCommand = new DelegateCommand(OnWorkspacesList, OnCanWorkspacesList);
        // This command takes a DevExpress LayoutGroup parameter and has no can-execute predicate.
        _closingGroupPanelsCommand = new DelegateCommand<DevExpress.Xpf.Docking.LayoutGroup>(ClosingGroupPanelsCommandExecute);
        _layoutsSettingsCommand = new DelegateCommand(OnLayoutsSettings, OnCanLayoutsSettings);
        _showWorkspaceManagerCommand = new DelegateCommand(OnShowWorkspaceManager, OnCanShowWorkspaceManager);
        _layoutsListCommand = new DelegateCommand(OnLayoutsList, OnCanLayoutsList);
    }

    #endregion

    #region ^ Properties ^

    /// <summary>
    /// Набор одиночных панелей
    /// </summary>
    public ObservableCollection<IPanelViewModel> SinglePanelsSource
    {
        get => _singlePanelsSource;
        set => SetProperty(ref _singlePanelsSource, value, nameof (SinglePanelsSource));
    }

    /// <summary>
    /// Активная рабочая область
    /// </summary>
    public WorkspaceViewModel ActiveWorkspace
    {
        get => _activeWorkspace;
        set
        {
            // A reference-equal value is ignored, so setting the same workspace again does not
            // reload it.
            if (value == _activeWorkspace)
            {
                return;
            }

            // The setter never writes the field itself; ActiveWorkspaceOnChanged assigns
            // _activeWorkspace, so an override that skips the base call leaves the old workspace
            // in place.
            ActiveWorkspaceOnChanged(_activeWorkspace, value);
            // ActiveWorkspaceOnChanged has already raised this notification before loading the
            // workspace. This second one follows the completed switch.
            RaisePropertyChanged(nameof (ActiveWorkspace));
        }
    }

    /// <summary>
    /// Шаблоны по-умолчанию для открытия панелей
    /// </summary>
    public Dictionary<string, string> DefaultTemplates
    {
        get => _defaultTemplates;
        set => SetProperty(ref _defaultTemplates, value, nameof (DefaultTemplates));
    }

    /// <summary>
    /// Элементы меню доступных панелей для закрепления
    /// </summary>
    public ObservableCollection<AttachMenuItemViewModel> AttachMenuItemsSource
    {
        get => _attachMenuItemsSource;
        set => SetProperty(ref _attachMenuItemsSource, value, nameof (AttachMenuItemsSource));
    }

    #endregion

    #region ^ Methods ^

    #region public

    /// <summary>
    /// Установить загруженну ю рабочую область
    /// </summary>
    public void SetLoadedWorkspace(WorkspaceSettings workspace)
    {
        // Only stores the value. GetOrCreateWorkspace() reads it later, and null there yields a
        // new default workspace.
        _loadedWorkspace = workspace;
    }

    /// <summary>
    /// Инициализировать
    /// </summary>
    public void Initialize(WorkspaceViewModel workspace)
    {
        try
        {
            // Single panels are created before settings are loaded, because OnInitializing hands
            // SinglePanelsSource to the workspace's PreInitialize.
            var panelViewModelFactory = _panelFactory;
            foreach (var panelConfig in GetSinglePanelConfigs())
            {
                var panel = panelViewModelFactory.CreateSinglePanel(panelConfig, this);
                // Only a panel whose DataContext implements ILoggerSource is chained to this
                // logger; other panels are added without it.
                var source = panel.DataContext as ILoggerSource;
                source?.SetParentLoggerSource(this);
                SinglePanelsSource.Add(panel);
            }

            var settings = LoadSettings();
            OnInitializing(settings, workspace);
        }
        catch (Exception ex)
        {
            // The error is logged and swallowed, so a failure can leave SinglePanelsSource partly
            // filled and the active workspace unset.
            this.LogError($"Ошибка при инициализации {nameof (DockingViewModelBase<TSettings>)}", ex);
        }
    }

    /// <summary>
    /// Создать или получить рабочую область для загрузки из настроек
    /// </summary>
    public virtual WorkspaceViewModel GetOrCreateWorkspace() => GetOrCreateWorkspace(_loadedWorkspace);

    /// <summary>
    /// Asks the active workspace's panels to close with reason CloseMainWindow and returns their
    /// closing infos. CheckDirtyWorkspace materialises the result and shows it in the dialog.
    /// </summary>
    public virtual IEnumerable<ClosingPanelInfo> RequestCloseMainWindow() => ActiveWorkspace.ActualPanelsSource.RequestClosing(CloseReason.CloseMainWindow);

    #endregion

    #region protected

    #region Event handlers

    /// <summary>
    /// Обработчик установки активной рабочей области
    /// </summary>
    protected virtual void OnSetActiveWorkspace(SetActiveWorkspaceMessage message)
    {
        // With a model and ChangeOnlyModel, only the current view model's Model is replaced and no
        // switch occurs. With a model otherwise, a new view model from the factory goes through
        // the setter and does a full switch. With no model, a supplied view model is used, and if
        // neither is given the workspace stays.
        var model = message.Workspace;
        if (model != null)
        {
            if (message.ChangeOnlyModel)
            {
                ActiveWorkspace.Model = model;
            }
            else
            {
                ActiveWorkspace = _workspaceFactory.CreateWorkspace(model);
            }
        }
        else
        {
            var vm = message.WorkspaceViewModel;
            if (vm != null)
            {
                ActiveWorkspace = vm;
            }
        }

        // This runs after any switch. ActiveWorkspaceOnChanged therefore logs the IsDefault value
        // the new view model had before this line, not message.IsDefault.
        ActiveWorkspace.IsDefault = message.IsDefault;
    }

    /// <summary>
    /// Обработчик изменения активной рабочей области
    /// </summary>
    protected virtual void ActiveWorkspaceOnChanged(WorkspaceViewModel old, WorkspaceViewModel value)
    {
        // The outgoing workspace is detached from the window state, the current flag, logging and
        // its close behavior before each of its panels receives a close with reason
        // ChangeActiveWorkspace.
        if (_activeWorkspace != null)
        {
            _activeWorkspace.MainWindowStateAccessor = null;
            _activeWorkspace.IsCurrent = false;
            _activeWorkspace.ParentLoggerSource = null;
            _activeWorkspace.DisableCloseBehavior();
            foreach (var panelViewModel in _activeWorkspace.ActualPanelsSource)
            {
                panelViewModel.RaiseClose(CloseReason.ChangeActiveWorkspace);
            }
        }

        // This log runs before the assignment, so _activeWorkspace still names the old workspace
        // (or the not-loaded text when there is none).
        this.LogInfo($"Смена рабочей области: {_activeWorkspace?.Name ?? Strings.DontLoadedWorkspace} -> {value?.Name ?? Strings.DontLoadedWorkspace}");
        // Requires a non-null value, since the calls that follow dereference it. The session
        // receives the same instance, keeping both views of the active workspace in step.
        _activeWorkspace = value;
        _activeWorkspace.SetParentLoggerSource(this);
        value.SetParentViewModel(this);
        _sessionProvider.ActiveWorkspace = value;
        value.IsCurrent = true;
        RaisePropertyChanged(nameof (ActiveWorkspace));

        // The workspace is loaded with the shared single panels before the session's loaded event
        // fires, so listeners see a loaded workspace.
        value.Load(SinglePanelsSource);
        _sessionProvider.RaiseActiveWorkspaceLoaded();

        // Panels of every layout except CurrentLayout are hidden. For example, with layouts A, B
        // and C and B current, A and C have their panels hidden and B is left untouched.
        foreach (var layout in value.LayoutsSource)
        {
            if (layout == value.CurrentLayout)
            {
                continue;
            }

            value.SetPanelsVisibility(layout, false);
        }

        if (value.IsDefault)
        {
            this.LogInfo("По умолчанию установлена пустая рабочая область");
        }
        else
        {
            this.LogInfo("По умолчанию установлена рабочая область {0}", value.Name);
        }
    }

    /// <summary>
    /// Обработчик закрытия формы
    /// </summary>
    protected virtual void OnClosing(bool force, CancelEventArgs e)
    {
    }

    /// <summary>
    /// Обработчик закрытия формы
    /// </summary>
    protected virtual void OnClosed()
    {
    }

    /// <summary>
    /// Получить заголовок для диалога запроса подтверждения закрытия
    /// </summary>
    protected virtual string GetCloseApplicationTitle()
    {
        return Strings.CloseApplicationTitle;
    }

    /// <summary>
    /// Получить сообщение для диалога запроса подтверждения закрытия
    /// </summary>
    protected virtual string GetCloseApplicationMessage(bool isLoadedWorkspace, bool hasPanels)
    {
        // isLoadedWorkspace arrives as !IsDefault from CheckDirtyWorkspace. A named workspace with
        // panels gets the has-active-window variant of the close-workspace text, and a default
        // workspace without panels gets the plain close-application text.
        if (isLoadedWorkspace)
        {
            return hasPanels
                ? Strings.CloseCurrentWorkspaceHasActiveWindowQuestionMessage
                : Strings.CloseCurrentWorkspaceQuestionMessage;
        }

        return hasPanels
            ? Strings.CloseApplicationHasActiveWindowQuestionMessage
            : Strings.CloseApplicationQuestionMessage;
    }

    /// <summary>
    /// Зафиксировать изменения текущей сессии
    /// </summary>
    /// <remarks>Должен вызывать родитель</remarks>
    protected virtual void CommitSettingsChanges(TSettings settings)
    {
        // Templates are always written. The workspace name is written only for a non-default
        // workspace, so a default one leaves the previous ActiveWorkspaceName in the settings.
        settings.DefaultTemplates = DefaultTemplates;
        if (!ActiveWorkspace.IsDefault)
        {
            // On closing this runs after CommitClosingWorkspaceResponse. A default workspace the
            // user just named and chose to save has IsDefault false by then, so its new name is
            // recorded.
            settings.ActiveWorkspaceName = ActiveWorkspace.Name;
        }
    }

    /// <summary>
    /// Обработчик смены локализации
    /// </summary>
    protected void LocalizationProviderOnCultureChanged()
    {
        // The null-conditional lets a culture change before Initialize skip the workspace and
        // refresh only the menu titles.
        ActiveWorkspace?.RefreshTitles();
        foreach (var menuItem in AttachMenuItemsSource)
        {
            menuItem.UpdateTitle();
        }
    }

    /// <summary>
    /// Обработчик запроса открытия панели по имени
    /// </summary>
    protected virtual void OnShowPanelByName(ShowPanelByNameMessage message)
    {
        // The panel config is resolved by name. The id returned by ShowPanel is written back into
        // the message, so the sender can read it after sending.
        var panelConfig = this.Resolve<PanelConfig>(message.ViewModelName);
        var panelName = ActiveWorkspace.ShowPanel(panelConfig, message.Parameter, message.TargetName, message.PanelParameter);
        message.SetPanelId(panelName);
    }

    /// <summary>
    /// Обработчик запроса открытия панели по типу
    /// </summary>
    protected virtual void OnShowPanelByType(ShowPanelByTypeMessage message)
    {
        // Same flow as OnShowPanelByName, with the panel config resolved by view model type
        // instead of by name.
        var panelConfig = this.Resolve<PanelConfig>(message.ViewModelType);
        var panelName = ActiveWorkspace.ShowPanel(panelConfig, message.Parameter, message.TargetName, message.PanelParameter);
        message.SetPanelId(panelName);
    }

    #endregion

    /// <summary>
    /// Получить набор конфигураций "одиночных" панелей
    /// </summary>
    protected virtual IEnumerable<PanelConfig> GetSinglePanelConfigs()
    {
        // By default every registered PanelConfig counts as a single panel. Derived classes can
        // narrow this set.
        return this.Resolve<IEnumerable<PanelConfig>>();
    }

    /// <summary>
    /// Создать или получить рабочую область для загрузки из настроек
    /// </summary>
    protected virtual WorkspaceViewModel GetOrCreateWorkspace(WorkspaceSettings settings)
    {
        // With null settings the provider creates a fresh workspace and IsDefault becomes true.
        // With stored settings, IsDefault becomes false.
        var workspaceSettings = settings ?? _workspaceProvider.CreateNewWorkspace();

        var workspace = _workspaceFactory.CreateWorkspace(workspaceSettings);
        workspace.IsDefault = settings == null;
        return workspace;
    }

    /// <summary>
    /// Sets the field directly, bypassing the setter. There is no old-workspace teardown, no Load
    /// and no layout hiding; PreInitialize is used instead.
    /// </summary>
    protected virtual void OnInitializing(TSettings settings, WorkspaceViewModel workspace)
    {
        // The templates dictionary is taken from the settings object that LoadSettings returned.
        DefaultTemplates = settings.DefaultTemplates;
        _activeWorkspace = workspace;
        _activeWorkspace.SetParentLoggerSource(this);
        workspace.SetParentViewModel(this);
        _sessionProvider.ActiveWorkspace = workspace;
        workspace.IsCurrent = true;
        workspace.PreInitialize(SinglePanelsSource);

        // Lets queued dispatcher work run, down to SystemIdle priority, before the loaded event
        // fires and bindings are notified.
        DispatcherHelper.DoEvents(DispatcherPriority.SystemIdle);
        _sessionProvider.RaiseActiveWorkspaceLoaded();
        RaisePropertyChanged(nameof (ActiveWorkspace));
    }

    /// <summary>
    /// Загрузить настройки
    /// </summary>
    protected abstract TSettings LoadSettings();

    /// <summary>
    /// Сохранить настройки
    /// </summary>
    protected abstract void SaveSettings(TSettings settings);

    /// <summary>
    /// Получить сервис диалога подтверждения закрытия
    /// </summary>
    protected abstract IDialogServiceEx GetCloseDialogService();

    /// <summary>
    /// Получить название приложения
    /// </summary>
    protected abstract string GetApplicationName();

    /// <summary>
    /// Обработчик закрытия формы
    /// </summary>
    public void OnClosingExecute(bool force, CancelEventArgs e)
    {
        try
        {
            // Settings are read fresh at closing time, then changes are committed into that
            // instance and saved.
            var settings = LoadSettings();
            // A forced close skips the dialog with an accepted response. A null response from
            // CheckDirtyWorkspace means there was nothing to ask.
            var response = force ? new ClosingWorkspaceResponse { IsOk = true } : CheckDirtyWorkspace();

            // Only an explicit refusal cancels closing; a null response carries on to the settings
            // save.
            if (response != null && !response.IsOk)
            {
                e.Cancel = true;
                return;
            }

            // Derived classes can still cancel here. Nothing has been committed or saved yet, so a
            // cancel leaves the workspace and settings untouched.
            OnClosing(force, e);
            if (e.Cancel)
            {
                return;
            }

            // Panels are closed and the workspace is saved only when a response exists. A default,
            // empty workspace skips this step.
            if (response != null)
            {
                CommitClosingWorkspaceResponse(response);
            }

            CommitSettingsChanges(settings);
            SaveSettings(settings);
        }
        catch (Exception ex)
        {
            // On an exception the close is not cancelled unless e.Cancel was already set, and
            // OnClosed still runs from the finally block.
            this.LogError("Ошибка при обработке закрытия формы " + GetType().Name, ex);
        }
        finally
        {
            if (!e.Cancel)
            {
                OnClosed();
            }
        }
    }
    
    /// <summary>
    /// Builds the user's answer to closing, or null when there is nothing to confirm.
    /// </summary>
    private ClosingWorkspaceResponse CheckDirtyWorkspace()
    {
        // Only PanelViewModel instances count as open panels for the message and the dialog
        // options.
        var hasPanels = ActiveWorkspace.ActualPanelsSource.OfType<PanelViewModel>().Any();
        var closingPanels = RequestCloseMainWindow().ToArray();

        // Returns null only when there are no such panels, no closing infos and the workspace is
        // default.
        if (!hasPanels && !closingPanels.Any() && ActiveWorkspace.IsDefault)
        {
            return null;
        }

        // Topmost state of the panels is saved before the modal dialog and restored after it.
        ActiveWorkspace.SavePanelsTopmost();

        string message = GetCloseApplicationMessage(!ActiveWorkspace.IsDefault, hasPanels);
        string restart = Environment.NewLine;
        // For a default workspace with panels, saving is allowed but not preselected and a name
        // field is offered. For a named workspace, saving is allowed and preselected without a
        // name field.
        var response = this.GetCloseDialogService().ShowClosingWorkspaceDialog(this, c =>
               c.Title(GetCloseApplicationTitle())
                .AllowTitle()
                .WindowTitle(GetApplicationName())
                .ClosingPanels(closingPanels)
                .Message(message)
                .SetAllowNeedSaveCurrentWorkspace(!ActiveWorkspace.IsDefault || hasPanels)
                .SetNeedSaveCurrentWorkspace(!ActiveWorkspace.IsDefault)
                .SetAllowCurrentWorkspaceName(ActiveWorkspace.IsDefault && hasPanels)
                .YesNo());

        // Logs the message, each closing panel's message on its own line, and whether the user
        // accepted. The dialog's response is dereferenced here.
        this.LogWarn($"{message}{restart}{closingPanels.Select(c => c.Message).Join(restart)}{restart}{response.IsOk}");
        ActiveWorkspace.RestorePanelTopmost();

        return response;
    }

    /// <summary>
    /// Выполнить действие по ответу пользователя о закрытии
    /// </summary>
    private void CommitClosingWorkspaceResponse(ClosingWorkspaceResponse response)
    {
        //Получить настроки закрываемой рабочей области до закрытия окон
        var model = ActiveWorkspace.GetCommitedModel(false);
        // The panels are iterated over an array copy, so each is closed and disposed without
        // depending on the live collection.
        foreach (var panelViewModel in ActiveWorkspace.ActualPanelsSource.ToArray())
        {
            panelViewModel.RaiseClose(CloseReason.CloseMainWindow);
            panelViewModel.Dispose();
        }

        // Close behavior is disabled only after every panel has been closed and disposed.
        ActiveWorkspace.DisableCloseBehavior();
        // A default workspace takes the name from the dialog and stays default unless the user
        // chose to save. The model captured earlier gets the same name, because it was taken
        // before the rename.
        if (ActiveWorkspace.IsDefault)
        {
            ActiveWorkspace.Name = response.CurrentWorkspaceName;
            ActiveWorkspace.IsDefault = !response.NeedSaveCurrentWorkspace;
            model.Name = ActiveWorkspace.Name;
        }
        
        // Only the model captured before closing is saved, and only when the user asked for it.
        if (response.NeedSaveCurrentWorkspace)
        {
            _workspaceProvider.Save(model);
        }
    }

    #endregion

    #endregion

    #region ^ ICommands members ^

    /// <summary>
    /// Команда открытия списка рабочих областей
    /// </summary>
    public IDelegateCommand WorkspacesListCommand => _workspacesListCommand;

    /// <summary>
    /// Может ли выполтится команда открытия списка рабочих областей
    /// </summary>
    protected virtual bool OnCanWorkspacesList()
    {
        // Always enabled; derived classes can override this predicate.
        return true;
    }

    /// <summary>
    /// Обработчик команды открытия списка рабочих областей
    /// </summary>
    protected virtual void OnWorkspacesList()
    {
        // The dialog service is looked up by the Constants.ServiceDialog key on each execution.
        this.GetService<IDialogService>(Constants.ServiceDialog).ShowWorkspacesList(this);
    }

    #region Менеджер рабочих областей

    /// <summary>
    /// Команда открытия менеджера рабочих областей
    /// </summary>
    public IDelegateCommand ShowWorkspaceManagerCommand => _showWorkspaceManagerCommand;

    /// <summary>
    /// Может ли выполтится команда открытия менеджера рабочих областей
    /// </summary>
    protected virtual bool OnCanShowWorkspaceManager()
    {
        return true;
    }

    /// <summary>
    /// Обработчик команды открытия менеджера рабочих областей
    /// </summary>
    protected virtual void OnShowWorkspaceManager()
    {
        // The dialog receives the current ActiveWorkspace and this view model.
        this.GetService<IDialogService>(Constants.ServiceDialog).ShowWorkspaceManage(ActiveWorkspace, this);
    }

    #endregion

    #region Закрытие вкладок

    /// <summary>
    /// Команда закрытия вкладок группы
    /// </summary>
    public ICommand ClosingGroupPanelsCommand => _closingGroupPanelsCommand;

    #endregion

    #region Внешние документы

    /// <summary>
    /// Команда открытия настроек внешних документов
    /// </summary>
    public IDelegateCommand LayoutsSettingsCommand => _layoutsSettingsCommand;

    protected virtual bool OnCanLayoutsSettings()
    {
        // Always enabled unless overridden.
        return true;
    }

    protected virtual void OnLayoutsSettings()
    {
        // Uses the registered IDocumentManagerService to show the layout settings for this view
        // model.
        this.GetService<IDocumentManagerService>().ShowLayoutsSettings(this);
    }

    /// <summary>
    /// Команда открытия списка доступных экранов
    /// </summary>
    public ICommand LayoutsListCommand => _layoutsListCommand;

    protected virtual bool OnCanLayoutsList()
    {
        // Always enabled unless overridden.
        return true;
    }

    /// <summary>
    /// Unlike the other command handlers this one is not virtual. It opens LayoutsListViewModel as
    /// a panel.
    /// </summary>
    protected void OnLayoutsList()
    {
        this.ShowPanelViewModel<LayoutsListViewModel>();
    }
    
    /// <summary>
    /// True when the panel's LayoutId is blank or equals the current layout's Id. For example, ""
    /// gives true, and any non-blank id gives false when there is no active workspace or current
    /// layout.
    /// </summary>
    private bool CheckDockLayout(PanelViewModelBase c) =>
        c.LayoutId == ActiveWorkspace?.CurrentLayout?.Id || string.IsNullOrWhiteSpace(c.LayoutId);
    
    #endregion

    #endregion
}
