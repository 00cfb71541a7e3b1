/*
 * Extends the docking main view model with bindable state for panels, dialogs and replay, and
 * keeps open panels in step with the replay session. Session property changes arrive in
 * OnSessionPropertyChanged, which refreshes the replay titles and pushes the instrument-change
 * permission to every IReplayPlayer found among the active workspace's panels. Panels added later
 * get the same permission and are started on the session's current replay contracts and state.
 * InitializeAndStart sets isReplayMode, which PauseUpdates reads to decide whether the
 * notification timer is restarted after it is stopped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Docking;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Connectors;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;


namespace ChartPanels;

internal sealed partial class MainViewModel : DockingViewModelBase<PlatformSettings>, IPOCOViewModel
{
    #region Properties
    public bool ShowDXFeedLogo
    {
        get => isSkipLoadingPanels;
        set
        {
            // The ref locals only alias the field and the incoming value, so this is the same as
            // passing them to SetProperty directly.
            ref var backingField = ref isSkipLoadingPanels;
            ref var reference = ref value;
            SetProperty(ref backingField, reference, EmbeddedStringLoader.Lookup(1805382135));
        }
    }

    public LicenseViewModel LicenseInformation => licenseInfo;

    public ServerItem[] ServersSource => serverItems;

    public bool HasChangedIndicators
    {
        get => hasChangedIndicators;
        set
        {
            ref var backingField = ref hasChangedIndicators;
            ref var reference = ref value;
            SetProperty(ref backingField, reference, EmbeddedStringLoader.Lookup(1805264168));
        }
    }

    public bool HasChangedStrategies
    {
        get => hasChangedStrategies;
        set
        {
            ref var backingField = ref hasChangedStrategies;
            ref var reference = ref value;
            SetProperty(ref backingField, reference, EmbeddedStringLoader.Lookup(1805264135));
        }
    }

    public FavoriteChartTemplatesViewModel FavoritesChartTemplates => favoritesChartTemplates;

    public FavoriteTemplatesViewModel FavoritePositionTemplates => activationService;

    public IEnumerable<string> ThemesSource => connectionNames;

    /// <summary>
    /// Stored through SetValue, which raises change notification under the looked-up property name.
    /// </summary>
    public bool AllowChangeTheme
    {
        get => allowChangeTheme;
        set
        {
            SetValue(ref allowChangeTheme, value, EmbeddedStringLoader.Lookup(1805264354));
        }
    }

    public ISinglePanelViewModel StrategiesPanel
    {
        get => pendingPanel;
        set => SetValue(ref pendingPanel, value, EmbeddedStringLoader.Lookup(1805264254));
    }

    public ConnectionMenuViewModel ApplicationMenu
    {
        get => applicationMenu;
        set => applicationMenu = value;
    }

    /// <summary>
    /// Reads true until RunSetupWizard sets the settings flag, so it stays false after the wizard
    /// has run once and the settings are saved.
    /// </summary>
    public bool ShowSetupWorkspaceDialog => !platformSettings.ShownSetupWorkspaceDialog;

    public bool ShowRatingDialog => !platformSettings.ShownRateDialogOnExit;

    public bool ShowPricingDialog => showPricingDialog;

    public bool AllowReplay => allowReplay;

    public ISinglePanelViewModel ReplayPlayerPanel
    {
        get => replayPlayerPanel;
        set => SetValue(ref replayPlayerPanel, value, EmbeddedStringLoader.Lookup(1805264208));
    }

    public string ReplayStateWindowTitle
    {
        get => lastSupportText;
        set => SetValue(ref lastSupportText, value, EmbeddedStringLoader.Lookup(1805264307));
    }

    public string ReplayStateTitle
    {
        get => lastLayoutName;
        set => SetValue(ref lastLayoutName, value, EmbeddedStringLoader.Lookup(1805264268));
    }

    public bool LockOpenPanelsByReplay
    {
        get => isStatisticsShown;
        set => SetValue(ref isStatisticsShown, value, EmbeddedStringLoader.Lookup(1805264373));
    }

    /// <summary>
    /// The callback copies the new value to the layouts panel's CanSettings, so that panel's
    /// settings access follows this flag; ApplyLayoutSettingsAccess does the same thing on demand.
    /// </summary>
    public bool AllowChangeInstruments
    {
        get => allowChangeInstruments;
        set => SetValue(ref allowChangeInstruments, value, delegate
        {
            if (LayoutsPanel is PanelViewModelBase panelViewModelBase)
            {
                panelViewModelBase.CanSettings = AllowChangeInstruments;
            }
        }, EmbeddedStringLoader.Lookup(1805264342));
    }

    public IWorkspaceHotKeys GlobalHotKeys => globalHotKeys;

    /// <summary>
    /// Inverted: replay is shown only when the account's feature check returns false.
    /// </summary>
    public bool AllowShowReplay => !accountInfoProvider.CheckFeature(EmbeddedStringLoader.Lookup(1805264487));
    #endregion

    #region Methods
    /// <summary>
    /// Hides the content of every panel whose Id matches the looked-up value while the application
    /// menu is open, and shows it again when the menu closes. With no layout service or no root
    /// group the list stays empty and nothing changes. Each matching panel is cast to
    /// IContentVisibility, so a match that does not implement it would throw.
    /// </summary>
    private void SyncPanelContentVisibility()
    {
        bool isMenuOpen = ApplicationMenu.IsOpen;
        ICurrentDockLayoutManagerService dockLayoutManagerService = this.GetService<ICurrentDockLayoutManagerService>();
        var panels = new List<PanelViewModelBase>();
        LayoutGroup rootGroup = dockLayoutManagerService?.RootGroup;
        if (rootGroup != null)
        {
            LayoutItemsHelper.GetItems(rootGroup).FindPanels(panels, (PanelViewModelBase item) => item.Id == EmbeddedStringLoader.Lookup(1805263867));
        }
        foreach (IContentVisibility panel in panels.Select((PanelViewModelBase item) => (IContentVisibility)item))
        {
            panel.IsContentVisible = !isMenuOpen;
        }
    }

    /// <summary>
    /// Only ever hides the player panel; it never makes it visible again when replay becomes
    /// allowed.
    /// </summary>
    public void HideReplayPlayerIfNotAllowed()
    {
        if (ReplayPlayerPanel is IPanelViewModel panelViewModel && panelViewModel.IsVisible && !AllowReplay)
        {
            panelViewModel.SetIsVisible(false);
        }
    }

    /// <summary>
    /// isReplayMode is set before the timer starts, and PauseUpdates later relies on it to restart
    /// the timer after stopping it.
    /// </summary>
    public void InitializeAndStart()
    {
        StartBackgroundServices();
        sessionStarter.Disconnect3();
        isReplayMode = true;
        notificationTimer.Start();
        AutoUpdater.StartPeriodicCheck();
    }

    public void ResumeUpdateTimer()
    {
        notificationTimer.Start();
    }

    /// <summary>
    /// Delivers the command to every panel in the active workspace whose data context implements
    /// IStringCommand; panels without one are skipped by OfType. The enumerator is disposed in
    /// finally even if Process throws.
    /// </summary>
    public void SendCommandToReplayTargets(string command)
    {
        IEnumerator<IStringCommand> enumerator = base.ActiveWorkspace.ActualPanelsSource.Select((IPanelViewModel x) => x.DataContext).OfType<IStringCommand>().GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                enumerator.Current.Process(command);
            }
        }
        finally
        {
            enumerator.Dispose();
        }
    }

    /// <summary>
    /// The shown flag is set and the settings are committed and saved even when the interview is
    /// canceled, so the wizard is not offered again. The interview layout is applied only to the
    /// default workspace and only when the user did not cancel.
    /// </summary>
    public void RunSetupWizard()
    {
        IDialogService service = this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171));
        bool isDemo = LicenseInformation.IsDemo;
        bool isExpired = AccountInfoExtensions.IsExpired(accountInfoProvider);
        AmplitudeExtensions.StartedWizard(amplitudeService);
        InterviewData interviewData = DialogExtensions2.ShowInterviewSetup(service, isDemo, isExpired, this);
        platformSettings.ShownSetupWorkspaceDialog = true;
        CommitSettingsChanges(platformSettings);
        SaveSettings(platformSettings);
        if (base.ActiveWorkspace.IsDefault && !interviewData.IsCanceled)
        {
            ApplyInterviewLayout(interviewData);
        }
    }

    public void ShowPricingWindowIfNeeded()
    {
        // The date is recorded only when the tariffs dialog returns true.
        if (DialogExtensions2.ShowDemoTariffs(this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171)), this))
        {
            platformSettings.ShownPricingWindowDate = DateTime.Now;
        }
    }

    /// <summary>
    /// The atomic exchange sets startupStep to 1. The timer is always stopped, and in replay mode
    /// it is started again straight away, which resets its interval.
    /// </summary>
    private void PauseUpdates(Contract contract)
    {
        Interlocked.Exchange(ref startupStep, 1);
        notificationTimer.Stop();
        if (isReplayMode)
        {
            notificationTimer.Start();
        }
    }

    private void ApplyLayoutSettingsAccess()
    {
        if (LayoutsPanel is PanelViewModelBase panelViewModelBase)
        {
            panelViewModelBase.CanSettings = AllowChangeInstruments;
        }
    }

    /// <summary>
    /// Any property name that matches neither looked-up value is ignored.
    /// </summary>
    private void OnSessionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        string propertyName = e.PropertyName;
        if (propertyName == EmbeddedStringLoader.Lookup(1805385216))
        {
            OnReplayStateChanged(Session.ReplayState);
        }
        else if (propertyName == EmbeddedStringLoader.Lookup(1805385238))
        {
            UpdateReplayListeners(Session.ReplayIsConnected);
        }
    }

    /// <summary>
    /// When replay is hidden or disconnected the window title becomes an empty string while the
    /// state title becomes null.
    /// </summary>
    private void RefreshReplayTitles()
    {
        if (!AllowShowReplay || !Session.ReplayIsConnected)
        {
            ReplayStateWindowTitle = string.Empty;
            ReplayStateTitle = null;
            return;
        }
        // Stopped maps to the plain replay-mode text, Pause and Pausing both map to the paused
        // text, and every other state falls to the active text.
        switch (Session.ReplayState)
        {
            case ReplayPlayerStates.Stopped:
                ReplayStateWindowTitle = EmbeddedStringLoader.Lookup(1805336727) + Strings.InReplayMode + EmbeddedStringLoader.Lookup(1805338434);
                break;
            case ReplayPlayerStates.Pause:
            case ReplayPlayerStates.Pausing:
                ReplayStateWindowTitle = EmbeddedStringLoader.Lookup(1805336727) + Strings.InReplayPausedMode + EmbeddedStringLoader.Lookup(1805338434);
                break;
            default:
                ReplayStateWindowTitle = EmbeddedStringLoader.Lookup(1805336727) + Strings.InReplayActiveMode + EmbeddedStringLoader.Lookup(1805338434);
                break;
        }
        ReplayStateTitle = ReplayExtensions.ToDisplayName(Session.ReplayState);
    }

    /// <summary>
    /// The titles are rebuilt from Session.ReplayIsConnected, while the players receive the
    /// isConnected argument. With a null active workspace the source passed to GetPanelHosts is
    /// null.
    /// </summary>
    private void UpdateReplayListeners(bool isConnected)
    {
        RefreshReplayTitles();
        IEnumerable<IReplayPlayer> players = GetPanelHosts(base.ActiveWorkspace?.ActualPanelsSource);
        bool allowShowReplay = AllowShowReplay;
        foreach (IReplayPlayer player in players)
        {
            // For example, connected but with the feature check returning true gives true & false,
            // so players may not change instruments.
            player.SetAllowChangeInstrument(isConnected & allowShowReplay);
        }
    }

    /// <summary>
    /// Only Add is handled; removed, replaced, moved or reset panels cause no replay update.
    /// </summary>
    private void OnPanelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            NotifyReplayListenersOfPanels(e.NewItems.OfType<IPanelViewModel>());
        }
    }

    /// <summary>
    /// New panels join a replay already in progress: each player gets the current permission, then
    /// starts on the session's current contracts and state.
    /// </summary>
    private void NotifyReplayListenersOfPanels(IEnumerable<IPanelViewModel> panels)
    {
        IEnumerable<IReplayPlayer> players = GetPanelHosts(panels);
        bool allowShowReplay = AllowShowReplay;
        foreach (IReplayPlayer player in players)
        {
            player.SetAllowChangeInstrument(Session.ReplayIsConnected & allowShowReplay);
            player.StartReplay(Session.ReplayContracts, Session.ReplayState);
        }
    }
    #endregion
}
