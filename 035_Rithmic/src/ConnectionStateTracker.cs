/*
 * Derives a ready/not-ready state from broker alerts about several connections. HandleAlert sends
 * repository login and break events straight to connectivity subscribers. Market data, trading
 * system and history events go through UpdateConnection to three connected/processed flag pairs,
 * and each setter re-runs EvaluateState. EvaluateState waits until every connection that the
 * monitor and alerts switches require has reported once. It then calls ready when all of them are
 * up, and fires the ready callback only when the state changes. Reset restores the flags before a
 * new session but keeps subscribers and switches.
 */
using System;
using System.Threading;

using Utils.Common.Logging;

internal sealed partial class ConnectionStateTracker
{
	private readonly ILoggerSource _logger ;
	private ConnectionState _state ;

	/// <summary>
	/// Processed means the connection has reported at least once, up or down; EvaluateState waits
	/// on these flags, not only on the connected ones.
	/// </summary>
	private bool _isPrimaryConnected ;
	private bool _isPrimaryProcessed ;
	private bool _isTertiaryConnected ;
	private bool _isTertiaryProcessed ;
	private bool _isSecondaryConnected ;
	private bool _isSecondaryProcessed ;
	/// <summary>
	/// Set on the first move into Ready and cleared only by Reset.
	/// </summary>
	private bool _hasBeenReady ;

	private bool _isOffline;
	private bool _isSuspended;

	private Action<bool>? _readyChangedCallback ;
	private Action<bool>? _connectivityChangedCallback ;

	/// <summary>
	/// These switches choose what EvaluateState requires: monitor needs primary (market data),
	/// alerts needs secondary (trading system) and tertiary (history).
	/// </summary>
	private bool _isMonitorEnabled = true ;
	private bool _isAlertsEnabled = true ;

	public ConnectionStateTracker(ILoggerSource logger)
	{
		if (logger is null) {
			throw new ArgumentNullException(nameof(logger)) ;
		}
		_logger = logger;
	}

	public bool IsMonitorEnabled() => _isMonitorEnabled ;

	public void SetMonitorEnabled(bool value) => _isMonitorEnabled = value ;

	public bool IsAlertsEnabled() => _isAlertsEnabled ;

	public void SetAlertsEnabled(bool value) => _isAlertsEnabled = value ;

	public bool IsOffline() => _isOffline ;

	private void SetOffline(bool value) => _isOffline = value ;

	public bool IsSuspended() => _isSuspended ;

	private void SetSuspended(bool value) => _isSuspended = value ;

	public bool IsReady() => _state == ConnectionState.Ready;

	/// <summary>
	/// After a ConnectionBroken that follows readiness, this returns true; after GoOffline,
	/// IsOffline makes it false until Reset.
	/// </summary>
	public bool HasPendingRecovery()
	{
		if (!_hasBeenReady)
			return false;

		return !IsOffline();
	}

	public bool IsPrimaryConnected() => _isPrimaryConnected;

	/// <summary>
	/// A false report still marks the connection processed, so a down connection counts as having
	/// reported.
	/// </summary>
	public void SetPrimaryConnected(bool value)
	{
		_isPrimaryConnected = value ;
		_isPrimaryProcessed = true ;

		EvaluateState();
	}

	public bool IsTertiaryConnected() => _isTertiaryConnected ;

	public void SetTertiaryConnected(bool value)
	{
		_isTertiaryConnected = value ;
		_isTertiaryProcessed = true ;

		EvaluateState();
	}

	public bool IsSecondaryConnected() => _isSecondaryConnected ;

	public void SetSecondaryConnected(bool value)
	{
		_isSecondaryConnected = value ;
		_isSecondaryProcessed = true ;

		EvaluateState();
	}

	public void SubscribeReadyChanged(Action<bool> cb)
	{
		// Builds a new immutable delegate list from a snapshot and publishes it only if the field
		// still holds that snapshot, else retries with the newer value, so concurrent subscribers
		// are not lost.
		var cbPtr = _readyChangedCallback;
		Action<bool>? snapshot;
		do {
			snapshot = cbPtr;
			var newCbPtr = (Action<bool>?)Delegate.Combine(snapshot, cb);
			cbPtr = Interlocked.CompareExchange(ref _readyChangedCallback, newCbPtr, snapshot);
		} while (cbPtr != snapshot);
	}

	public void UnsubscribeReadyChanged(Action<bool> cb)
	{
		var cbPtr = _readyChangedCallback;
		Action<bool>? snapshot;
		do {
			snapshot = cbPtr;
			// Removing a callback that was never added leaves the list unchanged.
			var newCbPtr = (Action<bool>?)Delegate.Remove(snapshot, cb);
			cbPtr = Interlocked.CompareExchange(ref _readyChangedCallback, newCbPtr, snapshot);
		} while (cbPtr != snapshot);
	}

	public void SubscribeConnectivityChanged(Action<bool> cb)
	{
		var cbPtr = _connectivityChangedCallback;
		Action<bool>? snapshot;
		do {
			snapshot = cbPtr;
			var newCbPtr = (Action<bool>?)Delegate.Combine(snapshot, cb);
			cbPtr = Interlocked.CompareExchange(ref _connectivityChangedCallback, newCbPtr, snapshot);
		} while (cbPtr != snapshot);
	}

