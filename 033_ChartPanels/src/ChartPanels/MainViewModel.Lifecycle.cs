/*
 * Drives the main window's lifecycle: startup wiring, settings commit and save, close-time cleanup
 * and a one-shot deferred load of panels that wait for their instruments. OnInitializing registers
 * this view model in the session, restores the culture, theme and notification flags, assigns
 * panels, applies settings and starts analytics. CommitSettingsChanges and SaveSettings persist
 * into the shared settings group, which OnClosed also uses for time frames. OnClosed removes the
 * handlers subscribed elsewhere on this class and stops its timers. DistributeContracts tops up
 * per-page contract lists so there are as many contracts as panel settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.SystemStatistics.Amplitude;
using Utils.Common.Logging;

namespace ChartPanels
{
	internal sealed partial class MainViewModel : DockingViewModelBase<PlatformSettings>, IPOCOViewModel
	{
		/// <summary>
		/// Only the length of panelSettings is used. Missing entries are filled round-robin across
		/// pages by repeating each page's own contracts, with a cursor per page key. Example: 5
		/// panels, pages {0: [A, B], 1: [C]} gives 2 missing, so page 0 gets A and page 1 gets C. A
		/// cursor wraps to 0 once it reaches the list's current count. A page whose list is null,
		/// or an empty dictionary, still uses up one missing slot per step without adding anything.
		/// </summary>
		private void DistributeContracts(IDictionary<int, IList<Contract>> dict, InstrumentExtensions.ChartImageResource[] panelSettings)
		{
			var panelCount = panelSettings.Length;
			var missCount = panelCount - dict.SelectMany(d => d.Value).Count();

			if (missCount <= 0) return;

			var i = 0;

			var indexes = new Dictionary<int, int>();

			while (missCount > 0)
			{
				if (i >= dict.Count)
					i = 0;

				var contractByPageNumber = dict.Skip(i++).FirstOrDefault();
				var contracts = contractByPageNumber.Value;
				if (contracts != null)
				{
					if (!indexes.TryGetValue(contractByPageNumber.Key, out var index) || index >= contracts.Count)
						index = 0;

					contractByPageNumber.Value.Add(contracts[index++]);

					indexes[contractByPageNumber.Key] = index;
				}

				missCount--;
			}
		}

		/// <summary>
		/// The layout is saved before watchers stop, so the saved state matches the last watched
		/// layout. When closing is protected, the alerts linker is refreshed and restarted before
		/// the base handles the close.
		/// </summary>
		protected override void OnClosing(bool onClosingProtecting, CancelEventArgs e)
		{
			layoutProvider.Save();
			layoutWatcher.StopAll();

			if (onClosingProtecting)
			{
				alertsLinker.Refresh();
				alertsLinker.Start();
			}

			base.OnClosing(onClosingProtecting, e);
		}

		protected override void OnClosed()
		{
			// Records that the rating dialog was shown on exit and persists it right away, because
			// later saves in this method do not write PlatformSettings.
			if (ShowRatingDialog)
			{
				DialogExtensions2.ShowRatePlatform(GetService<IDialogService>(BRARIVIA.Localization.Strings.AppRateDialogCaption), this);
				platformSettings.ShownRateDialogOnExit = true;
				SaveSettings(platformSettings);
			}

			ResolveExtension.Resolve<IActivatable>(this).Activate();
			var activeWorkspace = ActiveWorkspace;
			if (activeWorkspace != null)
				TraceExtensions.TraceWorkspace(activeWorkspace.Model);
			base.OnClosed();

			// Unsubscribes every handler attached at startup so that the closed view model no
			// longer receives feed, connection or chart-load events.
			serverConnector.StateChanged -= OnServerStateChanged;
			((IDataFeedHost)sessionStarter).RemoveConnectionStateListener(OnTradingCoreStateChanged);
			connectionMonitor.RemoveEnabledChanged(SetDXFeedLogoVisible);
			chartEvents.RemoveLayoutAppliedHandler(OnLayoutChanged);
			chartEvents.RemoveLoadStartedHandler(HandleStopServices);
			chartEvents.RemoveLoadFinishedHandler(HandleStartServices);

			PropertyChanged -= OnConnectionPropertyChanged;

			backgroundTimer.Elapsed -= OnRefreshTimerElapsed;
			backgroundTimer.Dispose();

			refreshTimer.Stop();

			// Each open panel stores its own hot keys before the time-frame and dialog settings
			// are written.
			foreach (var hotKeyGroup in openPanels)
				hotKeyGroup.SaveHotKeys();

			settingsGroup.Save(nameof(TimeFrameSettings), new TimeFrameSettings { Settings = timeFrameViewModel.GetSettings() });

			dialogService.SaveSettings();
		}

		protected override void OnInitializing(PlatformSettings settings, WorkspaceViewModel activeWorkspace)
		{
			// The session reference is set before anything else so that code run during
			// initialization can reach this view model.
			Session.MainViewModel = this;
			dialogService.LoadSettings();

			ApplicationThemeName = ThemeNames.NormalizeTheme(settings.ApplicationThemeName);
			SelectedCulture = Thread.CurrentThread.CurrentUICulture;

			// The stored notification flag is applied only when IsWindows8OrHigher returns false.
			if (!IsWindows8OrHigher())
				IsWin8Notification = settings.IsWin8Notification;

			base.OnInitializing(settings, activeWorkspace);

			// Panels are assigned and the collection handler attached only after the base
			// initialization has run.
			AssignSinglePanels(activeWorkspace);

			activeWorkspace.PanelsSource.CollectionChanged += OnPanelsCollectionChanged;

			ApplyPlatformSettings(settings);

			// Replay contracts load on a continuation after a three-second delay. It is not
			// awaited, so initialization finishes first.
			Task.Delay(TimeSpan.FromSeconds(3)).ContinueWith(_ => LoadReplayContracts());

			var hypotheses = accountInfoProvider.Hypotheses;
			var amplitude = amplitudeService;
			// Each hypothesis becomes an analytics user property (name to group) before the
			// program-start event is sent.
			foreach (var hypothesis in hypotheses)
				amplitude.UserProperties[hypothesis.Name] = hypothesis.Group;

			amplitude.StartedProgram();
		}

		protected override IDialogServiceEx GetCloseDialogService()
		{
			return GetService<IDialogServiceEx>(BRARIVIA.Localization.Strings.AppRateDialogCaption);
		}

		protected override string GetApplicationName() =>
			AppConfig.GetApplicationName();

		protected override PlatformSettings LoadSettings() => platformSettings;

		protected override void CommitSettingsChanges(PlatformSettings settings)
		{
			base.CommitSettingsChanges(settings);

			if (SelectedCulture != null)
				settings.SelectedCultureName = SelectedCulture.Name;

			if (ApplicationThemeName != null)
				settings.ApplicationThemeName = ThemeNames.NormalizeTheme(ApplicationThemeName);

			if (!IsWindows8OrHigher())
				settings.IsWin8Notification = IsWin8Notification;

			// The active workspace is saved by name, or as an empty string when it is the default
			// one.
			platformSettings.LoadLastWorkspace = false;
			platformSettings.ActiveWorkspaceName =
				ActiveWorkspace.IsDefault ? string.Empty : ActiveWorkspace.Name;
		}

		protected override void SaveSettings(PlatformSettings settings)
		{
			settingsGroup.Save(nameof(PlatformSettings), settings);
			settingsGroup.Save<LoggerSourceSettings>(nameof(Logger), logger.GetSettings());
		}

		public override IEnumerable<ClosingPanelInfo> RequestCloseMainWindow()
		{
			foreach (var panelInfo in base.RequestCloseMainWindow())
				yield return panelInfo;
		}

		private async void ShowNotificationAsync(DialogMessage notification)
		{
			var notificationService = GetService<DevExpress.Mvvm.INotificationService>();
			if (notificationService == null)
			{
				// Logs both notification flags when no notification service is available, and then
				// shows nothing.
				LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805266798), new object[] { AvailableBalloonNotification, IsWin8Notification });
				return;
			}

			var viewModel = new MessageViewModel
			{
				Caption = notification.Caption,
				IsError = notification.IsError,
				Text = notification.Text
			};

			var result = await notificationService.CreateCustomNotification(viewModel).ShowAsync();
			// The notification's action runs only when the user activates the notification, not
			// when it is dismissed or times out.
			if (result == NotificationResult.Activated)
				notification.GetAction()?.Invoke();
		}

		private async void DispatchTimerTick(object sender, EventArgs e)
		{
			((DispatcherTimer)sender).Stop();

			// The timer is stopped above so this handler runs once. CompareExchange resets
			// startupStep from 1 to 0 and returns the prior value, so the instrument pass runs
			// only when that value was positive.
			if (Interlocked.CompareExchange(ref startupStep, 0, 1) > 0)
			{
				// Selects panels held back for an instrument whose settings carry a contract,
				// resolves each contract identifier, and drops panels whose instrument cannot be
				// found.
				var modules = ActiveWorkspace.PanelsSource
					.Where(d => (d.SkipLoadType & SkipLoadTypes.Instrument) == SkipLoadTypes.Instrument && d.LastSettings.Parameter is IContractSettings)
					.Select(d => new KeyedPair<IPanelViewModel, InstrumentFeed>(d,
						contractResolver.FindInstrumentByIdentifier(InstrumentExtensions2.GetContractIdentifier((IContractSettings)d.LastSettings.Parameter).GetValueOrDefault())))
					.Where(d => d.Instrument != null).ToArray();

				await InstrumentExtensions2.WhenAllInstrumentsReadyAsync(
					modules.Select(d => d.Instrument).Where(d => d != null), contractResolver);

				foreach (var module in modules)
				{
					// XOR clears the Instrument bit, which is set for every selected panel. A
					// panel is shown in its layout only once no other skip reason remains.
					module.GetKey().SkipLoadType ^= SkipLoadTypes.Instrument;
					if (module.GetKey().SkipLoadType == SkipLoadTypes.None)
					{
						module.GetKey().SkipOnLoad = false;
						ActiveWorkspace.ShowSkippedPanelInLayout(module.GetKey(), module.GetKey().LayoutId);
					}
				}
			}

			// If any panel is still skipped, the user is offered the workspace manager.
			if (!ActiveWorkspace.PanelsSource.All(d => !d.SkipOnLoad))
				notificationService2.ShowConfirmation(AppConfig.GetApplicationName(), Strings.DetectNotLoadedModules, false, () => ShowWorkspaceManager());
		}

		void IPOCOViewModel.RaisePropertyChanged(string propName) => base.RaisePropertyChanged(propName);
		void IPOCOViewModel.RaisePropertyChanging(string propName) => base.RaisePropertyChanged(propName);
	}
}
