/*
 * Keeps one data-feed connector per settings object and connects or disconnects those connectors
 * on request. Reset must run first: it subscribes to the settings collection's add, change and
 * remove notifications, then replays every existing entry through the add handler, recording any
 * exception for ValidateConnectorSettings. Every connect path checks the account feature for the
 * settings type before calling the connector. Failures reported through HandleConnectionException
 * are logged, raise the failure event and show a dialog. Connector state changes reach callers
 * through private events that the paired Add/Remove methods attach to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using BRARIVIA.Core;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Providers.Notifications.Sounds;
using Strings = BRARIVIA.Localization.Strings;

internal sealed class ConnectorManager : BaseLoggerSource, IConnectorManager
{
	#region Fields

	/// <summary>
	/// Each settings object maps to the one connector built for it; SettingsAddedHandler fills this
	/// map and SettingsRemovedHandler takes entries out.
	/// </summary>
	private readonly SyncDictionary<IConnectorSettings, IDataFeedConnector> _connectors = new();
	/// <summary>
	/// Holds exceptions thrown while Reset replayed an entry, keyed by that entry; nothing in this
	/// class clears them.
	/// </summary>
	private readonly SyncDictionary<IConnectorSettings, Exception> _errors = new();

	private readonly IConnectorSettingsCollection _settingsCollection;
	private readonly IDialogService2 _dialogService;
	private readonly ISoundPlayer _soundPlayer;
	private readonly IAppDataPathProvider<PlatformPaths> _pathProvider;
	private readonly IAccountInfoProvider _accountInfoProvider;

	#endregion

	#region Events

	private event Action<IDataFeedConnector, Exception> Error;

	/// <summary>
	/// Raised each time a settings entry's connector is obtained and configured, including during
	/// the replay in Reset.
	/// </summary>
	private event Action<IDataFeedConnector> Added;

	private event Action<IDataFeedConnector> Removed;

	/// <summary>
	/// Connected and Disconnected are raised from handlers that SettingsAddedHandler wires to each
	/// connector.
	/// </summary>
	private event Action<IDataFeedConnector> Connected;
	private event Action<IDataFeedConnector> Disconnected;

	public void AddConnectorFailed(Action<IDataFeedConnector, Exception> handler)
	{
		Error += handler;
	}

	public void RemoveConnectorFailed(Action<IDataFeedConnector, Exception> handler)
	{
		Error -= handler;
	}

	/// <summary>
	/// Attaches to Added, so the handler runs when a settings entry gets its connector, not when
	/// that connector connects.
	/// </summary>
	public void AddConnectorConnected(Action<IDataFeedConnector> handler)
	{
		Added += handler;
	}

	public void RemoveConnectorConnected(Action<IDataFeedConnector> handler)
	{
		Added -= handler;
	}

	/// <summary>
	/// Attaches to Removed, which is raised when a settings entry is removed from the collection.
	/// </summary>
	public void AddConnectorDisconnected(Action<IDataFeedConnector> handler)
	{
		Removed += handler;
	}

	public void RemoveConnectorDisconnected(Action<IDataFeedConnector> handler)
	{
		Removed -= handler;
	}

	public void AddConnectorStarted(Action<IDataFeedConnector> handler)
	{
		Connected += handler;
	}

	public void RemoveConnectorStarted(Action<IDataFeedConnector> handler)
	{
		Connected -= handler;
	}

	public void AddConnectorStopped(Action<IDataFeedConnector> handler)
	{
		Disconnected += handler;
	}

	public void RemoveConnectorStopped(Action<IDataFeedConnector> handler)
	{
		Disconnected -= handler;
	}

	#endregion

	#region Constructors

	public ConnectorManager(IConnectorSettingsCollection settingsCollection, IDialogService2 dialogService,
		ISoundPlayer soundPlayer, PathProvider pathProvider, IAccountInfoProvider accountInfoProvider)
	{
		if (settingsCollection == null)
			throw new ArgumentNullException(nameof(settingsCollection));
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));
		if (soundPlayer == null)
			throw new ArgumentNullException(nameof(soundPlayer));
		if (pathProvider == null)
			throw new ArgumentNullException(nameof(pathProvider));
		if (accountInfoProvider is null)
			throw new ArgumentNullException(nameof(accountInfoProvider));

		LoggerName = "Connectors";

		_settingsCollection = settingsCollection;
		_dialogService = dialogService;
		_soundPlayer = soundPlayer;
		_pathProvider = pathProvider;
		_accountInfoProvider = accountInfoProvider;
	}

	#endregion

	#region  Public methods

	public IEnumerable<IDataFeedConnector> GetConnectors()
	{
		return _connectors.Cache;
	}

	public void Reset()
	{
		// The handlers are attached before the replay, so an entry added to the collection during
		// the loop also reaches SettingsAddedHandler.
		_settingsCollection.AddSettingsAddedHandler(SettingsAddedHandler);
		_settingsCollection.AddSettingsChangedHandler(SettingsUpdatedHandler);
		_settingsCollection.AddSettingsRemovedHandler(SettingsRemovedHandler);

		// A failing entry does not stop the loop; its exception is stored for
		// ValidateConnectorSettings.
		foreach (var settings in _settingsCollection.Settings)
		{
			try
			{
				SettingsAddedHandler(settings);
			}
			catch (Exception exception)
			{
				this.LogError("GetSettingsAndUpdateState", exception, true);

				_errors[settings] = exception;
			}
		}
	}

	/// <summary>
	/// Creates nothing. It looks up the connector built by SettingsAddedHandler and throws
	/// InvalidOperationException when none exists, so settings not yet seen through Reset or the
	/// add notification cannot be connected.
	/// </summary>
	public IDataFeedConnector CreateConnector(IConnectorSettings settings)
	{
		if (settings == null)
			throw new ArgumentNullException(nameof(settings));

		var connector = _connectors.TryGetValue(settings);

		if (connector == null)
			throw new InvalidOperationException($"There is no connector with settings {settings}");

		return connector;
	}

	public Exception ValidateConnectorSettings(IConnectorSettings settings)
	{
		return _errors.TryGetValue(settings, out var error) ?
			error :
			null;
	}

	/// <summary>
	/// Performs the same lookup as CreateConnector but returns null instead of throwing when the
	/// connector is missing.
	/// </summary>
	public IDataFeedConnector RestoreConnector(IConnectorSettings settings)
	{
		if (settings == null)
			throw new ArgumentNullException(nameof(settings));

		return _connectors.TryGetValue(settings);
	}

	public IConnectorSettings GetConnectorSettings(IDataFeedConnector connector)
	{
		if (connector == null)
			throw new ArgumentNullException(nameof(connector));

		// Takes a snapshot of the pairs before scanning. Comparison is by reference, and the
		// result is null when no entry holds this connector.
		return _connectors
				.ToArray()
				.Where(x => x.Value == connector)
				.Select(x => x.Key)
				.FirstOrDefault();
	}

	public string GetActiveConnectorName()
	{
		// Builds one line per settings entry: type, the settings text, then the localized state. A
		// missing connector gives null, which Format shows as disconnected.
		return GetSettings(x => true)
				.Select(x =>
					$"{x.Type}: {x} - {Format(_connectors.TryGetValue(x)?.IsConnected)}")
				.Join(Environment.NewLine);
	}

	/// <summary>
	/// Connects without waiting for the result. A failed feature check propagates to the caller
	/// instead of going through HandleConnectionException.
	/// </summary>
	public void SaveConnectorSettings(IConnectorSettings settings)
	{
		if (settings == null)
			throw new ArgumentNullException(nameof(settings));

		this.LogInfo("Key connect {0}", settings.Name);
		var connector = CreateConnector(settings);

		Connect(connector, settings);
	}

	public async Task ConnectAsync(IConnectorSettings settings)
	{
		if (settings == null)
			throw new ArgumentNullException(nameof(settings));

		this.LogInfo("Key connect {0}", settings.Name);
		var connector = CreateConnector(settings);

		await ReconnectAsync(connector, settings);
	}

	public void RemoveConnectorSettings(IConnectorSettings settings)
	{
		if (settings == null)
			throw new ArgumentNullException(nameof(settings));

		this.LogInfo("Key disconnect {0}", settings.Name);
		var connector = CreateConnector(settings);

		Disconnect(connector);
	}

	public void StopAll()
	{
		// Нажата клавиша Disconnect все подключения
		this.LogInfo("Key disconnect all");

		foreach (var connector in _connectors.Cache)
			Disconnect(connector);
	}

	public void StartAll()
	{
		this.LogInfo("Auto connect all");

		// GetSettings returns an array taken under the lock, so a change to the settings during
		// the loop does not alter this iteration.
		var settings = GetSettings(s => s.IsAutoConnectEnabled);

		foreach (var connectorSettings in settings)
		{
			// This lookup sits outside the try, so a missing connector throws out of StartAll and
			// the remaining entries are skipped.
			var connector = CreateConnector(connectorSettings);

			try
			{
				Connect(connector, connectorSettings);
				TraceExtensions.TraceAction(_settingsCollection, Strings.Connect, connectorSettings, null);
			}
			catch (SilentException exception)
			{
				HandleConnectionException(connector, exception, false);
			}
			catch (Exception exception)
			{
				HandleConnectionException(connector, exception, true);
			}
		}
	}

	public async Task ReconnectAsync(IDataFeedConnector connector, IConnectorSettings settings)
	{
		// Returns at once, with no wait, when the connector is already connected or still
		// connecting.
		if (connector.IsConnected || connector.IsConnecting)
			return;

		// Each of the three callbacks pulses this object, so the wait ends on the first connect,
		// disconnect or error, or after one minute.
		var connectionWaitResult = new SyncRoot();

		void OnConnect()
		{
			connectionWaitResult.Pulse();
		}

		void OnDisconnected()
		{
			connectionWaitResult.Pulse();
		}

		void OnError(Exception e)
		{
			connectionWaitResult.Pulse();
		}

		try
		{
			connector.Connected += OnConnect;
			connector.Disconnected += OnDisconnected;
			connector.Error += OnError;

			Connect(connector, settings);

			var timeout = TimeSpan.FromMinutes(1);
			// The blocking wait runs on a pool thread, so the caller's thread is not held while it
			// waits.
			await Task.Run(() => connectionWaitResult.Wait(timeout));
		}
		catch (SilentException silentException)
		{
			HandleConnectionException(connector, silentException, false);
		}
		catch (Exception e)
		{
			HandleConnectionException(connector, e, true);
		}
		finally
		{
			connector.Connected -= OnConnect;
			connector.Disconnected -= OnDisconnected;
			connector.Error -= OnError;

			// A connector that is still not connected here, for example after the timeout or an
			// error, is disconnected unless it is already disconnecting.
			if (!connector.IsConnected && !connector.IsDisconnecting)
			{
				await Task.Run(() => connector.Disconnect());
			}
		}
	}

	public IDataFeedConnector FindConnector(IConnectorSettings settings)
	{
		// The per-type data folder is created when absent, then passed to the settings' factory to
		// build a new connector.
		var directoryPath = _pathProvider.GetPath(PlatformPaths.ConnectorsData, settings.Type, true).CreateIfNotExists();

		return settings.CreateConnector(directoryPath);
	}

	#endregion

	#region Private methods

	private string Format(bool? isConnected)
	{
		return isConnected == true
			? Strings.Connected
			: Strings.Disconnected;
	}

	private void SettingsAddedHandler(IConnectorSettings settings)
	{
		// GetOrAdd runs the factory only for settings it has not seen, so event wiring happens
		// once per connector. ApplySettings and Added below run on every call.
		var connector = _connectors.GetOrAdd(settings, x =>
		{
			var d = FindConnector(x);

			d.LoggerId = x.Id;
			d.SetParentLoggerSource(this);

			d.Connected += () => OnConnected(d);
			d.Disconnected += () => OnDisconnected(d);
			// Errors the connector reports itself take the full-logging path and show a dialog.
			d.Error += s => HandleConnectionException(d, s, true);

			return d;
		});

		settings.ApplySettings(connector);

		Added?.Invoke(connector);
	}

	private void SettingsUpdatedHandler(IConnectorSettings settings)
	{
		var connector = CreateConnector(settings);

		settings.ApplySettings(connector);
	}

	private void SettingsRemovedHandler(IConnectorSettings settings)
	{
		// The entry is taken out of the map before the disconnect, so other lookups no longer find
		// it.
		var connector = _connectors.TryGetAndRemove(settings);

		if (connector != null)
			Disconnect(connector);

		Removed?.Invoke(connector);
	}

	private void OnConnected(IDataFeedConnector connector)
	{
		this.LogInfo("{0} connected", connector);

		_soundPlayer.PlaySoundAsync(PlatformSounds.ConnectorConnected, false).ObserveException();

		Connected?.Invoke(connector);
	}

	private void OnDisconnected(IDataFeedConnector connector)
	{
		this.LogInfo("{0} disconnected", connector);

		_soundPlayer.PlaySoundAsync(PlatformSounds.ConnectorDisconnected, false).ObserveException();

		Disconnected?.Invoke(connector);
	}

	/// <summary>
	/// When isError is true, the exception is logged with its details; when false, only its message
	/// is logged. Either way Error is raised and a dialog shows the connector text and the message.
	/// </summary>
	private void HandleConnectionException(IDataFeedConnector connector, Exception exception, bool isError)
	{
		if (isError)
			this.LogError($"{connector} Error", exception, true);
		else
			this.LogError("{0} Connect error: {1}", connector, exception.Message);

		Error?.Invoke(connector, exception);

		_dialogService.ShowConfirmation(connector.ToString(), exception.Message, true, null);
	}

	/// <summary>
	/// Thrown by the feature check in Connect, so catch blocks can log it by message only.
	/// </summary>
	private sealed class SilentException : Exception
	{
		public SilentException(string message) : base(message)
		{
		}
	}

	private void Connect(IDataFeedConnector connector, IConnectorSettings settings)
	{
		if (connector.IsConnected || connector.IsConnecting)
			return;

		if (!_accountInfoProvider.CheckFeature(settings.Type))
			throw new SilentException(BRARIVIA.Localization.Strings.ConnectionLicenseExpired);

		this.LogInfo("Connector connecting... {0}", connector);

		connector.Connect();
	}

	private void Disconnect(IDataFeedConnector connector)
	{
		// Returns only when the connector is not connecting and is either not connected or already
		// disconnecting. A connector that is still connecting is therefore disconnected, even
		// though IsConnected is false.
		if (!connector.IsConnected || connector.IsDisconnecting)
			if (!connector.IsConnecting)
				return;

		this.LogInfo("Key disconnect - run by ReconnectService {0}", connector);
		connector.Disconnect();
	}

	private IEnumerable<IConnectorSettings> GetSettings(Func<IConnectorSettings, bool> filter)
	{
		// Locks the dictionary's SyncRoot and copies the filtered keys into an array, so callers
		// iterate a stable set.
		lock (_connectors.SyncRoot)
			return _connectors.Keys.Where(filter).ToArray();
	}

	#endregion
}
