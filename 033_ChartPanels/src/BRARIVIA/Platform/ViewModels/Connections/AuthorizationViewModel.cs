/*
 * Runs the sign-in dialog. It loads saved servers, workspaces and credentials into bindable
 * properties, works out the endpoint to use (asking a router server for the current server when
 * needed) and starts the server connector. Connector state changes come back through a handler. A
 * successful sign-in runs the pending pre-init tasks, then staged platform initialization on a
 * 0–1000 progress scale, then checks the chosen workspace, calls the registered workspace-opened
 * handlers and closes the dialog with true. Failures go through CancelInitialization, which resets
 * progress and hands the progress area back to the auto-updater view model.
 */
namespace BRARIVIA.Platform.ViewModels.Connections
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Shell;
	using OBVENO.DataFeedsCore.Database;
	using ChartPanels;
	using DevExpress.Mvvm;
	using DevExpress.Xpf.Core;
	using BRARIVIA.Controls.Chart;
	using BRARIVIA.Core.Server;
	using BRARIVIA.Core.Server.Common;
	using BRARIVIA.Docking;
	using BRARIVIA.Docking.Behaviors;
	using BRARIVIA.Docking.Extensions;
	using BRARIVIA.Docking.Providers;
	using BRARIVIA.Docking.Settings;
	using BRARIVIA.Docking.ViewModels;
	using BRARIVIA.Platform.ViewModels.AutoUpdates;
	using BRARIVIA.Platform.Settings.Charting;
	using BRARIVIA.Platform.Settings.Common;
	using BRARIVIA.Platform.Settings.Connectors;
	using BRARIVIA.Localization;
	using BRARIVIA.SystemStatistics.Amplitude;
	using Utils.Common;
	using Utils.Common.Logging;
	using Utils.Common.Network;
	using Utils.Common.Network.Client;
	using Utils.Common.Settings;
	using Utils.Common.Settings.Exceptions;

	using ServerItem = BRARIVIA.Platform.Settings.Connectors.ServerItem;

	/// <summary>
	/// Provides logic to work with connection.
	/// </summary>
	internal sealed partial class AuthorizationViewModel : LoggerSourceViewModelBase
	{
		#region Fields

		private readonly IServerConnector _serverConnector;
		private readonly IServerSettingsProvider _settingsManager;
		private readonly IWorkspaceProvider _workspaceProvider;
		private readonly SettingsGroup _commonSettings;
		private readonly AutoUpdaterViewModel _autoUpdaterViewModel;
		private readonly PlatformSettings _platformSettings;
		private readonly IProductInfo _programInfo;
		private readonly IServerSession _serverSession;
		private WorkspaceSettings _workspaceSettings;
		/// <summary>
		/// Started in the constructor for the first router server in sorted order, so the answer is
		/// often ready before Connect is pressed; GetServerEndPoint reuses it.
		/// </summary>
		private Task<CurrentServerResponse> _currentServerTask;

		private string _login;
		private string _password;
		private bool _remember;

		private bool _inProgress;
		private int _progress;
		private double _progressDouble;
		private int _progressMax;
		private string _progressMessage;
		private bool _isProgressVisible;
		/// <summary>
		/// Holds either this view model or the auto-updater; CancelCommand and the view decide from
		/// it whose progress is shown and what Cancel stops.
		/// </summary>
		private object _progressState;

		private ServerItemViewModel _selectedServer;
		private ObservableCollection<ServerItemViewModel> _serversSource;

		private WorkspaceItem _selectedWorkspace;
		private ObservableCollection<WorkspaceItem> _workspaceSource;
		/// <summary>
		/// Tasks passed to InitializeAsync; ConnectHandler awaits them before connecting and then
		/// clears the field.
		/// </summary>
		private IEnumerable<Task> _preInitTasks;
		/// <summary>
		/// Multicast delegate built by AddWorkspaceOpenedHandler and RemoveWorkspaceOpenedHandler,
		/// invoked once after a successful sign-in and workspace check.
		/// </summary>
		private Action<AuthorizationViewModel, WorkspaceSettings> _afterInitAction;

		private IAmplitudeService? _amplitude;
		private bool _isIniitialized;
		
		#endregion

		#region Constructors

		public AuthorizationViewModel(IServerConnector serverConnector, IServerSettingsProvider settingsManager,
			IWorkspaceProvider workspaceProvider, SettingsGroup commonSettings, AutoUpdaterViewModel autoUpdaterViewModel,
			PlatformSettings platformSettings, IProductInfo programInfo, IServerSession serverSession)
		{
			if (serverConnector == null) throw new ArgumentNullException(nameof(serverConnector));
			if (settingsManager == null) throw new ArgumentNullException(nameof(settingsManager));
			if (workspaceProvider == null) throw new ArgumentNullException(nameof(workspaceProvider));
			if (commonSettings == null) throw new ArgumentNullException(nameof(commonSettings));
			if (autoUpdaterViewModel == null) throw new ArgumentNullException(nameof(autoUpdaterViewModel));
			if (platformSettings == null) throw new ArgumentNullException(nameof(platformSettings));
			if (programInfo == null) throw new ArgumentNullException(nameof(programInfo));
			if (serverSession == null) throw new ArgumentNullException(nameof(serverSession));

			_serverConnector = serverConnector;
			_settingsManager = settingsManager;
			_workspaceProvider = workspaceProvider;
			_commonSettings = commonSettings;
			_autoUpdaterViewModel = autoUpdaterViewModel;
			_platformSettings = platformSettings;
			_programInfo = programInfo;
			_serverSession = serverSession;

			LoggerName = Constants.LogAuthorizationViewModelName;

			// The servers are read once here and reused for both ServersSource and the router
			// prefetch below.
			var servers = GetCurrentServers();

			// 1000 matches the divisor in ChangeProgressProperties, so ProgressDouble runs from 0
			// to 1 (for example 500 gives 0.5).
			ProgressMaximum = 1000;
			ProgressState = _autoUpdaterViewModel;

			ServersSource = new ObservableCollection<ServerItemViewModel>(servers);

			var workspaces = GetWorkspaces();
			WorkspaceSource = new ObservableCollection<WorkspaceItem>(workspaces);

			Login = _platformSettings.Login;
			// The stored password is a secure string; it is turned back into plain text for
			// binding, and a missing one becomes empty so the IsNullOrWhiteSpace checks work.
			Password = _platformSettings.Password == null ? string.Empty : _platformSettings.Password.ToSimpleString();
			Remember = _platformSettings.Remember;

			// Must follow the Login assignment: GetCurrentServerTask only sends a request when a
			// login is known, otherwise it yields an Unauthorized result at once.
			UpdateCurrentServer(servers);

			// Both selections need their source collections filled first; GetWorkspaceItem indexes
			// WorkspaceSource directly, and setting SelectedWorkspace starts the background
			// workspace check.
			SelectedServer = GetServerItem(_platformSettings.SelectedServer);
			SelectedWorkspace = GetWorkspaceItem(_platformSettings.ActiveWorkspaceName, _platformSettings.LoadLastWorkspace);

			_serverConnector.StateChanged += ServerConnectorStateChangedHandler;

			ConnectCommand = new DelegateCommand(ConnectHandler, CanConnect);
			AddServerCommand = new DelegateCommand(AddServer);
			DeleteServerCommand = new DelegateCommand(DeleteServer, CanDeleteServer);
			CancelCommand = new DelegateCommand(() =>
			{
				// While the auto-updater owns the progress area and is running, Cancel stops only
				// the update and leaves the window open.
				if (ProgressState is AutoUpdaterViewModel autoUpdater && autoUpdater.InProgress)
				{
					autoUpdater.Cancel();
					return;
				}

				// During a sign-in attempt Cancel does nothing; the window closes only when idle.
				if (!InProgress)
					GetService<ICurrentWindowServiceEx>().Close();
			});
			ClosingCommand = new DelegateCommand<CancelEventArgs>(OnClosing);
			OpenPersonalAreaCommand = new DelegateCommand(OpenPersonalArea);
			EditWorkspaceCommand = new DelegateCommand(EditWorkspace, CanEditWorkspace);
		}

		#endregion

		#region Properties

		public IAmplitudeService? Amplitude
		{
			get { return _amplitude; }
			set { _amplitude = value; }
		}

		public bool IsInitialized
		{
			get => _isIniitialized;
			private set => _isIniitialized = value;
		}

		/// <summary>
		/// Login.
		/// </summary>
		public string Login
		{
			get => _login;
			// Every login change is also passed to the auto-updater view model.
			set => SetProperty(ref _login, value,
				() => { _autoUpdaterViewModel.Login = Login; });
		}

		/// <summary>
		/// Password.
		/// </summary>
		public string Password
		{
			get => _password;
			set => SetProperty(ref _password, value);
		}

		/// <summary>
		/// Flag that specifies whether user credentials to be stored.
		/// </summary>
		public bool Remember
		{
			get => _remember;
			set => SetProperty(ref _remember, value);
		}

		public bool InProgress
		{
			get => _inProgress;
			// Asks the Connect command to query CanConnect again whenever the busy flag changes.
			set => SetProperty(ref _inProgress, value,
				() => ConnectCommand.RaiseCanExecuteChanged());
		}

		public int Progress
		{
			get => _progress;
			set => SetProperty(ref _progress, value);
		}

		public double ProgressDouble
		{
			get => _progressDouble;
			set => SetProperty(ref _progressDouble, value);
		}

		public int ProgressMaximum
		{
			get => _progressMax;
			set => SetProperty(ref _progressMax, value);
		}

		public string ProgressMessage
		{
			get => _progressMessage;
			set => SetProperty(ref _progressMessage, value);
		}

		public bool IsProgressVisible
		{
			get => _isProgressVisible;
			set => SetProperty(ref _isProgressVisible, value);
		}

		public object ProgressState
		{
			get => _progressState;
			set => SetProperty(ref _progressState, value);
		}

		public ServerItemViewModel SelectedServer
		{
			get => _selectedServer;
			set => SetProperty(ref _selectedServer, value);
		}

		public ObservableCollection<ServerItemViewModel> ServersSource
		{
			get => _serversSource;
			set => SetProperty(ref _serversSource, value);
		}

		public WorkspaceItem SelectedWorkspace
		{
			get => _selectedWorkspace;
			// Each change starts OnSelectedWorkspaceChanged, which fills the item's Problems and
			// HasError in the background.
			set => SetProperty(
				ref _selectedWorkspace,
				value,
				OnSelectedWorkspaceChanged);
		}

		public ObservableCollection<WorkspaceItem> WorkspaceSource
		{
			get => _workspaceSource;
			set => SetProperty(ref _workspaceSource, value);
		}

		#endregion

		#region Public Methods

		public void AddWorkspaceOpenedHandler(Action<AuthorizationViewModel, WorkspaceSettings> action)
		{
			// The settings passed to handlers are null when no workspace is to be loaded.
			_afterInitAction += action;
		}

		public void RemoveWorkspaceOpenedHandler(Action<AuthorizationViewModel, WorkspaceSettings> action)
		{
			_afterInitAction -= action;
		}

		/// <summary>
		/// Closes the dialog with the specified result.
		/// </summary>
		/// <param name="enable">Dialog result.</param>
		public void CompleteDialog(bool enable)
		{
			// Clears the busy flag before setting the dialog result so the window closes in an
			// idle state; queued through GuiAsync so callers on any thread can use it.
			this.GuiAsync(() =>
			{
				InProgress = false;
				GetService<ICurrentWindowServiceEx>().SetDialogResult(enable);
			});
		}

		/// <summary>
		/// Change progress value.
		/// </summary>
		/// <param name="value">Progress value.</param>
		/// <param name="message">Progress message.</param>
		public void ReportProgressAsync(int value, string message)
		{
			this.GuiAsync(() => SetProgress(value, message));
		}

		/// <summary>
		/// The task list is stored on every call, but only the first call initializes the
		/// auto-updater and starts its update check; OnInitialized resets the progress display each
		/// time.
		/// </summary>
		public async void InitializeAsync(IEnumerable<Task> tasks)
		{
			_preInitTasks = tasks;
			OnInitialized();

			if (IsInitialized)
				return;

			IsInitialized = true;

			if (!_autoUpdaterViewModel.IsInitialized)
				await _autoUpdaterViewModel.InitializeAsync();

			_autoUpdaterViewModel.CheckForUpdates();
		}

		/// <summary>
		/// Pass invoke as true from off the UI thread so the action is queued through GuiAsync;
		/// with false it runs at once on the caller's thread.
		/// </summary>
		public void ReportFailure(Exception exception, bool invoke)
		{
			Action action = delegate
			{
				_serverConnector.Disconnect();
				CancelInitialization();
				ShowMessageBox(exception.Message);
			};
			if (invoke)
			{
				this.GuiAsync(action);
			}
			else
			{
				action.Invoke();
			}
		}

		/// <summary>
		/// Points the progress area at this view model, so CancelCommand no longer targets the
		/// auto-updater until CancelInitialization hands it back.
		/// </summary>
		public void BeginProgress(string message)
		{
			ProgressState = this;
			InProgress = true;
			IsProgressVisible = true;
			ProgressMessage = message;
		}

		public void OnInitialized()
		{
			CancelInitialization();
		}

		/// <summary>
		/// Shows the generic failure text and closes the dialog with false.
		/// </summary>
		public void OnInitializationFailed()
		{
			CancelInitialization();
			ShowMessageBox(Strings.FailedInitializePlatform);
			CompleteDialog(false);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns a dialog service.
		/// </summary>
		private IDialogService GetDialogService() =>
			GetService<IDialogService>(BRARIVIA.Docking.Constants.CustomDialogService);

		/// <summary>
		/// Shows the backup/restore dialog for a database configuration error and returns whether
		/// the user chose to continue. On continue the data storage is loaded again; otherwise the
		/// sign-in dialog is closed with false, so callers only need to stop.
		/// </summary>
		private async Task<bool> HandleDatabaseErrorAsync(ConfigurationException exception)
		{
			var dataStorage = this.Resolve<IDataStorage>();
			var errorMessageBuilder = new StringBuilder()
				.Append(Strings.FailedInitializeDatabase);
			// When the exception's flag is set, the file name from its details is added to the
			// message; the second flag decides NeedReinitialize.
			if (exception.GetFlag())
			{
				errorMessageBuilder
					.Append(' ').AppendFormat(Strings.SendDatabaseErrorArchive,
						Path.GetFileName(exception.GetDetails()));
			}
			errorMessageBuilder
				.AppendLine().Append(Strings.ContinueLoadingPlatformChooseAction);
			var dbvm = new BackupRestoreViewModel(dataStorage)
				{
					Message = errorMessageBuilder.ToString(),
					NeedReinitialize = exception.GetSecondaryFlag(),
				};

			GetDialogService().ShowDialog(
				null,
				_programInfo.GetProductName(),
				typeof(HyperlinkPanel).GetViewKey(),
				dbvm,
				null,
				this);
			// IsContinue is read after ShowDialog returns, so the dialog is modal and the user's
			// choice is final here.
			if (dbvm.IsContinue)
			{
				await dataStorage.LoadAsync();
			}
			else
			{
				CompleteDialog(false);
			}

			return dbvm.IsContinue;
		}

		/// <summary>
		/// Runs on a thread-pool thread through PreInitTasks, before platform initialization.
		/// </summary>
		private void SaveSettings()
		{
			SettingsGroup commonSettings = _commonSettings;
			PlatformSettings ps = _platformSettings;

			// With Remember off the stored credentials are erased rather than left from an earlier
			// session.
			if (Remember)
			{
				ps.Login = Login;
				ps.Password = Password.ToSecureString();
			}
			else
			{
				ps.Login = null;
				ps.Password = null;
			}

			// A null selection stores a null id, so GetServerItem will fall back to the default
			// server next time.
			ps.SelectedServer = SelectedServer?.Id;
			ps.LoadLastWorkspace = SelectedWorkspace?.LoadLastWorkspace ?? false;
			ps.ActiveWorkspaceName = SelectedWorkspace?.Name;
			ps.Remember = Remember;

			commonSettings.Save(Constants.PlatformSettingsName, ps);
		}

		/// <summary>
		/// Sorted with ServerItemComparer: routers first, then servers with a description id, then
		/// the rest.
		/// </summary>
		private ServerItemViewModel[] GetCurrentServers()
		{
			return _settingsManager.GetServers()
				.OrderBy(s => s, new ServerItemComparer())
				.Select(s => new ServerItemViewModel(s))
				.ToArray();
		}

		private void SaveCurrentServers()
		{
			_settingsManager.SetServers(ServersSource.Select(s => s.ToServerItem()).ToArray());
		}

		private void UpdateCurrentServer(IEnumerable<ServerItemViewModel> serverItems)
		{
			// Only the first router in sorted order is prefetched; with no router nothing starts
			// and GetServerEndPoint creates a task on demand.
			var serverItem = serverItems.FirstOrDefault(r => r.Type == ServerItemTypes.Router);
			if (serverItem == null)
				return;

			_currentServerTask = GetCurrentServerTask(serverItem.EndPoint);
		}

		/// <summary>
		/// Returns false when the current server could not be got in time or the router answered
		/// with an error; ConnectHandler then shows RequestCurrentServerError.
		/// </summary>
		private bool GetServerEndPoint(out EndPoint endPoint)
		{
			endPoint = null;

			// Non-router servers are used directly with no request.
			if (SelectedServer.Type != ServerItemTypes.Router)
			{
				endPoint = SelectedServer.EndPoint;
				return true;
			}

			// Waiting blocks the calling thread for up to 3 seconds; a faulted task makes Wait or
			// Result throw, which ConnectHandler's catch reports.
			var task = _currentServerTask ?? GetCurrentServerTask(SelectedServer.EndPoint);

			if (!task.IsCompleted && !task.Wait(TimeSpan.FromSeconds(3)))
				return false;

			var response = task.Result;
			if (response.IsError)
			{
				// NotFound or Unauthorized leads to one more request with the current login. For
				// example, the prefetch made before any login was typed holds the synthetic
				// Unauthorized result, so it is replaced by a real request here, with another
				// 3-second limit.
				if (response.Error.Code == CurrentServerErrorCodes.NotFound || response.Error.Code == CurrentServerErrorCodes.Unauthorized)
				{
					task = GetCurrentServerTask(SelectedServer.EndPoint);
					if (!task.IsCompleted)
						if (!task.Wait(TimeSpan.FromSeconds(3)))
							return false;
					response = task.Result;
				}
			}

			// Any error left after the retry, including other error codes, ends the attempt.
			if (response.IsError)
				return false;

			endPoint = response.CurrentServer.EndPoint.ToEndPoint();

			return true;
		}

		/// <summary>
		/// With a blank login no request is sent; a completed response with IsError and the
		/// Unauthorized code is returned instead.
		/// </summary>
		private Task<CurrentServerResponse> GetCurrentServerTask(EndPoint endPoint)
		{
			if (!Login.IsNullOrWhiteSpace())
				return _serverConnector.GetCurrentServerAsync(endPoint, Login);
			return Task.FromResult(new CurrentServerResponse {IsError = true, Error = new CurrentServerError(CurrentServerErrorCodes.Unauthorized, string.Empty)});
		}

		private void ServerConnectorStateChangedHandler(ServerConnectorStates state, string message)
		{
			// Connector events can arrive off the UI thread, so all handling is marshalled there.
			// The switch reads the state argument rather than the connector's current State, so
			// each queued handler acts on its own transition.
			this.GuiAsync(() =>
			{
				// 50 of 1000, so every state change resets the bar to 5 percent before it is
				// handled.
				SetProgress(50, "Processing server response");

				switch (state)
				{
					case ServerConnectorStates.LimitedConnection:
						OnLoggedIn(message);
						return;
					case ServerConnectorStates.LoginFailed:
						ResetCurrentServer(message);
						return;
					case ServerConnectorStates.Failed:
						ShowConnectionFailedMessage(message);
						return;
					case ServerConnectorStates.OutdatedVersion:
						ShowOutdatedVersionMessage(message);
						return;
					case ServerConnectorStates.AccountExpired:
						ShowAccountExpiredMessage();
						return;
					case ServerConnectorStates.LoggedIn:
						OnAuthorized();
						return;
					case ServerConnectorStates.MultipleConnection:
						ConfirmEndActiveSession();
						return;
					case ServerConnectorStates.MaintenanceMode:
						ShowMaintenanceMessage(message);
						return;
					case ServerConnectorStates.LoggedOut:
					case ServerConnectorStates.ConnectionLost:
					case ServerConnectorStates.Kicked:
						return;
					default:
						// A state outside those listed throws inside the queued action rather than
						// in the connector's event call.
						throw new ArgumentOutOfRangeException(nameof(IServerConnector.State), state, null);
				}
			});
		}

		/// <summary>
		/// Reached when the server reports another active session for the account.
		/// </summary>
		private void ConfirmEndActiveSession()
		{
			var result = GetService<IMessageBoxService>().Show(
				Strings.EndActiveSessionMessage,
				Strings.AuthorizationWindowTitle,
				MessageBoxButton.YesNo,
				MessageBoxImage.Question);

			// Yes reconnects with true, where ConnectHandler passes false, and shows the
			// initialization message instead of the server name.
			if (result == MessageBoxResult.Yes)
			{
				ShowProgress(false);
				_serverConnector.Connect(true);
				return;
			}

			// No leaves the dialog open and idle.
			CancelInitialization();
		}

		/// <summary>
		/// Signed in: the server list is updated from the servers announced and the sign-in's
		/// settings saved, the platform's services are initialized and the chosen workspace
		/// checked, then the dialog closes and the workspace is handed on. A failure is shown and
		/// the dialog stays open for another attempt.
		/// </summary>
		private async void OnLoggedIn(string message)
		{
			try
			{
				// Only LimitedConnection passes a server message; OnAuthorized passes an empty one
				// so nothing is shown.
				if (!message.IsNullOrWhiteSpace())
					ShowMessage(message, MessageBoxImage.Information);

				// Loads the server list and saves the sign-in settings before the staged
				// initialization.
				await Task.WhenAll(PreInitTasks());
				await PreInitializeAsync();
				// When the check fails, CheckWorkspaceAsync has already disconnected and reset
				// progress.
				if (!await CheckWorkspaceAsync())
					return;

				_afterInitAction?.Invoke(this, _workspaceSettings);
				CompleteDialog(true);
			}
			catch (ConfigurationException exception)
			{
				LoggerHelper.LogError(this, "Failed to initialize the database", exception);
				// When the user continues, the whole sequence runs again from the start, including
				// PreInitTasks; when not, the dialog is already closed.
				if (await HandleDatabaseErrorAsync(exception))
					OnLoggedIn(string.Empty);
			}
			catch (Exception exception)
			{
				LoggerHelper.LogError(this, "Failed to initialize the platform", exception);
				// Disconnects so the dialog returns to a state where Connect can be pressed again.
				_serverConnector.Disconnect();
				CancelInitialization();
				ShowMessageBox(exception.Message);
			}
		}

		/// <summary>
		/// LoggedIn shares the success path with LimitedConnection, without a message.
		/// </summary>
		private void OnAuthorized()
		{
			OnLoggedIn(string.Empty);
		}

		/// <summary>
		/// The server's text follows the fixed outdated-version text after a colon.
		/// </summary>
		private void ShowOutdatedVersionMessage(string message)
		{
			ShowMessageBox(Strings.OutdatedVersionMessage + ": " + message);
		}

		private void ShowMaintenanceMessage(string message)
		{
			// A blank server message is replaced by the standard maintenance text.
			if (message.IsNullOrWhiteSpace())
				message = Strings.MaintenanceText;

			ShowMessage(message, MessageBoxImage.Information);
			CancelInitialization();
		}

		/// <summary>
		/// Resets progress before the blocking message box so the dialog does not look busy behind
		/// it.
		/// </summary>
		private void ShowAccountExpiredMessage()
		{
			CancelInitialization();
			ShowMessageBox(Strings.AccountExpiredMessage);
		}

		#endregion

		#region Commands

		public IDelegateCommand ConnectCommand { get; }

		/// <summary>
		/// Returns whether Connect command is permitted.
		/// </summary>
		private bool CanConnect() =>
			SelectedServer != null &&
			!Login.IsNullOrWhiteSpace() &&
			!Password.IsNullOrWhiteSpace() &&
			SelectedWorkspace != null &&
			!SelectedWorkspace.HasError;

		/// <summary>
		/// Handles Connect command.
		/// </summary>
		private async void ConnectHandler()
		{
			try
			{
				// Connecting does nothing while the auth client is already connected, and no
				// message is shown in that case.
				if (this.Resolve<IAuthClient>().ConnectionState == ConnectionStates.Connected)
					return;

				this.Resolve<IAmplitudeService>().EnteredDataClickConnect();
				// Cleared so a workspace from an earlier attempt is never handed on; it stays null
				// for the entry without a name or a workspace that no longer exists.
				_workspaceSettings = null;

				// SelectedWorkspace is not null here because CanConnect requires it.
				var connectedWorkspaceName = SelectedWorkspace.Name;
				if (!connectedWorkspaceName.IsNullOrWhiteSpace() && _workspaceProvider.Exists(connectedWorkspaceName))
				{
					// A damaged workspace the user declines to open stops the attempt before any
					// progress is shown.
					_workspaceSettings = GetWorkspace(connectedWorkspaceName);
					if (_workspaceSettings == null)
						return;
				}

				// Takes the progress area from the auto-updater for this attempt.
				ProgressState = this;
				ShowProgress(true);

				// The failure message also resets progress, since ShowMessageBox calls
				// CancelInitialization.
				if (!GetServerEndPoint(out var serverEndPoint))
				{
					ShowMessageBox(Strings.RequestCurrentServerError);
					return;
				}

				// A false result means the user declined the database dialog, which has already
				// closed this dialog.
				if (!await WaitPreInitTasksAsync())
					return;

				// Cleared so later attempts do not wait on the same tasks again.
				_preInitTasks = null;
				_serverConnector.Login = Login;
				_serverConnector.Password = Password;
				_serverConnector.EndPoint = serverEndPoint;

				LoggerHelper.LogInfo(this,
					$"Connect settings: Server: {serverEndPoint}, Login: {Login}, Workspace: {SelectedWorkspace?.Title ?? Strings.DontLoadWorkspaceItem}.");

				Amplitude?.EnteredDataClickConnect();
				SetProgress(0, Strings.ConnectingToServerMessage.Put(SelectedServer.Name));

				// The result comes back through StateChanged and
				// ServerConnectorStateChangedHandler, not from this call.
				_serverConnector.Connect(false);
			}
			catch (Exception exception)
			{
				this.LogError("Connection", exception);
				// The inner exception is kept; invoke is false because command handlers already
				// run on the UI thread.
				ReportFailure(
					new Exception(Strings.FailedTryConnect, exception),
					false);
			}
		}

		/// <summary>
		/// Returns true when there is nothing to wait for or all tasks finished; a
		/// ConfigurationException is left to the database dialog, and other exceptions reach
		/// ConnectHandler's catch.
		/// </summary>
		private async Task<bool> WaitPreInitTasksAsync()
		{
			try
			{
				if (_preInitTasks == null)
					return true;

				await Task.WhenAll(_preInitTasks);
				return true;
			}
			catch (ConfigurationException exception)
			{
				LoggerHelper.LogError(this, "Failed to complete pre-initialization tasks", exception);
				return await HandleDatabaseErrorAsync(exception);
			}
		}

		public ICommand AddServerCommand { get; }

		private void AddServer()
		{
			// "N" gives the new id as 32 hex digits without hyphens.
			var server = new ServerItemViewModel(new ServerItem { Id = Guid.NewGuid().ToString("N") });

			// The Add button is enabled only while the new server passes IsValid; Cancel is the
			// default cancel button.
			var commands = new[]
			{
				new UICommand(
					MessageBoxResult.OK,
					Strings.AddButton,
					new DelegateCommand(() => { }, () => server.IsValid()),
					true,
					false),
				new UICommand(
					MessageBoxResult.Cancel,
					Strings.CancelButton,
					(ICommand<CancelEventArgs>)null,
					false,
					true),
			};

			var result = GetService<IDialogService>().ShowDialog(
				commands,
				Strings.AddServerTitle,
				typeof(TextEditorView).GetViewKey(),
				server,
				null,
				this);

			// Any result other than OK, including closing the window, discards the new server.
			if (result.GetMessageBoxResult(MessageBoxResult.None) != MessageBoxResult.OK)
				return;

			ServersSource.Add(server);
			SaveCurrentServers();
			SelectedServer = server;
		}

		public ICommand DeleteServerCommand { get; }

		/// <summary>
		/// Servers with a description id cannot be deleted; only entries without one, such as those
		/// the user added, can.
		/// </summary>
		private bool CanDeleteServer()
		{
			var server = SelectedServer;
			return server != null && !server.ServerDescriptionId.HasValue;
		}

		private void DeleteServer()
		{
			var server = SelectedServer;
			if (GetService<IMessageBoxService>().Show(
				Strings.DeleteServerMessage.Put(server.Name),
				Strings.AuthorizationWindowTitle,
				MessageBoxButton.YesNo,
				MessageBoxImage.Question) != MessageBoxResult.Yes)
				return;

			ServersSource.Remove(server);
			SaveCurrentServers();
			// Falls back to the first remaining server, or null on an empty list, which disables
			// Connect.
			SelectedServer = ServersSource.FirstOrDefault();
		}

		public ICommand CancelCommand { get; }

		public ICommand ClosingCommand { get; }

		/// <summary>
		/// Unsubscribes so a closed dialog no longer reacts to connector states; closing is never
		/// cancelled here.
		/// </summary>
		private void OnClosing(CancelEventArgs e)
		{
			_serverConnector.StateChanged -= ServerConnectorStateChangedHandler;
		}

		public IDelegateCommand OpenPersonalAreaCommand { get; }

		private void OpenPersonalArea()
		{
			NetworkHelper.OpenLink(Strings.PersonalAreaUri, true);
		}

		public ICommand EditWorkspaceCommand { get; }

		/// <summary>
		/// The "don't load" entry has no Name and so can never be edited.
		/// </summary>
		private bool CanEditWorkspace()
		{
			var item = SelectedWorkspace;
			return item != null && item.Name != null && !item.HasError;
		}

		private void EditWorkspace()
		{
			var item = SelectedWorkspace;
			var workspace = _workspaceProvider.Get(item.Name);

			if (!GetService<IDialogService>(BRARIVIA.Docking.Constants.WorkspaceEditorDialogService).ShowWorkspaceEditor(workspace, this))
				return;

			// Problems are checked again and the workspace saved only when the editor reports a
			// change.
			item.Problems = _workspaceProvider.CheckWorkspace(workspace);
			_workspaceProvider.Save(workspace);
		}

		#endregion

		#region Messages

		/// <summary>
		/// Only a null message gets the default login-failed text; an empty one is shown as given.
		/// </summary>
		private void ResetCurrentServer(string message)
		{
			CancelInitialization();
			ShowMessageBox(message ?? Strings.LoginFailedMessage);
		}

		private void ShowConnectionFailedMessage(string message)
		{
			CancelInitialization();
			ShowMessageBox(Strings.ConnectionFailedMessage + ": " + message);
		}

		private void ShowMessageBox(string message)
		{
			// The taskbar shows an error at half progress while the box is open; ProgressDouble is
			// set to 0.5 too.
			SetTaskProgress(TaskbarItemProgressState.Error, 0.5);
			GetService<IDialogService>(BRARIVIA.Docking.Constants.CustomDialogService).ShowMessageBox(this, builder =>
			{
				builder
					.Message(message)
					.Caption(Strings.AuthorizationWindowTitle)
					.Icon(MessageBoxImage.Error)
					.Buttons(MessageBoxButton.OK);
			});

			// After the modal box closes, progress and taskbar are cleared, so every caller ends
			// in the idle state.
			CancelInitialization();
		}

		private void ShowMessage(string message, MessageBoxImage messageImage)
		{
			GetService<IMessageBoxService>().Show(
				message,
				Strings.AuthorizationWindowTitle,
				MessageBoxButton.OK,
				messageImage);
		}

		#endregion

		#region Progress

		/// <summary>
		/// With connect true the generic initialization text is shown, otherwise the connecting
		/// text with the selected server's name.
		/// </summary>
		private void ShowProgress(bool connect)
		{
			SetTaskProgress(TaskbarItemProgressState.Normal, 0d);
			SetProgress(0, connect ? Strings.ConnectionInitialization : Strings.ConnectingToServerMessage.Put(SelectedServer.Name));
			InProgress = true;
			IsProgressVisible = true;
		}

		/// <summary>
		/// Safe to call repeatedly; many failure paths call it more than once.
		/// </summary>
		private void CancelInitialization()
		{
			SetTaskProgress(TaskbarItemProgressState.None, 0d);
			SetProgress(0, string.Empty);
			ProgressState = _autoUpdaterViewModel;
			InProgress = false;
		}

		private void SetProgress(int value, string message)
		{
			SetProgerssMessage(message);
			ChangeProgressProperties(value);
			// Pumps pending dispatcher work so the new text and bar are drawn before the caller
			// goes on.
			DispatcherHelper.DoEvents();
		}

		private void SetProgerssMessage(string message)
		{
			if (!message.IsNullOrWhiteSpace())
				LoggerHelper.LogInfo(this, "Progress message: {0}", message);
			ProgressMessage = message;
		}

		private void ChangeProgressProperties(int value)
		{
			Progress = value;
			// For example a value of 250 gives 0.25.
			ProgressDouble = (double)value / 1000;
		}

		private void UpdateProgressProperties(int value)
		{
			// Continuations may run on pool threads, so the field is added to atomically and the
			// notice raised by hand; ProgressDouble is not updated until the stage ends.
			Interlocked.Add(ref _progress, value);
			RaisePropertyChanged(nameof(Progress));
		}

		private void SetTaskProgress(TaskbarItemProgressState state, double progress)
		{
			ProgressDouble = progress;
			var taskbarButtonService = GetService<ITaskbarButtonService>();
			// The taskbar service may be absent, for example before the window exists; only the
			// progress value is set then.
			if (taskbarButtonService != null)
				taskbarButtonService.ProgressState = state;
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Stage weights add up to 450, so after the 50 set on the state change a full run ends at
		/// 500 of 1000. Each stage starts only after the one before it has finished.
		/// </summary>
		private async Task PreInitializeAsync()
		{
			try
			{
				await PreInitAsync(LoadingProviders(), 100, Strings.LoadingAvailableTypes);
				await PreInitAsync(LoadingSettings(), 50, Strings.LoadingSettings);
				await PreInitAsync(LoadingLoadSystemCalculations(), 100, Strings.LoadingInitializingInstruments);
				await PreInitAsync(LoadingDatabase(), 20, Strings.LoadingInitializingDatabase);
				await PreInitAsync(LoadingInitializingProviders(), 100, Strings.LoadingInitializingProviders);
				await PreInitAsync(LoadingPanels(), 80, Strings.LoadingInitializingPanels);
			}
			catch (ConfigurationException)
			{
				// Passed on unwrapped so OnLoggedIn can offer the database dialog.
				throw;
			}
			catch (Exception exception)
			{
				// Every other failure is wrapped with the generic failure text, which OnLoggedIn
				// shows.
				throw new InitializationException(Strings.FailedInitializePlatform, exception);
			}
		}

		/// <summary>
		/// A new array on every call, so each run of OnLoggedIn loads servers and saves settings
		/// again.
		/// </summary>
		private Task[] PreInitTasks()
		{
			var result = new Task[2];
			result[0] = _settingsManager.LoadServersAsync();
			result[1] = Task.Run(SaveSettings);
			return result;
		}

		private Task[] LoadingSettings()
		{
			var result = new Task[4];
			result[0] = InitializeModulesAsync();
			result[1] = Task.Run(LoadHotKeys);
			result[2] = Task.Run(LoadTimeFrameSettings);
			// The result of HasTimeZoneChanges is not used.
			result[3] = Task.Run(() => this.Resolve<TimeZoneSettingsViewModel2>().HasTimeZoneChanges());
			return result;
		}

		private Task[] LoadingProviders()
		{
			var result = new Task[3];
			result[0] = Task.Run(() => this.Resolve<IRecommendedTemplateSource>().Reset());
			result[1] = this.Resolve<ContractWatcher>().RefreshAsync();
			result[2] = this.Resolve<DataUpdater>().RefreshAsync();
			return result;
		}

		private Task[] LoadingInitializingProviders()
		{
			var result = new Task[8];
			result[0] = Task.Run(() => this.Resolve<IInstrumentExchangeRepository>().Connect());
			result[1] = Task.Run(() => this.Resolve<ICommissionStore>().Reset());
			result[2] = this.Resolve<ITradeStatisticsRecorder>().LoadStatisticsAsync();
			result[3] = ResetConnectorsAsync();
			result[4] = _serverSession.StartAsync();
			result[5] = Task.Run(() => this.Resolve<ITemplateStore>().Reload());
			result[6] = Task.Run(() => this.Resolve<IItemCollectionHandler>().Reset());
			result[7] = Task.Run(() => this.Resolve<IAlertsSettingsProvider>().Reset());
			return result;
		}

		private Task[] LoadingPanels()
		{
			var result = new Task[4];
			result[0] = Task.Run(() => this.Resolve<InstrumentSelectionViewModel>().Reload());
			// Resolving the view model is the whole of this task.
			result[1] = Task.Run(() => this.Resolve<NewsListViewModel>());
			result[2] = Task.Run(() => this.Resolve<AlertsListViewModel>().LoadSettings());
			result[3] = Task.Run(() => this.Resolve<ConnectionSettingsViewModel>().ReloadSettings());
			return result;
		}

		private Task LoadingLoadSystemCalculations()
		{
			return Task.Run(() => this.Resolve<ISecurityProvider>().ResetCache());
		}

		private Task LoadingDatabase()
		{
			return Task.FromResult(true);
		}

		private Task ConnectDataFeedSessionAsync()
		{
			return Task.Run(() => this.Resolve<IDataFeedSession>().Connect2());
		}

		/// <summary>
		/// All lifecycles are initialized before the favorite template view models load.
		/// </summary>
		private async Task InitializeModulesAsync()
		{
			await Task.Run(InitializeLifecyclesAsync);
			await Task.Run(() =>
			{
				this.Resolve<FavoriteChartTemplatesViewModel>().LoadSettings();
				this.Resolve<FavoriteTemplatesViewModel>().LoadTemplates();
			});
		}

		private Task ResetConnectorsAsync()
		{
			return Task.Run(ResetConnectors);
		}

		private async Task<bool> CheckWorkspaceAsync()
		{
			// With no workspace to load there is nothing to validate.
			if (_workspaceSettings == null)
				return true;

			var dataSource = this.Resolve<HistoryMarketDataSource>();
			// CheckWorkspaceProvider is the callback that asks the user about panels the license
			// or instruments do not support.
			if (await InstrumentExtensions2.ValidateWorkspacePanelsAsync(_workspaceSettings, dataSource, CheckWorkspaceProvider))
				return true;

			// A failed check disconnects and resets so the user stays in the dialog.
			_serverConnector.Disconnect();
			CancelInitialization();
			return false;
		}

		/// <summary>
		/// The collection must not be empty: the decimal division would throw. If any task faults,
		/// WhenAll throws and the progress is not advanced.
		/// </summary>
		private async Task PreInitAsync(IReadOnlyCollection<Task> tasks, int progress, string progressMessage)
		{
			var startProgress = Progress;
			// The share is truncated, for example 100 over 3 tasks gives 33 each, 99 in all.
			var taskProgress = (int)((decimal)progress / tasks.Count);
			SetProgerssMessage(progressMessage);
			await Task.WhenAll(tasks.Select(task =>
			{
				// Faulted tasks do not advance the bar; the continuation task itself is not
				// awaited.
				task.ContinueWith(_ => UpdateProgressProperties(taskProgress), TaskContinuationOptions.NotOnFaulted);
				return task;
			}).ToArray());
			// Setting start plus the full weight makes up for truncation and unordered increments;
			// 100 over 3 tasks still ends exactly 100 higher.
			ChangeProgressProperties(startProgress + progress);
		}

		/// <summary>
		/// Single-task form: the bar jumps by the whole weight when the task finishes.
		/// </summary>
		private async Task PreInitAsync(Task task, int progress, string progressMessage)
		{
			var startProgress = Progress;
			SetProgerssMessage(progressMessage);
			await task;
			ChangeProgressProperties(startProgress + progress);
		}

		private async Task<T> PreInitAsync<T>(Task<T> task, int progress, string progressMessage)
		{
			var startProgress = Progress;
			SetProgerssMessage(progressMessage);
			// The finally advances the bar even when the task faults, unlike the other two forms.
			try
			{
				return await task;
			}
			finally
			{
				ChangeProgressProperties(startProgress + progress);
			}
		}

		private void LoadHotKeys()
		{
			foreach (var hotKeyGroup in this.Resolve<IEnumerable<IHotKeyGroup>>())
			{
				hotKeyGroup.LoadHotKeys();
			}

			// After every group has loaded its keys, the hot-key entry is removed from the common
			// settings sub-group, if that group exists.
			ResourceHelpers.GetSettingsSubGroup(_commonSettings, null)?.Delete(Constants.HotKeysSettingsName);
		}

		private void LoadTimeFrameSettings()
		{
			var timeFrameSettings = _commonSettings.Load<TimeFrameSettings>(Constants.TimeFrameSettingsName);
			var timeFrameViewModel = this.Resolve<TimeFrameViewModel>();

			// An empty stored value gives the defaults instead of parsing.
			if (timeFrameSettings.Settings.IsNullOrWhiteSpace())
			{
				timeFrameViewModel.SetDefaultValues();
				return;
			}

			timeFrameViewModel.SetSettings(timeFrameSettings.Settings);
		}

		/// <summary>
		/// All lifecycles start at once and are awaited together.
		/// </summary>
		private Task InitializeLifecyclesAsync()
		{
			return Task.WhenAll(this.Resolve<IEnumerable<IAsyncLifecycle>>().Select(x => x.InitializeAsync()));
		}

		/// <summary>
		/// Resets run one after another in this order on a pool thread.
		/// </summary>
		private void ResetConnectors()
		{
			this.Resolve<IConnectorSettingsCollection>().Reset();
			this.Resolve<IConnectorManager>().Reset();
			this.Resolve<IConnectorNameProvider>().Reset();
			this.Resolve<MarketDepthGate>().Reset();
		}

		#endregion

		#region Workspace

		private async void OnSelectedWorkspaceChanged()
		{
			var item = SelectedWorkspace;
			// Entries without a name, such as "don't load", are not checked and keep their current
			// values.
			if (string.IsNullOrWhiteSpace(item?.Name))
				return;

			var hasError = false;
			var problems = WorkspaceProblems.None;

			try
			{
				// The check runs off the UI thread; a workspace the provider cannot find counts as
				// no problems.
				problems = await Task.Run(() =>
				{
					var workspace = _workspaceProvider.Get(item.Name);
					if (workspace == null)
						return WorkspaceProblems.None;

					return _workspaceProvider.CheckWorkspace(workspace);
				});
			}
			catch (Exception exception)
			{
				LoggerHelper.LogError(this, "Failed to check workspace '" + item.Name + "'.", exception);
				// A failed check marks the entry with an error, which disables Connect and editing
				// for it.
				hasError = true;
			}

			// The item is captured, so after quick switches each result lands on the entry it was
			// computed for.
			Action applyResult = () =>
			{
				item.Problems = problems;
				item.HasError = hasError;
			};

			// Applied through the dispatcher service when one is available, otherwise directly on
			// the current thread.
			var dispatcherService = GetService<IDispatcherService>();
			if (dispatcherService != null)
				dispatcherService.BeginInvoke(applyResult);
			else
				applyResult();
		}

		/// <summary>
		/// Returns null whenever the workspace should not be loaded, after telling the user why.
		/// </summary>
		private WorkspaceSettings GetWorkspace(string name)
		{
			var check = GetService<IMessageBoxService>();

			try
			{
				var workspace = _workspaceProvider.Get(name);

				var damageLevel = workspace.Check();
				// A workspace too damaged to load is refused without a question.
				if (damageLevel == DamageWorkspaceLevels.DamagedNoCanLoad)
				{
					check.Show(
						Strings.WorkspaceFileDamagedMessage,
						_programInfo.GetProductName(),
						MessageBoxButton.OK,
						MessageBoxImage.Hand);
					return null;
				}

				// A partly damaged one loads only when the user answers Yes.
				if (damageLevel == DamageWorkspaceLevels.DamagedButCanLoad &&
					check.Show(
						Strings.WorkspaceFileDamagedCanLoadMessage,
						_programInfo.GetProductName(),
						MessageBoxButton.YesNo,
						MessageBoxImage.Warning) !=
					MessageBoxResult.Yes)
					return null;

				return workspace;
			}
			catch (SettingsDeserializationException exception)
			{
				// A deserialization failure is shown as a damaged file; the inner exception is
				// logged.
				check.Show(
					Strings.WorkspaceFileDamagedMessage,
					_programInfo.GetProductName(),
					MessageBoxButton.OK,
					MessageBoxImage.Hand);

				LoggerHelper.LogError(this,
					$"OnWorkspaceChanged error: {exception.Message}",
					exception.InnerException);
				return null;
			}
			catch (Exception exception)
			{
				// Any other failure shows its own message.
				check.Show(
					exception.Message,
					_programInfo.GetProductName(),
					MessageBoxButton.OK,
					MessageBoxImage.Hand);
				LoggerHelper.LogError(this,
					$"OnWorkspaceChanged error: {exception.Message}", exception);
				return null;
			}
		}

		/// <summary>
		/// Returns whether loading should go on; every false result resets progress first.
		/// </summary>
		private bool CheckWorkspaceProvider(bool showMessage)
		{
			var workspaceName = SelectedWorkspace.Name;
			var check = GetService<IMessageBoxService>();

			// With showMessage true the workspace cannot be used with the license at all; the user
			// is told and loading stops.
			if (showMessage)
			{
				CancelInitialization();
				check.Show(
					Strings.CannotWorkspaceWithLicense.Put(workspaceName),
					_programInfo.ProgramName,
					MessageBoxButton.OK,
					MessageBoxImage.Information);
				return false;
			}

			// Otherwise the user chooses whether to load with unsupported instruments.
			if (check.Show(
				Strings.WorkspaceHasNotSupportedInstruments.Put(workspaceName),
				_programInfo.ProgramName,
				MessageBoxButton.YesNo,
				MessageBoxImage.Question) == MessageBoxResult.Yes)
				return true;

			CancelInitialization();
			return false;
		}

		/// <summary>
		/// Returns list of the workspaces.
		/// </summary>
		private IEnumerable<WorkspaceItem> GetWorkspaces()
		{
			// Fixed order that GetWorkspaceItem depends on: index 0 has no Name, index 1 holds the
			// saved active name for "load latest", and the stored workspaces follow from index 2.
			yield return new WorkspaceItem { Title = Strings.DontLoadWorkspaceItem };
			yield return new WorkspaceItem { Name = _platformSettings.ActiveWorkspaceName, LoadLastWorkspace = true, Title = Strings.LoadLatestWorkspaceItem };
			foreach (var workspace in _workspaceProvider.GetNames().Select(x => new WorkspaceItem { Name = x, Title = x })) {
				yield return workspace;
			}
		}

		/// <summary>
		/// Returns current server item; returns first item if it was default value.
		/// </summary>
		private ServerItemViewModel GetServerItem(string selectedServerId)
		{
			// A blank id picks the server marked default, otherwise the one with that id.
			var serverItem = selectedServerId.IsNullOrWhiteSpace() ?
				ServersSource.FirstOrDefault(s => s.IsDefault) :
				ServersSource.FirstOrDefault(s => s.Id == selectedServerId);

			// Falls back to the first server, or null when the list is empty.
			return serverItem ?? 
				ServersSource.FirstOrDefault();
		}

		/// <summary>
		/// Returns current workspace item; returns first item if it was default value.
		/// </summary>
		private WorkspaceItem GetWorkspaceItem(string workspaceName, bool loadLatest)
		{
			// Index 1 is always the "load latest" entry.
			if (loadLatest)
				return WorkspaceSource[1];

			// The search skips the two fixed entries; an unknown name falls back to index 0, the
			// "don't load" entry.
			return WorkspaceSource.Skip(2)
				.LastOrDefault(s => s.Name == workspaceName) ??
				WorkspaceSource.FirstOrDefault();
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Ranks servers as routers, then servers with a description id, then the rest, using
		/// ordinal name order inside the first two ranks. For example routers "B" and "A", a
		/// described "C" and a custom "D" sort as A, B, C, D.
		/// </summary>
		private sealed class ServerItemComparer : IComparer<ServerItem>
		{
			public int Compare(ServerItem x, ServerItem y)
			{
				// A null item is never a router and never has a description id, so it falls into
				// the last rank.
				if (x?.Type == ServerItemTypes.Router && y?.Type == ServerItemTypes.Router)
					return string.Compare(x.Name, y.Name, StringComparison.Ordinal);

				if (x?.Type == ServerItemTypes.Router)
					return -1;

				if (y?.Type == ServerItemTypes.Router)
					return 1;

				if (x != null && x.ServerDescriptionId.HasValue && y != null && y.ServerDescriptionId.HasValue)
					return string.Compare(x.Name, y.Name, StringComparison.Ordinal);

				if (x != null && x.ServerDescriptionId.HasValue)
					return -1;

				if (y != null && y.ServerDescriptionId.HasValue)
					return 1;

				// Items in the last rank compare equal; OrderBy is stable, so they keep their
				// stored order.
				return 0;
			}
		}

		#endregion
	}
}
