/*
 * Private helpers of the main view model react to replay, connection, data-feed, server and
 * system-message events, apply culture, theme and platform settings, and start or stop background
 * work. A replay state change sets lock flags that the workspace and layout commands read in their
 * can-execute overrides, and then reaches every replay listener found among the active workspace's
 * panels. Connection, server and notification events are wrapped in small dispatch objects, and
 * their UI work is handed to GuiAsync instead of running inline. StartBackgroundServices and
 * StopBackgroundServices are a pair: the timers, the log panel's pause state and the DialogMessage
 * subscription are switched on and off together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;
using Microsoft.Win32;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Providers;
using BRARIVIA.Platform.Providers.Notifications.Sounds;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Connectors;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;
using Utils.Common;
using Utils.Common.Logging;

namespace ChartPanels
{
	internal sealed partial class MainViewModel : DockingViewModelBase<PlatformSettings>, IPOCOViewModel
	{
		/// <summary>
		/// The flags are set before the RaiseCanExecuteChanged calls, so the command checks see the
		/// new lock value. The flags read Session.ReplayState, not the state argument. For example,
		/// if that state is not stopped, AllowChangeInstruments becomes false and
		/// LockOpenPanelsByReplay becomes true, so the three can-execute overrides below return
		/// false.
		/// </summary>
		private void OnReplayStateChanged(ReplayPlayerStates state)
		{
			RefreshReplayTitles();

			AllowChangeInstruments = ReplayExtensions.IsStopped(Session.ReplayState);
			LockOpenPanelsByReplay = !AllowChangeInstruments;

			WorkspacesListCommand.RaiseCanExecuteChanged();
			ShowWorkspaceManagerCommand.RaiseCanExecuteChanged();
			LayoutsSettingsCommand.RaiseCanExecuteChanged();

			ShowChartCommand.RaiseCanExecuteChanged();
			ShowSmartDOMCommand.RaiseCanExecuteChanged();
			SmartTapeCommand.RaiseCanExecuteChanged();
			BidAskTapeCommand.RaiseCanExecuteChanged();
			AllPricesCommand.RaiseCanExecuteChanged();
			WatchlistCommand.RaiseCanExecuteChanged();

			// With no active workspace, the null source gives an empty sequence, so no listener is
			// started. Each listener gets the session's replay contracts together with the new
			// state.
			foreach (var replayPlayer in GetPanelHosts(ActiveWorkspace?.ActualPanelsSource))
			{
				replayPlayer.StartReplay(Session.ReplayContracts, state);
			}
		}

		private IEnumerable<IReplayPlayer> GetPanelHosts(IEnumerable<IPanelViewModel> viewModels)
		{
			// Only panels whose DataContext implements IChangeNotifier are kept, and each one is
			// mapped through the shared DelegateCache to a replay listener. A null input returns
			// an empty sequence rather than null.
			return viewModels?.Select(k => k.DataContext).OfType<IChangeNotifier>().Select(DelegateCache.Instance.GetReplayStateListener) ?? Enumerable.Empty<IReplayPlayer>();
		}

		/// <summary>
		/// This override and the next two turn off the workspace and layout commands while
		/// LockOpenPanelsByReplay is set by OnReplayStateChanged.
		/// </summary>
		protected override bool OnCanWorkspacesList()
		{
			return !LockOpenPanelsByReplay;
		}

		protected override bool OnCanShowWorkspaceManager()
		{
			return !LockOpenPanelsByReplay;
		}

		protected override bool OnCanLayoutsSettings()
		{
			return !LockOpenPanelsByReplay;
		}

		private void HandleWorkspaceChanged(object sender, EventArgs e)
		{
			HideReplayPlayerIfNotAllowed();
		}

		private bool TryRegisterProtocol(string protocol)
		{
			try
			{
				// Nothing is opened, and false is returned, when the per-user Software\Classes key
				// cannot be opened.
				if (Registry.CurrentUser.OpenSubKey(@"Software\Classes") == null)
				{
					return false;
				}

				// The argument first goes through GetUriFileName, so an absolute URI is opened by
				// its quoted last path segment.
				NetworkHelper.OpenLink(GetUriFileName(protocol), true);

				return true;
			}
			catch (Exception ex)
			{
				// Any exception is logged and turned into false, so callers only ever see a
				// boolean.
				this.LogError($"{nameof(protocol)} association:", ex, true);
				return false;
			}
		}

		private string GetUriFileName(string protocol)
		{
			// A string that is not an absolute URI is returned unchanged. For an absolute URI with
			// path "/a/b.exe", the segments are "/", "a/" and "b.exe", so the result is b.exe
			// wrapped in double quotes.
			if (Uri.TryCreate(protocol, UriKind.Absolute, out var uriResult) == false)
			{
				return protocol;
			}

			return @"""" + uriResult.Segments.LastOrDefault() + @"""";
		}

		private IEnumerable<string> LoadAccountNames(IAccountInfoProvider provider)
		{
			try
			{
				// The names are materialised once, so the count check and the returned sequence
				// agree. AllowChangeTheme is true only when there is more than one name.
				var names = DialogExtensions2.GetAvailableFeatures(provider).ToArray();
				AllowChangeTheme = names.Length > 1;

				return names;
			}
			catch (Exception ex)
			{
				// On failure an empty array is returned and AllowChangeTheme keeps its previous
				// value.
				this.LogError("Failed to get supported themes:", ex, true);
				return Array.Empty<string>();
			}
		}

		#region Languages

		private void ApplyCulture()
		{
			var selectedCulture = SelectedCulture;

			// The checked mark moves only when the culture is found in cultureItems: the previous
			// entry is unchecked before the new one is checked.
			if (cultureItems.TryGetValue(selectedCulture, out var selectedLanguage))
			{
				if (cultureResource != null)
				{
					cultureResource.IsChecked = false;
				}

				cultureResource = selectedLanguage;

				if (cultureResource != null)
				{
					cultureResource.IsChecked = true;
				}
			}

			// The provider is called only when the selected culture differs from the default UI
			// culture. The replay titles are refreshed in either case.
			if (!Equals(CultureInfo.DefaultThreadCurrentUICulture, selectedCulture))
			{
				localizationProvider.SetCulture(selectedCulture);
			}

			RefreshReplayTitles();
		}

		#endregion

		private void OnLayoutChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged(nameof(IsServerConnected));
		}

		private void HandleStopServices(object sender, EventArgs e)
		{
			StopBackgroundServices();
		}

		private void HandleStartServices(object sender, EventArgs e)
		{
			StartBackgroundServices();
		}

		private void ShowWorkspaceManager()
		{
			CommonDialogsExtensions.ShowWorkspaceManage(this.GetService<IDialogServiceEx>("WorkspaceManagerService"), ActiveWorkspace, this);
		}

		private void SetDXFeedLogoVisible(bool visible)
		{
			ShowDXFeedLogo = visible;
		}

		private bool ConfirmWorkspaceInstruments(bool isLicenseRestricted, string instruments)
		{
			if (isLicenseRestricted)
			{
				DialogExtensions3.ShowConfiguredMessageBox(this,
					Strings.CannotWorkspaceWithLicense.Put(instruments),
					AppConfig.ProgramName,
					MessageBoxButton.OK,
					MessageBoxImage.Information,
					null);

				return false;
			}

			return DialogExtensions3.ShowConfiguredMessageBox(this,
				Strings.WorkspaceHasNotSupportedInstruments.Put(instruments),
				AppConfig.ProgramName,
				MessageBoxButton.YesNo,
				MessageBoxImage.Question,
				null) == MessageBoxResult.Yes;
		}

		private void AssignSinglePanels(WorkspaceViewModel selectedWorkspace)
		{
			// Each single panel is matched by the type of its DataContext and stored in its own
			// property. Panels of any other type are ignored, and if two panels share a type, the
			// later one wins.
			foreach (var singlePanelViewModel in selectedWorkspace.SinglePanelsSource)
			{
				switch (singlePanelViewModel.DataContext)
				{
					case LogsViewModel _:
						LogsPanel = singlePanelViewModel;
						break;
					case LayoutsListViewModel _:
						LayoutsPanel = singlePanelViewModel;
						break;
					case OrdersListViewModel _:
						OrdersPanel = singlePanelViewModel;
						break;
					case MyTradesViewModel _:
						MyTradesPanel = singlePanelViewModel;
						break;
					case PortfolioGroupsViewModel _:
						PortfoliosPanel = singlePanelViewModel;
						break;
					case AlertsListViewModel _:
						AlertsPanel = singlePanelViewModel;
						break;
					case NewsListViewModel _:
						NewsPanel = singlePanelViewModel;
						break;
					case StatisticsViewModel _:
						StatisticsPanel = singlePanelViewModel;
						break;
					case StrategiesListViewModel _:
						StrategiesPanel = singlePanelViewModel;
						break;
					case ReplayPlayerViewModel _:
						ReplayPlayerPanel = singlePanelViewModel;
						break;
				}
			}
		}

		private void ApplyTheme(string themeName)
		{
			if (themeName == null)
			{
				throw new ArgumentNullException(nameof(themeName));
			}

			this.LogInfo("Applying theme:", new object[] { themeName });
			// The logo flag is true only for a theme named exactly RenvaTia.
			IsVisibleRenvaTiaLogo = themeName == "RenvaTia";

			// Panel topmost state is saved before the theme switch and restored right after it.
			ActiveWorkspace?.SavePanelsTopmost(null);

			ApplicationThemeHelper.ApplicationThemeName = themeName;
			ActiveWorkspace?.RestorePanelTopmost();
		}

		private void OnConnectionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A sound plays only for changes to IsServerConnected; all other property changes are
			// ignored.
			if (e.PropertyName == nameof(IsServerConnected))
			{
				PlayConnectionSound();
			}
		}

		private void PlayConnectionSound()
		{
			// IsServerConnected is read at call time to pick the sound. The returned task is not
			// awaited; ObserveException is attached to it instead.
			notificationService.PlaySoundAsync(IsServerConnected ? PlatformSounds.Connect : PlatformSounds.Disconnect, false).ObserveException();
		}

		private void OnTradingCoreStateChanged(TradingCoreConnectionState state, string text)
		{
			var notifier = new ConnectionStateNotifier
			{
				Owner = this,
				State = state,
				Message = text
			};

			this.GuiAsync(notifier.Notify);
		}

		private void OnServerStateChanged(ServerConnectorStates serverConnectorStates, string status)
		{
			var dispatch = new ServerStateDispatch
			{
				Owner = this,
				ConnectorState = serverConnectorStates,
				MaintenanceText = status
			};

			this.GuiAsync(dispatch.ShowConnectionStateMessage);

			// The dispatch is queued first, then the state is acted on. Logged-in and limited
			// connections subscribe to last trades, while failed logins and maintenance mode
			// disconnect the data feed. Other states only show the message.
			switch (dispatch.ConnectorState)
			{
				case ServerConnectorStates.LoggedIn:
				case ServerConnectorStates.LimitedConnection:
					contractResolver.SubscribeAllLastTrades();
					break;
				case ServerConnectorStates.LoginFailed:
				case ServerConnectorStates.MaintenanceMode:
					((IDataFeedHost)sessionStarter).Disconnect2();
					break;
			}
		}

		private void OnDataFeedStateChanged(TradingCoreConnectionState state, string text)
		{
			// Only Connected and Disconnected change IsDataFeedConnected. Other states keep the
			// previous flag but still replace the description text.
			switch (state)
			{
				case TradingCoreConnectionState.Connected:
					IsDataFeedConnected = true;
					break;
				case TradingCoreConnectionState.Disconnected:
					IsDataFeedConnected = false;
					break;
			}
			DataFeedDescription = text;
		}

		private void UpdateServerInfo()
		{
			var matcher = new EndPointMatcher
			{
				endPoint = serverConnector.EndPoint
			};
			var selected = connectorsProvider.GetServers().FirstOrDefault(matcher.Matches);

			// When no configured server matches the endpoint, ServerName falls back to the
			// endpoint text and ends up equal to ServerAddress.
			ServerName = selected?.Name ?? matcher.endPoint.ToString();
			ServerAddress = matcher.endPoint.ToString();
			IsServerConnected = AccountInfoExtensions.IsOnline(serverConnector);
		}

		private bool IsWindows8OrHigher()
		{
			var os = Environment.OSVersion;
			// Both the NT platform check and the minimum version against Windows8Version must
			// hold.
			return os.Platform == PlatformID.Win32NT &&
				   os.Version >= Windows8Version;
		}

		private void OnSystemMessage(SystemMessage message)
		{
			// Account-state messages are dropped silently. Every other message is shown with its
			// header and author joined by a slash.
			if (message.Type == SystemMessageTypes.ChangeAccountState)
			{
				return;
			}

			notificationService2.ShowConfirmation(message.Header + @" / " + message.Author, message.Message, false, null);
		}

		private void LoadReplayContracts()
		{
			// The system messages are captured when the handler is built and are marked read
			// later, through GuiAsync.
			var handler = new MarkSystemMessagesHandler
			{
				owner = this,
				messages = connectionWatcher.GetSystemMessages()
			};

			this.GuiAsync(handler.MarkMessagesRead);
		}

		private void OnNotificationRequested(DialogMessage message)
		{
			var dispatch = new NotificationDispatch
			{
				Owner = this,
				Notification = message
			};

			// The log level follows IsError, but both kinds are dispatched the same way
			// afterwards.
			if (dispatch.Notification.IsError)
			{
				this.LogError("On request message:", new object[] { dispatch.Notification.Caption, dispatch.Notification.Text });
			}
			else
			{
				this.LogInfo("On request message:", new object[] { dispatch.Notification.Caption, dispatch.Notification.Text });
			}

			this.GuiAsync(dispatch.Dispatch);
		}

		private void ShowBalloonNotification(DialogMessage message)
		{
			var notifier = this.GetService<IWinNotifyIconService>();

			if (notifier == null)
			{
				// Without the tray icon service, the balloon is skipped and the two balloon flags
				// are logged for diagnosis.
				this.LogError("Notification Service is not found", new object[] { AvailableBalloonNotification, IsWin8Notification });
				return;
			}

			notifier.ShowBalloon(message.Caption,
								 message.Text,
								 message.IsError ? BalloonIcon.Warnig : BalloonIcon.Info,
								 message.GetAction());
		}

		private void OnRefreshTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// A chart refresh is sent on every tick.
			messenger.Send(new ChartRefreshMessage());

			// ErrorContext is sent at most once per minute. For example, 30 seconds after
			// createdAt the method returns early; at 61 seconds it resets createdAt and sends.
			if ((DateTime.Now - createdAt).TotalMinutes < 1)
			{
				return;
			}
			
			createdAt = DateTime.Now;
			messenger.Send(new ErrorContext());
		}

		private void ApplyPlatformSettings(PlatformSettings settings)
		{
			// The value-area percent is set on the Candle type itself, not per instrument. Depth
			// levels are then applied to each instrument the resolver currently holds.
			OBVENO.Types.Candle.ValueAreaPercent = settings.ValueAreaPercent;
			contractResolver.SetContinuousProfileSources(settings.ContinuousProfileSource);

			foreach (var instrument in contractResolver.Instruments)
			{
				instrument.SetDepthLevels(settings.DepthLevelsCount);
			}
		}

		private void ToggleSinglePanel(ISinglePanelViewModel singlePanelViewModel, string eventType)
		{
			// The trace runs before the toggle, so it records the visibility the panel had before
			// the change.
			TraceExtensions.TracePlatformToggle(this, singlePanelViewModel.IsVisible, eventType);
			ActiveWorkspace.ShowHideSinglePanel(singlePanelViewModel);
		}

		private void StartBackgroundServices()
		{
			// The timers are null-checked, and the log panel resumes only if its DataContext is a
			// LogsViewModel.
			backgroundTimer?.Start();
			refreshTimer?.Start();

			if (LogsPanel?.DataContext is LogsViewModel panelViewModel)
			{
				panelViewModel.Resume();
			}

			// While services run, DialogMessage notifications are routed to
			// OnNotificationRequested.
			messenger.Register<DialogMessage>(this, false, OnNotificationRequested);
		}

		private void StopBackgroundServices()
		{
			backgroundTimer?.Stop();
			// Each step reverses the matching step in StartBackgroundServices, including
			// unregistering the DialogMessage handler.
			refreshTimer.Stop();

			if (LogsPanel?.DataContext is LogsViewModel panelViewModel)
			{
				panelViewModel.Pause();
			}

			messenger.Unregister<DialogMessage>(this, OnNotificationRequested);
		}

		private void MarkIndicatorsChanged()
		{
			// The flag is set before the confirmation is shown.
			HasChangedIndicators = true;
			notificationService2.ShowConfirmation(Strings.Indicators, Strings.HasChangedIndicators, false, null);
		}

		private void MarkStrategiesChanged()
		{
			HasChangedStrategies = true;
			notificationService2.ShowConfirmation(Strings.Strategies, Strings.HasChangedStrategies, false, null);
		}

		private void ShowChartSettingsPanel(Expression<Func<ChartSettings>> selectedProperty)
		{
			// The chart settings panel opens with the given property expression as the selected
			// setting.
			this.ShowPanelViewModel<ChartPanelViewModel2>(selectedProperty, null, null);
		}
	}
}
