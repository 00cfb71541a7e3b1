/*
 * Command properties and handlers for the main view model's menus and quick access bar. Each
 * public command property reads and writes a private field, and the private methods supply the
 * execute and can-execute logic for dialogs, server connection, panel opening, reloads and
 * toggles. Dialogs are opened through an IDialogService fetched by the same looked-up key and
 * given this view model. Indicator and strategy reloads run in two stages: first the types are
 * reloaded, then each chart panel in the active workspace is processed. Either reload stops at the
 * first failed stage, and its changed flag is cleared only when both stages succeed.
 */
namespace ChartPanels
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using DevExpress.Mvvm;
    using DevExpress.Mvvm.POCO;
    using DevExpress.Xpf.Editors.Helpers;

    using BRARIVIA.Docking.Extensions;
    using BRARIVIA.Docking.ViewModels;
    using BRARIVIA.Docking.ViewModels.Layouts;
    using BRARIVIA.Docking.ViewModels.Panels;
    using BRARIVIA.Localization;
    using BRARIVIA.Platform.Settings.Charting;
    using BRARIVIA.Platform.Settings.Common;
    using BRARIVIA.SystemStatistics.Amplitude;

    using Utils.Common.Logging;
    using Utils.Common.Serialization;

    using ServerItem = BRARIVIA.Platform.Settings.Connectors.ServerItem;

    internal sealed partial class MainViewModel : DockingViewModelBase<PlatformSettings>, IPOCOViewModel
    {
        #region Visual Constructor Commands

        public ICommand ShowStrategiesCommand { get => reloadIndicatorsCommand; private set => reloadIndicatorsCommand = value; }

        public ICommand ExchangesSettingsCommand { get => exchangesSettingsCommand2; private set => exchangesSettingsCommand2 = value; }

        private void OpenExchangesSettings()
        {
            // The service key is the same one used by the other dialog openers in this file.
            DialogExtensions2.ShowExchangesSettings(this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171)), this);
        }

        public ICommand TimeZoneSettingsCommand { get => showChartCommand; private set => showChartCommand = value; }

        public ICommand DisconnectFromServerCommand { get => disconnectFromServerCommand; private set => disconnectFromServerCommand = value; }

        private void DisconnectFromServer()
        {
            // The action is traced before the disconnect, so it is recorded even if Disconnect
            // throws.
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805265296), null);
            serverConnector.Disconnect();
        }

        public ICommand ConnectToServerCommand { get => connectToServerCommand2; private set => connectToServerCommand2 = value; }

        /// <summary>
        /// The server item argument is ignored; only the connection state decides, so the command
        /// is disabled while a connection is open.
        /// </summary>
        private bool CanConnectToServer(ServerItem arg)
        {
            return !IsServerConnected;
        }

        public ICommand CommonSettingsCommand { get => commonSettingsCommand2; private set => commonSettingsCommand2 = value; }

        private void EditCommonSettings()
        {
            // Nothing changes unless the dialog returns true. The edited settings are applied to
            // the running view model first, then saved under a looked-up key, and only after that
            // is alertsLinker shut down.
            if (DialogExtensions2.ShowCommonSettings(this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171)), this, platformSettings))
            {
                ApplyPlatformSettings(platformSettings);
                settingsGroup.Save(EmbeddedStringLoader.Lookup(1805333922), platformSettings);
                alertsLinker.Shutdown();
            }
        }

        public IDelegateCommand CommissionsCommand { get => commissionsCommand2; private set => commissionsCommand2 = value; }

        private void OpenCommissions()
        {
            DialogExtensions2.ShowCommissionRates(this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171)), this);
        }

        public IDelegateCommand BidAskTapeCommand { get => bidAskTapeCommand2; private set => bidAskTapeCommand2 = value; }

        /// <summary>
        /// Like the watchlist command, this is disabled while LockOpenPanelsByReplay is set.
        /// </summary>
        private bool CanOpenBidAskTape()
        {
            return !LockOpenPanelsByReplay;
        }

        private void ShowBidAskTapePanel()
        {
            this.ShowPanelViewModel<BidAskTapeViewModel>(null, null, null);
        }

        public ICommand ShowSkipLoadingPanelsCommand { get => showPositionsByTemplateCommand; private set => showPositionsByTemplateCommand = value; }

        private bool CanShowSkipLoadingPanels()
        {
            // A null workspace yields null, and the comparison with true turns that into false, so
            // the command is disabled instead of throwing.
            return ActiveWorkspace?.HasSkipLoadedPanels == true;
        }

        private void ExecuteSkipLoadingPanels()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805265526), null);
            // Panels skipped during loading are not opened here; the user is sent to the workspace
            // manager instead.
            ShowWorkspaceManager();
        }

        public IDelegateCommand WatchlistCommand { get => requestNewFunctionCommand; private set => requestNewFunctionCommand = value; }

        private bool CanOpenWatchlist()
        {
            return !LockOpenPanelsByReplay;
        }

        private void ShowWatchlistPanel()
        {
            this.ShowPanelViewModel<WatchlistViewModel>(null, null, null);
        }

        #endregion

        #region Strategy Testing

        public ICommand ReloadIndicatorsCommand { get => reloadIndicatorsCommand2; private set => reloadIndicatorsCommand2 = value; }

        private void ReloadIndicators()
        {
            // Each stage reports its own failure as false and the method returns early, so the
            // chart stage never runs against indicator types that failed to load. The outer catch
            // handles anything thrown outside those stages.
            try
            {
                if (!LoadIndicatorTypes())
                {
                    DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ReloadIndicatorTypesError, AppConfig.ProgramName, MessageBoxButton.OK, MessageBoxImage.Error, null);
                    return;
                }

                if (!ReloadChartTemplates())
                {
                    DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ReloadIndicatorTypesError, AppConfig.ProgramName, MessageBoxButton.OK, MessageBoxImage.Error, null);
                    return;
                }

                // The flag is cleared only after both stages succeed. If a stage fails, the flag
                // stays set and a retry stays meaningful.
                HasChangedIndicators = false;
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805365879));
                DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ReloadIndicatorTypesDone, AppConfig.ProgramName, MessageBoxButton.OK, MessageBoxImage.Information, null);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805265493), ex, true);
                // The raw exception message is shown, not a localized string, because the failure
                // was unexpected.
                DialogExtensions3.ShowConfiguredMessageBox(this, ex.Message, AppConfig.ProgramName, MessageBoxButton.OK, MessageBoxImage.Error, null);
            }
        }

        private bool LoadIndicatorTypes()
        {
            LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265460));
            // The task is not awaited. The result is true unless the task has already faulted when
            // IsFaulted is read.
            var task = dataUpdater.ReloadAsync();

            if (!task.IsFaulted)
                return true;

            // A predicate that always returns true marks every inner exception as handled, so none
            // is rethrown; the caller sees only false.
            task.Exception?.Handle(ex => true);
            return false;
        }

        private bool ReloadChartTemplates()
        {
            LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265634));
            var serializer = this.Resolve<ISerializer>();
            var hasErrors = false;

            // A missing workspace or panel source gives an empty sequence, and the method then
            // returns true. Panels whose ContentView is not an IChartView are skipped.
            var charts = ActiveWorkspace?.ActualPanelsSource?
                    .Select(panel => panel.ContentView)
                    .OfType<IChartView>()
                ?? Enumerable.Empty<IChartView>();

            // Each chart has its own try block, so one failure does not stop the rest. For
            // example, with three charts where the second throws, the first and third still get
            // their templates reapplied and the method returns false.
            foreach (var chart in charts)
            {
                try
                {
                    var template = chart.GetTemplate(false, false);
                    // The template goes through a serialize and deserialize round trip, so
                    // ApplyTemplate receives a separate copy instead of the object just read from
                    // the chart.
                    var data = serializer.Serialize(template);
                    var copy = serializer.Deserialize<ChartTemplate>(data);
                    chart.ApplyTemplate(copy, false);
                }
                catch (Exception ex)
                {
                    hasErrors = true;
                    LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805265611) + chart.LoggerName + EmbeddedStringLoader.Lookup(1805357397), ex, true);
                }
            }

            // True only when no chart threw, including when there were no charts.
            return !hasErrors;
        }

        public ICommand ReloadStrategiesCommand { get => reloadStrategiesCommand; private set => reloadStrategiesCommand = value; }

        /// <summary>
        /// This follows the same two-stage shape as ReloadIndicators. It uses contractWatcher and
        /// RefreshChart, and clears HasChangedStrategies.
        /// </summary>
        private void ReloadStrategies()
        {
            try
            {
                if (!LoadStrategyTypes())
                {
                    DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ReloadStrategyTypesError, AppConfig.ProgramName, MessageBoxButton.OK, MessageBoxImage.Error, null);
                    return;
                }

                if (!RefreshChartPanels())
                {
                    DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ReloadStrategyTypesError, AppConfig.ProgramName, MessageBoxButton.OK, MessageBoxImage.Error, null);
                    return;
                }

                HasChangedStrategies = false;
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805365879));
                DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ReloadStrategyTypesDone, AppConfig.ProgramName, MessageBoxButton.OK, MessageBoxImage.Information, null);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805265574), ex, true);
                DialogExtensions3.ShowConfiguredMessageBox(this, ex.Message, AppConfig.ProgramName, MessageBoxButton.OK, MessageBoxImage.Error, null);
            }
        }

        private bool LoadStrategyTypes()
        {
            LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265537));
            // As in LoadIndicatorTypes, the task is only checked for a fault at this moment, and
            // any fault is marked handled so it becomes a false result.
            var task = contractWatcher.ReloadAsync();

            if (!task.IsFaulted)
                return true;

            task.Exception?.Handle(ex => true);
            return false;
        }

        private bool RefreshChartPanels()
        {
            LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265634));
            var hasErrors = false;

            var charts = ActiveWorkspace?.ActualPanelsSource?
                    .Select(panel => panel.ContentView)
                    .OfType<IChartView>()
                ?? Enumerable.Empty<IChartView>();

            foreach (var chart in charts)
            {
                try
                {
                    // Charts are refreshed in place here, with no template round trip as in
                    // ReloadChartTemplates.
                    chart.RefreshChart();
                }
                catch (Exception ex)
                {
                    hasErrors = true;
                    LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805265611) + chart.LoggerName + EmbeddedStringLoader.Lookup(1805357397), ex, true);
                }
            }

            return !hasErrors;
        }

        public ICommand RequestNewFunctionCommand { get => requestNewFunctionCommand2; private set => requestNewFunctionCommand2 = value; }

        private bool CanReloadIndicators()
        {
            return true;
        }

        private void OpenNewFunctionRequest()
        {
            // This uses the same dialog service key as the settings and commissions dialogs.
            DialogExtensions2.ShowFeatureRequest(this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171)), this);
        }

        #endregion

        #region Support

        public ICommand WriteToSupportEmailCommand { get => quickStartClickedCommand; private set => quickStartClickedCommand = value; }

        private void SendSupportEmail()
        {
            try
            {
                // The address comes from localized strings and is appended to a looked-up prefix
                // before NetworkHelper opens it.
                var email = BRARIVIA.Localization.Strings.SupportEmail;
                NetworkHelper.OpenLink(EmbeddedStringLoader.Lookup(1805265774) + email, true);
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message box, unlike the reload
                // commands.
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805265784), ex, true);
            }
        }

        public ICommand WriteToSupportTelegramCommand { get => disableAlertNotificationCommand; private set => disableAlertNotificationCommand = value; }

        private bool CanWriteToSupportTelegram()
        {
            return true;
        }

        #endregion

        #region Quick Access Panel

        public ICommand ShowReplayCommand { get => disableAlertSoundCommand; private set => disableAlertSoundCommand = value; }

        private void ShowReplayPanel()
        {
            ToggleSinglePanel(ReplayPlayerPanel, EmbeddedStringLoader.Lookup(1805265667));
            // Visibility is read after the toggle, so the reported value is the panel's new state.
            amplitudeService.ReplayButtonClicked(ReplayPlayerPanel.IsVisible);
        }

        public ICommand QuickStartClickedCommand { get => nextLayoutCommand; private set => nextLayoutCommand = value; }

        private bool CanQuickStart()
        {
            return true;
        }

        private void OpenQuickStart()
        {
            // This handler only reports the event; nothing is opened here.
            amplitudeService.OpenedQuickStart(true);
        }

        public ICommand DisableAlertNotificationCommand { get => disableAlertNotificationCommand2; private set => disableAlertNotificationCommand2 = value; }

        private bool CanDisableAlertNotification()
        {
            return true;
        }

        public ICommand DisableAlertSoundCommand { get => disableAlertSoundCommand2; private set => disableAlertSoundCommand2 = value; }

        private bool CanDisableAlertSound()
        {
            return true;
        }

        private void ToggleAlertSounds()
        {
            // The pattern match also rejects a null DataContext, so the toggle does nothing when
            // the alerts panel has no AlertsListViewModel.
            if (AlertsPanel.DataContext is not AlertsListViewModel alertSettingsViewModel)
            {
                return;
            }

            // The sound setting is flipped, so a second run restores the previous state.
            alertSettingsViewModel.IsEnabledSounds = !alertSettingsViewModel.IsEnabledSounds;
        }

        public ICommand NextLayoutCommand { get => nextLayoutCommand2; private set => nextLayoutCommand2 = value; }

        private bool CanNextLayout()
        {
            return true;
        }

        private void SwitchToNextLayout()
        {
            // Without a LayoutsListViewModel as the data context there is nothing to switch, and
            // the method returns quietly.
            if (LayoutsPanel.DataContext is not LayoutsListViewModel layoutsViewModel)
            {
                return;
            }

            // The switch is delegated to the layouts list's own NextCommand through TryExecute, so
            // this view model keeps no layout position of its own.
            layoutsViewModel.NextCommand.TryExecute(null);
        }

        public ICommand PreviousLayoutCommand { get => previousLayoutCommand; private set => previousLayoutCommand = value; }

        private bool CanPreviousLayout()
        {
            return true;
        }

        #endregion
    }
}