	public void UnsubscribeConnectivityChanged(Action<bool> cb)
	{
		var cbPtr = _connectivityChangedCallback;
		Action<bool>? snapshot;
		do {
			snapshot = cbPtr;
			var newCbPtr = (Action<bool>?)Delegate.Remove(snapshot, cb);
			cbPtr = Interlocked.CompareExchange(ref _connectivityChangedCallback, newCbPtr, snapshot);
		} while (cbPtr != snapshot);
	}

	/// <summary>
	/// Raises no callbacks; subscribers, the monitor switch and the alerts switch survive.
	/// </summary>
	public void Reset()
	{
		_state = default;

		SetSuspended(false);
		_isSecondaryProcessed = false;
		_isSecondaryConnected = false;
		_isTertiaryProcessed = false;
		_isTertiaryConnected = false;
		_isPrimaryProcessed = false;
		_isPrimaryConnected = false;
		SetOffline(false);
		_hasBeenReady = false;
	}

	public void HandleAlert(AlertMessage alert)
	{
		// LoginFailed alerts are the only type not logged.
		if (alert.GetPayload().AlertType != com.omnesys.rapi.AlertType.LoginFailed)
			_logger.LogInfo(alert.GetPayload().Message);

		switch (alert.GetPayload().AlertType)
		{
			case com.omnesys.rapi.AlertType.LoginComplete:
			{
				// The repository connection never affects readiness, only the connectivity
				// callback.
				if (alert.GetPayload().ConnectionId == com.omnesys.rapi.ConnectionId.Repository) {
					RaiseConnectivityChanged(true);
				} else {
					UpdateConnection(alert.GetPayload(), true);
				}

				break;
			}

			case com.omnesys.rapi.AlertType.LoginFailed:
			{
				if (alert.GetPayload().ConnectionId == com.omnesys.rapi.ConnectionId.Repository) {
					RaiseConnectivityChanged(false);
				} else {
					// A failed login on any other connection takes every tracked connection down.
					GoOffline();
				}

				break;
			}

			case com.omnesys.rapi.AlertType.ConnectionBroken:
			{
				if (alert.GetPayload().ConnectionId == com.omnesys.rapi.ConnectionId.Repository) {
					RaiseConnectivityChanged(false);
				} else {
					UpdateConnection(alert.GetPayload(), false);
				}

				break;
			}

			case com.omnesys.rapi.AlertType.ServiceError:
			{
				// Only RpCode 31 goes offline; other service errors are just logged.
				if (alert.GetPayload().RpCode == 31) {
					GoOffline();
				}

				break;
			}

			case com.omnesys.rapi.AlertType.ConnectionClosed:
			case com.omnesys.rapi.AlertType.ForcedLogout:
			case com.omnesys.rapi.AlertType.ShutdownSignal:
			{
				// Repository alerts reach UpdateConnection here too, but it has no case for them
				// and does nothing.
				UpdateConnection(alert.GetPayload(), false);

				break;
			}

			case com.omnesys.rapi.AlertType.QuietHeartbeat:
			case com.omnesys.rapi.AlertType.TradingDisabled:
			case com.omnesys.rapi.AlertType.TradingEnabled:
			{
				break;
			}
		}
	}

	private void RaiseConnectivityChanged(bool value)
	{
		_connectivityChangedCallback?.Invoke(value);
	}

	private void UpdateConnection(com.omnesys.rapi.AlertInfo alertInfo, bool value)
	{
		switch (alertInfo.ConnectionId)
		{
			case com.omnesys.rapi.ConnectionId.MarketData:
			{
				SetPrimaryConnected(value);

				break;
			}

			case com.omnesys.rapi.ConnectionId.TradingSystem:
			{
				SetSecondaryConnected(value);

				break;
			}

			case com.omnesys.rapi.ConnectionId.History:
			{
				SetTertiaryConnected(value);

				break;
			}

			// PnL and unlisted connection ids leave the state unchanged.
			case com.omnesys.rapi.ConnectionId.PnL:
			{
				break;
			}
		}
	}

	private void GoOffline()
	{
		// Offline is set first, so HasPendingRecovery is already false while the setters below
		// fire callbacks; the first setter may switch to NotReady, and the later ones find it
		// already NotReady.
		SetOffline(true);

		SetTertiaryConnected(false);
		SetSecondaryConnected(false);
		SetPrimaryConnected(false);
	}

	private void EvaluateState()
	{
		// With both switches on, if primary and secondary have reported but tertiary has not, this
		// returns before the alerts check and the state stays as it was.
		if (IsMonitorEnabled() && !_isPrimaryProcessed)
			return;

		if (IsAlertsEnabled())
		{
			if (!_isTertiaryProcessed || !_isSecondaryProcessed)
				return;
		}

		// With both switches off nothing is required, so the first setter call makes the state
		// Ready.
		var value = true;

		if (IsMonitorEnabled())
		{
			if (!_isPrimaryConnected)
				value = false;
		}

		if (IsAlertsEnabled())
		{
			if (!_isTertiaryConnected || !_isSecondaryConnected)
				value = false;
		}

		if (value)
		{
			// Only a transition fires the callback; repeated up reports do nothing, and entering
			// Ready sets the suspended flag, which only Reset clears.
			if (_state != ConnectionState.Ready)
			{
				_hasBeenReady = true;
				_state = ConnectionState.Ready;

				SetSuspended(true);

				_readyChangedCallback?.Invoke(true);
			}
		}
		else {
			// False fires only when the state is not already NotReady.
			if (_state != ConnectionState.NotReady)
			{
				_state = ConnectionState.NotReady;

				_readyChangedCallback?.Invoke(false);
			}
		}
	}
}
