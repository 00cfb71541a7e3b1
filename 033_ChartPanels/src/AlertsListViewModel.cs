/*
 * View model for an alerts panel that lists chart markers from an alerts settings provider,
 * filtered to the active layout unless all layouts are requested. The constructor subscribes to
 * the provider's notifier callback and to the session's workspace-loaded event. Each workspace
 * load rewires a PropertyChanged handler so that a change of current layout rebuilds the list.
 * Incoming alerts are dispatched through GuiAsync before being appended, and toggle properties
 * write through to the provider and re-run its Initialize. Notifier settings are edited on a
 * serialized copy and applied only when the dialog returns OK.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

using DevExpress.Mvvm;

using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Platform.Settings.Alerts;
using BRARIVIA.Platform.Settings.Common;

using Utils.Common.Collections;
using Utils.Common.Serialization;

using IDialogService = DevExpress.Mvvm.IDialogService;

#nullable enable
[Guid("90D08B6F-B3E5-4150-9276-4F8AFE4AF6FE")]
internal sealed class AlertsListViewModel : LoggerSourceViewModelBase, IClosableViewModel,
    IParameterizedViewModel<AlertsListSettings>, GridControlStoreHost
{
    private readonly IAlertsSettingsProvider _alertsService;
    private readonly ISerializer _serializer;
    private readonly ISession _session;
    /// <summary>
    /// Holds the workspace whose PropertyChanged is currently hooked, so the handler can be removed
    /// from that same instance when another workspace loads or the panel closes.
    /// </summary>
    private WorkspaceViewModel? _workspace;
    private string? _gridControlSettings;
    private ObservableCollection<LogPanelViewModel>? _alertsSource;
    private bool _isEnabledNotification;
    private bool _isEnabledSounds;
    private bool _isReceiveAllLayouts;
    private readonly IWorkspaceHotKeys _globalHotKeys;
    private readonly ICommand _showNotifiersSettingsCommand;

    public AlertsListViewModel(IAlertsSettingsProvider alertsService, ISession session, ISerializer serializer,
        IWorkspaceHotKeys globalHotKeys)
    {
        if (alertsService is null) throw new ArgumentNullException(nameof(alertsService));
        if (session is null) throw new ArgumentNullException(nameof(session));
        if (serializer is null) throw new ArgumentNullException(nameof(serializer));
        if (globalHotKeys is null) throw new ArgumentNullException(nameof(globalHotKeys));

        _globalHotKeys = globalHotKeys;
        _alertsService = alertsService;
        _session = session;
        _serializer = serializer;

        _session.ActiveWorkspaceLoaded += OnActiveWorkspaceLoaded;

        _alertsService.AddNotifierHandler(OnAlertReceived);

        // An empty collection is set here so that OnAlertReceived has something to Add to before
        // RestoreAlertsSource first runs.
        AlertsSource = new ObservableCollection<LogPanelViewModel>();

        // Created once and always executable, whereas ClearCommand below builds a new command on
        // every read.
        _showNotifiersSettingsCommand =
            new DelegateCommand(OnShowNotifiersSettings, () => true);
    }

    public IWorkspaceHotKeys GlobalHotKeys => _globalHotKeys;

    public ObservableCollection<LogPanelViewModel>? AlertsSource
    {
        get => _alertsSource;
        set => SetValue(ref _alertsSource, value);
    }

    public bool IsEnabledNotification
    {
        get => _isEnabledNotification;
        // After writing the flag to the provider, the provider's Initialize is run again;
        // IsEnabledSounds follows the same pattern.
        set => SetValue(ref _isEnabledNotification, value, () =>
        {
            _alertsService.IsEnabledNotification = value;
            _alertsService.Initialize();
        });
    }

    public bool IsEnabledSounds
    {
        get => _isEnabledSounds;
        set => SetValue(ref _isEnabledSounds, value, () =>
        {
            _alertsService.IsEnabledSounds = value;
            _alertsService.Initialize();
        });
    }

    public bool IsReceiveAllLayouts
    {
        get => _isReceiveAllLayouts;
        set => SetValue(ref _isReceiveAllLayouts, value, () =>
        {
            _alertsService.IsReceiveAllLayouts = value;
            _alertsService.Initialize();
            // Unlike the other two toggles, this one also rebuilds the list, because the layout
            // filter in RestoreAlertsSource depends on it.
            RestoreAlertsSource(GetActiveLayoutId(), value);
        });
    }

    public string? GridControlSettings
    {
        get => _gridControlSettings;
        set => SetValue(ref _gridControlSettings, value);
    }

    /// <summary>
    /// Each assignment goes through the setters above, so a changed value is written back to the
    /// provider, Initialize is called, and the last assignment also rebuilds AlertsSource.
    /// </summary>
    public void LoadSettings()
    {
        IsEnabledNotification = _alertsService.IsEnabledNotification;
        IsEnabledSounds = _alertsService.IsEnabledSounds;
        IsReceiveAllLayouts = _alertsService.IsReceiveAllLayouts;
    }

    private void RestoreAlertsSource(string? layoutId, bool isReceiveAllLayouts)
    {
        // Example: with active layout "A" and notifiers for "A" and "B", true keeps both and false
        // keeps only the "A" one; a null layoutId keeps only notifiers whose LayoutId is also
        // null.
        var notifications = isReceiveAllLayouts
            ? _alertsService.GetNotifiers()
            : _alertsService.GetNotifiers()
                .Where(p => p.LayoutId == layoutId);

        // The collection is replaced rather than cleared, so bindings see a new instance through
        // SetValue; an item's Layout stays null when no loaded layout matches its id.
        AlertsSource = new ObservableCollection<LogPanelViewModel>(notifications
            .Select(p =>
            {
                var vm = new LogPanelViewModel(p, _session) { Layout = FindLayout(p.LayoutId) };
                return vm;
            }));
    }

    private LogPanelViewModel CreateAlertNotificationViewModel(ChartMarker alert) =>
        new LogPanelViewModel(alert, _session) { Layout = FindLayout(alert.LayoutId) };

    /// <summary>
    /// Searches the active workspace's LayoutsSource plus its CurrentLayout and returns null on no
    /// match; when there is no workspace or LayoutsSource is null, the whole chain yields null and
    /// CurrentLayout is not consulted either.
    /// </summary>
    private LayoutViewModel? FindLayout(string? layoutId) =>
        _session.ActiveWorkspace?.LayoutsSource?
            .Concat(new[] { _session.ActiveWorkspace.CurrentLayout })
            .FirstOrDefault(p => p.Id == layoutId);

    private void OnActiveWorkspaceChanged(object? sender, PropertyChangedEventArgs e)
    {
        var w = (WorkspaceViewModel?)sender;
        // Only a CurrentLayout change triggers a rebuild; any other workspace property change is
        // ignored.
        if (e.PropertyName == nameof(w.CurrentLayout))
        {
            OnActiveLayoutChanged(w!.CurrentLayout);
        }
    }

    private void OnActiveLayoutChanged(LayoutViewModel layout)
    {
        RestoreAlertsSource(layout.Id, IsReceiveAllLayouts);
    }

    private void OnAlertReceived(ChartMarker alert)
    {
        // Both the filter check and the Add run inside GuiAsync, so they use IsReceiveAllLayouts
        // and the active layout as they are when that callback runs, not when the alert arrived.
        ViewModelThreadExtensions.GuiAsync(this, () =>
        {
            if (IsReceiveAllLayouts || alert.LayoutId == GetActiveLayoutId())
            {
                AlertsSource?.Add(CreateAlertNotificationViewModel(alert));
            }
        });
    }

    private string? GetActiveLayoutId() => _session.ActiveWorkspace?.CurrentLayout?.Id;

    private void OnActiveWorkspaceLoaded(object? sender, EventArgs e)
    {
        // Unhooking the previous workspace first keeps a replaced workspace from calling back into
        // this view model.
        if (_workspace is not null)
        {
            _workspace.PropertyChanged -= OnActiveWorkspaceChanged;
        }

        _workspace = _session.ActiveWorkspace;

        if (_workspace is not null)
        {
            _workspace.PropertyChanged += OnActiveWorkspaceChanged;
        }
    }

    /// <summary>
    /// Only the OK button is bound to the dialog view model's OkCommand; a null dialog result, or
    /// any result other than OK, makes this return false.
    /// </summary>
    private bool ShowNotifiersSettingsDialog(IAlertNotifierSettings[] notifieirs)
    {
        var viewModel = new AlertNotifierSettingsViewModel(notifieirs);
        var result = GetService<IDialogService>(nameof(IDialogService)).ShowDialog(dialogCommands: new[]
            {
                new UICommand
                {
                    Id = MessageBoxResult.OK,
                    Caption = BRARIVIA.Localization.Strings.OKButton,
                    Command = viewModel.OkCommand,
                    IsDefault = true,
                    IsCancel = false
                },
                new UICommand
                {
                    Id = MessageBoxResult.Cancel,
                    Caption = BRARIVIA.Localization.Strings.CancelButton,
                    IsDefault = false,
                    IsCancel = true
                },
            },
            BRARIVIA.Localization.Strings.AlertNotifiersSettingsTitle,
            IoCExtension.GetViewKey(typeof(ChartPanels.DialogHostView2)), viewModel, null, this);

        return result?.GetMessageBoxResult() == MessageBoxResult.OK;
    }

    /// <summary>
    /// Closing is never vetoed; a default response is returned for every reason.
    /// </summary>
    ClosingResponse IClosableViewModel.RequestClose(CloseReason reason) => new();

    void IClosableViewModel.OnClose(CloseReason reason)
    {
        // Handlers are detached only when the panel itself is closed; any other close reason keeps
        // this view model subscribed.
        if (reason != CloseReason.ClosePanel)
        {
            return;
        }

        _alertsService.RemoveNotifierHandler(OnAlertReceived);
        _session.ActiveWorkspaceLoaded -= OnActiveWorkspaceLoaded;

        if (_workspace is not null)
        {
            _workspace.PropertyChanged -= OnActiveWorkspaceChanged;
        }
    }

    /// <summary>
    /// Restores the grid layout stored in the parameter; GetParameter does the reverse by wrapping
    /// the saved grid state in a new AlertsListSettings.
    /// </summary>
    void IParameterizedViewModel<AlertsListSettings>.ParameterOnChanged(ParameterSource source,
        AlertsListSettings parameter) => this.RestoreGridControl(parameter.GridLayout);

    AlertsListSettings IParameterizedViewModel<AlertsListSettings>.GetParameter(ParameterTargets target) =>
        this.SaveGridControl(p => new AlertsListSettings { GridLayout = p });

    /// <summary>
    /// Items are removed one at a time from the front, and each item's model is handed to the
    /// provider through AddNotifier; the command can execute only when the list exists and is
    /// non-empty.
    /// </summary>
    public ICommand ClearCommand => new DelegateCommand(
        () =>
        {
            while (AlertsSource?.Count > 0)
            {
                var alert = AlertsSource.First();
                AlertsSource.Remove(alert);
                _alertsService.AddNotifier(alert.Model);
            }
        },
        () => AlertsSource?.Any() == true);

    public ICommand ShowNotifiersSettingsCommand => _showNotifiersSettingsCommand;

    private void OnShowNotifiersSettings()
    {
        // The serialize and deserialize round trip yields a separate copy for the dialog to edit,
        // so Cancel simply discards it.
        var notifiers = _alertsService.GetNotifierSettings().CastToArray<IAlertNotifierSettings>();
        var notifiersJson = _serializer.Serialize(notifiers);
        var clone = _serializer.Deserialize<IAlertNotifierSettings[]>(
            notifiersJson)!;

        if (ShowNotifiersSettingsDialog(clone) == false)
        {
            return;
        }

        // Reached only after OK; the edited copy is stored and the provider is initialized again.
        _alertsService.SetNotifierSettings(clone);
        _alertsService.Initialize();
    }
}
