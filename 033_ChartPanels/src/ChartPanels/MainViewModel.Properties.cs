/*
 * Exposes the main window's bindable state and its replay shortcuts. The replay commands hand each
 * action to whatever ReplayPlayerViewModel sits in ReplayPlayerPanel's data context. The remaining
 * properties wrap private fields through SetProperty or SetValue so that bound views are told
 * about changes. No replay state is kept here: each replay call reads
 * ReplayPlayerPanel.DataContext afresh when it runs, so the panel's context can be set or replaced
 * later without rewiring the commands. The culture and theme setters add a step after the change,
 * applying the culture or converting the theme name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.ViewModels.AutoUpdates;

namespace ChartPanels;

internal sealed partial class MainViewModel :
    DockingViewModelBase<PlatformSettings>, IPOCOViewModel
{
    #region Properties

    /// <summary>
    /// The setter is private, so the command object can only be assigned inside this class, while
    /// views can read and invoke it.
    /// </summary>
    public ICommand DisableEnableMarketReplayCommand { get => disableEnableMarketReplayCommand; private set => disableEnableMarketReplayCommand = value; }

    /// <summary>
    /// Toggles the replay connection by forwarding to the player's own command. If the data context
    /// is null or is not a ReplayPlayerViewModel, the as-cast yields null and the null-conditional
    /// call makes this a silent no-op.
    /// </summary>
    private void ConnectDisconnectReplay()
        => (ReplayPlayerPanel.DataContext as ReplayPlayerViewModel)?.ConnectDisconnectReplayCommand.TryExecute(null);

    public ICommand StopReplayCommand { get => downSpeedMarketReplayCommand; private set => downSpeedMarketReplayCommand = value; }

    /// <summary>
    /// Always enabled. Whether a replay player is bound is not checked here, so invoking the
    /// command with no player simply does nothing rather than appearing disabled.
    /// </summary>
    private bool CanExecuteStopReplay() => true;

    private void ExecuteStopReplay()
    {
        (ReplayPlayerPanel.DataContext as ReplayPlayerViewModel)?.StopCommand.TryExecute(null);
    }

    public ICommand StartPauseReplayCommand { get => smartTapeCommand; private set => smartTapeCommand = value; }

    public ICommand UpSpeedMarketReplayCommand { get => allPricesCommand; private set => allPricesCommand = value; }

    private bool CanExecuteUpSpeedReplay() => true;

    /// <summary>
    /// Like the other forwarders, this passes null as the command parameter, so the player's
    /// UpSpeedCommand receives no argument from this path.
    /// </summary>
    private void ExecuteUpSpeedReplay()
        => (ReplayPlayerPanel.DataContext as ReplayPlayerViewModel)?.UpSpeedCommand.TryExecute(null);

    public ICommand DownSpeedMarketReplayCommand { get => downSpeedMarketReplayCommand2; private set => downSpeedMarketReplayCommand2 = value; }

    /// <summary>
    /// Follows the same null-safe cast-and-forward pattern as the other replay actions, so a
    /// missing or different data context is ignored rather than raising an exception.
    /// </summary>
    private void ExecuteDownSpeedReplay()
        => (ReplayPlayerPanel.DataContext as ReplayPlayerViewModel)?.DownSpeedCommand.TryExecute(null);

    /// <summary>
    /// App session.
    /// </summary>
    public WorkspaceSession Session => session;

    /// <summary>
    /// Supported cultures.
    /// </summary>
    public IEnumerable<CultureMenuItem> CulturesSource => cultureItems.Values;

    /// <summary>
    /// Application configuration.
    /// </summary>
    public HostAppConfig AppConfig => appConfig;

    /// <summary>
    /// Trading server address.
    /// </summary>
    public string ServerAddress 
    { 
        get => serverAddress; 
        // Assigning through SetProperty rather than to the field directly is what lets bindings on
        // this property refresh when the address changes.
        set => SetProperty(ref serverAddress, value); 
    }

    /// <summary>
    /// Trading server name.
    /// </summary>
    public string ServerName 
    { 
        get => serverName; 
        set => SetProperty(ref serverName, value); 
    }

    /// <summary>
    /// Is server connected.
    /// </summary>
    public bool IsServerConnected
    {
        get => isAutoUpdateEnabled;
        set => SetProperty(ref isAutoUpdateEnabled, value);
    }

    /// <summary>
    /// Is data-feed connected.
    /// </summary>
    public bool IsDataFeedConnected
    {
        get => isDataFeedConnected;
        set => SetProperty(ref isDataFeedConnected, value);
    }

    /// <summary>
    /// Data-feed description.
    /// </summary>
    public string DataFeedDescription
    {
        get => connectionText;
        set => SetProperty(ref connectionText, value);
    }

    /// <summary>
    /// Auto-updater.
    /// </summary>
    public AutoUpdaterViewModel AutoUpdater
    {
        get => autoUpdater;
        // Replacing the updater instance raises a change for this property, so bindings that reach
        // into the updater's members pick up the new instance.
        set => SetProperty(ref autoUpdater, value);
    }

    /// <summary>
    /// Selected culture.
    /// </summary>
    public CultureInfo SelectedCulture
    {
        get => selectedCulture;
        // ApplyCulture is handed to SetValue as its callback, so applying the culture happens as
        // part of setting this property rather than needing a separate call.
        set => SetValue(ref selectedCulture, value, ApplyCulture);
    }

    /// <summary>
    /// Theme.
    /// </summary>
    public string ApplicationThemeName
    {
        get => applicationThemeName;
        // This works in two steps. SetValue first stores the raw name, then its callback
        // overwrites the same field with the name converted by ApplicationThemeHelper. As a
        // result, the getter returns the converted form rather than exactly what was assigned.
        set => SetValue(ref applicationThemeName, value, () => { SetProperty(ref applicationThemeName, ApplicationThemeHelper.ConvertApplicationThemeName(value)); });
    }

    /// <summary>
    /// Is trading pitch logo visible.
    /// </summary>
    public bool IsVisibleRenvaTiaLogo
    {
        get => isShowingLogs;
        set => SetValue(ref isShowingLogs, value);
    }

    /// <summary>
    /// Is Windows 8 notification available.
    /// </summary>
    public bool IsWin8Notification
    {
        get => isWin8Notification;
        set => SetProperty(ref isWin8Notification, value);
    }

    /// <summary>
    /// Is balloon notification available.
    /// </summary>
    public bool AvailableBalloonNotification
    {
        get => availableBalloonNotification;
        set => SetProperty(ref availableBalloonNotification, value);
    }

    /// <summary>
    /// Logs panel.
    /// </summary>
    public ISinglePanelViewModel LogsPanel
    {
        get => layoutsPanel;
        set => SetProperty(ref layoutsPanel, value);
    }

    /// <summary>
    /// Layouts panel.
    /// </summary>
    public ISinglePanelViewModel LayoutsPanel
    {
        get => alertsPanel;
        set => SetProperty(ref alertsPanel, value);
    }

    /// <summary>
    /// Orders panel.
    /// </summary>
    public ISinglePanelViewModel OrdersPanel
    {
        get => ordersPanel;
        set => SetProperty(ref ordersPanel, value);
    }

    /// <summary>
    /// MyTrades panel.
    /// </summary>
    public ISinglePanelViewModel MyTradesPanel
    {
        get => myTradesPanel;
        set => SetProperty(ref myTradesPanel, value);
    }

    /// <summary>
    /// Positions panel.
    /// </summary>
    public ISinglePanelViewModel PositionsPanel
    {
        get => chartPanel;
        set => SetProperty(ref chartPanel, value);
    }

    /// <summary>
    /// Alerts panel.
    /// </summary>
    public ISinglePanelViewModel AlertsPanel
    {
        get => alertsPanel2;
        set => SetProperty(ref alertsPanel2, value);
    }

    /// <summary>
    /// News panel.
    /// </summary>
    public ISinglePanelViewModel NewsPanel
    {
        get => newsPanel;
        set => SetProperty(ref newsPanel, value);
    }

    /// <summary>
    /// Portfolios panel.
    /// </summary>
    public ISinglePanelViewModel PortfoliosPanel
    {
        get => portfoliosPanel;
        // Panel properties hold ISinglePanelViewModel references and raise a change when replaced,
        // so bindings follow a newly assigned panel instance.
        set => SetProperty(ref portfoliosPanel, value);
    }

    /// <summary>
    /// Statistics panel.
    /// </summary>
    public ISinglePanelViewModel StatisticsPanel
    {
        get => portfoliosPanel2;
        set => SetProperty(ref portfoliosPanel2, value);
    }

    #endregion
}
