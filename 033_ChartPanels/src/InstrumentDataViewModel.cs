/*
 * Decides whether data for the selected instrument is shown and subscribed, based on the
 * connection state the connector registry reports for it. Connector add/remove notifications and
 * instrument changes only stamp the time and flag a pending refresh. RefreshThrottled applies the
 * update once more than 500 ms pass with no new change. A Connected result freezes updates until
 * another instrument is selected.
 */
using System;
using System.Threading;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using Utils.Common.Logging;

internal sealed class InstrumentDataViewModel : ViewModelBase, IDisposable
{
	private readonly ISecuritySubscriber _subscriber;
	private readonly IConnectorRegistry _connectorRegistry;
	private InstrumentFeed _selectedInstrument;
	private bool _isDataVisible;
	private bool _isStateFinal;
	/// <summary>
	/// Set to 1 when a refresh is wanted; RefreshThrottled resets it to 0 atomically.
	/// </summary>
	private int _refreshPending;
	private long _lastChangeTicks;
	private bool _isFirstShow;
	private EventHandler<FlagPairEventArgs> _visibilityChanged;

	public event EventHandler<FlagPairEventArgs> VisibilityChanged
	{
		add
		{
			// Lock-free add: if another thread swaps the delegate between the read and the
			// CompareExchange, the loop retries with the newer value.
			var current = _visibilityChanged;
			EventHandler<FlagPairEventArgs> expected;
			do
			{
				expected = current;
				EventHandler<FlagPairEventArgs> updated = (EventHandler<FlagPairEventArgs>)Delegate.Combine(expected, value);
				current = Interlocked.CompareExchange(ref _visibilityChanged, updated, expected);
			}
			while (current != expected);
		}
		remove
		{
			var current = _visibilityChanged;
			EventHandler<FlagPairEventArgs> expected;
			do
			{
				expected = current;
				EventHandler<FlagPairEventArgs> updated = (EventHandler<FlagPairEventArgs>)Delegate.Remove(expected, value);
				current = Interlocked.CompareExchange(ref _visibilityChanged, updated, expected);
			}
			while (current != expected);
		}
	}

	public InstrumentFeed SelectedInstrument
	{
		get
		{
			return _selectedInstrument;
		}
		set
		{
			if (_selectedInstrument != value)
			{
				_selectedInstrument = value;
				RaisePropertiesChanged(new string[1] { "SelectedInstrument" });
				OnSelectedInstrumentChanged(_selectedInstrument);
			}
		}
	}

	public bool IsDataVisible
	{
		get
		{
			return _isDataVisible;
		}
		set
		{
			if (_isDataVisible != value)
			{
				var wasVisible = _isDataVisible;
				_isDataVisible = value;
				RaisePropertiesChanged(new string[1] { "IsDataVisible" });
				// The property change is raised before VisibilityChanged, so handlers already see
				// the new value.
				OnDataVisibilityChanged(wasVisible, value);
			}
		}
	}

	public InstrumentDataViewModel(ISecuritySubscriber ctrl, IConnectorRegistry connector)
	{
		_isDataVisible = true;
		_isFirstShow = true;
		if (ctrl == null)
		{
			throw new ArgumentNullException("ctrl");
		}
		if (connector == null)
		{
			throw new ArgumentNullException("connector");
		}
		_subscriber = ctrl;
		_connectorRegistry = connector;
		// These registrations keep this instance referenced by the registry until Dispose removes
		// them.
		_connectorRegistry.SubscribeConnectorAdded(OnConnectorAdded);
		_connectorRegistry.SubscribeConnectorRemoved(OnConnectorRemoved);
	}

	public void RefreshThrottled()
	{
		// Example: a connector is added at tick 10000. A call at 10300 does nothing because 300 ≤
		// 500, while a call at 10600 sees 600 > 500 and takes the flag from 1 to 0. Only one
		// caller can win that swap.
		if (Environment.TickCount64 - _lastChangeTicks > 500 && Interlocked.CompareExchange(ref _refreshPending, 0, 1) > 0)
		{
			UpdateDataVisibility();
			Interlocked.Exchange(ref _lastChangeTicks, Environment.TickCount64);
		}
	}

	protected void OnDataVisibilityChanged(bool wasVisible, bool isVisible)
	{
		var eventHandler = this._visibilityChanged;
		if (eventHandler != null)
		{
			// New value first, old value second.
			eventHandler(this, new FlagPairEventArgs(isVisible, wasVisible));
		}
	}

	private void OnConnectorRemoved(IDataFeedConnector connector)
	{
		MarkRefreshPending();
	}

	private void OnConnectorAdded(IDataFeedConnector connector)
	{
		MarkRefreshPending();
	}

	private void MarkRefreshPending()
	{
		Interlocked.Exchange(ref _lastChangeTicks, Environment.TickCount64);
		Interlocked.Exchange(ref _refreshPending, 1);
	}

	private void OnSelectedInstrumentChanged(InstrumentFeed instrument)
	{
		_isStateFinal = false;
		_isFirstShow = true;
		MarkRefreshPending();
		// MarkRefreshPending has just stamped the current time, so the elapsed-time test normally
		// fails here. A later call after the quiet period does the update.
		RefreshThrottled();
		LoggerHelper.LogInfo(this, "Selected instrument: {0}", instrument?.UniqueName);
	}

	private void UpdateDataVisibility()
	{
		// Stays set after a Connected result until OnSelectedInstrumentChanged clears it.
		if (_isStateFinal)
		{
			return;
		}
		var isTransitional = false;
		var instrumentStatus = _connectorRegistry.GetConnectorInfo(SelectedInstrument);
		// A state with no case here leaves IsDataVisible unchanged, and the branch below acts on
		// that old value.
		switch (instrumentStatus)
		{
		case ConnectionState2.Connected:
			IsDataVisible = true;
			_isStateFinal = true;
			break;
		case ConnectionState2.Disconnected:
			IsDataVisible = false;
			_isStateFinal = false;
			break;
		case ConnectionState2.Connecting:
			IsDataVisible = true;
			// Connecting and Disconnecting are transitional, so they set isTransitional and Start is
			// not called for them.
			isTransitional = true;
			break;
		case ConnectionState2.Disconnecting:
			IsDataVisible = false;
			isTransitional = true;
			break;
		}
		if (IsDataVisible)
		{
			// The first visible pass after an instrument change only subscribes. Start needs a
			// later non-transitional visible pass.
			var firstShow = _isFirstShow;
			_isFirstShow = false;
			_subscriber.Subscribe(SelectedInstrument);
			if (!isTransitional && !firstShow)
			{
				_subscriber.Start();
			}
		}
		else
		{
			_subscriber.Unsubscribe(SelectedInstrument);
		}
	}

	public void Dispose()
	{
		_connectorRegistry.UnsubscribeConnectorAdded(OnConnectorAdded);
		_connectorRegistry.UnsubscribeConnectorRemoved(OnConnectorRemoved);
	}
}
