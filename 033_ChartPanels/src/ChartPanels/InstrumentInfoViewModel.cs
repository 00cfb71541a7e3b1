/*
 * Keeps one watchlist row's live quote for an instrument feed: the last trade price and volume,
 * plus the best bid and ask with their volumes. Tick and depth events from the feed first pass a
 * throttled connection-state check. They are then written into DeltaValue pairs through
 * ApplyValues, which marks HasChanges and raises the value-changed event. Connector connect and
 * disconnect events from the registry only flag that a check is due. The check itself runs on the
 * next feed event at least 500 ms later, and it clears the values when the feed's connection is
 * down.
 */
namespace ChartPanels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;

	using OBVENO.DataFeedsCore;
	using OBVENO.Types;
	using MarketDataType = OBVENO.Types.MarketDataType;
	using DevExpress.Mvvm;

	internal sealed class WatchlistItemViewModel : ViewModelBase, IDisposable
	{
		#region Fields

		/// <summary>
		/// Milliseconds, compared against differences of Environment.TickCount64.
		/// </summary>
		private const long StateCheckInterval = 500;

		private readonly IConnectorRegistry _connectorRegistry;
		private readonly InstrumentFeed _instrument;
		private bool _isInactive;
		/// <summary>
		/// 1 while a state check is pending, 0 otherwise; it is read and written only through
		/// Interlocked.
		/// </summary>
		private int _stateCheckRequested;
		private EventHandler _valueChanged;
		/// <summary>
		/// Start of the current waiting period; RequestStateCheck resets it, so a check waits a
		/// full interval after the latest connector event.
		/// </summary>
		private long _lastStateCheck = Environment.TickCount64;

		#endregion

		#region Constructors

		public WatchlistItemViewModel()
		{
		}

		private WatchlistItemViewModel(IConnectorRegistry connectorRegistry)
		{
			_lastStateCheck = Environment.TickCount64;

			if (connectorRegistry == null)
				throw new ArgumentNullException(LocalizationHelper.Lookup(1805255097));

			_connectorRegistry = connectorRegistry;
			_connectorRegistry.ConnectorConnected += OnConnectorAdded;
			_connectorRegistry.ConnectorDisconnected += OnConnectorRemoved;
		}

		/// <summary>
		/// The chained constructor has already subscribed and created fresh values; these are
		/// replaced with values built from the source's, so the copy starts with the source's
		/// current quote.
		/// </summary>
		public WatchlistItemViewModel(IConnectorRegistry connectorRegistry, WatchlistItemViewModel source)
			: this(connectorRegistry, source.Instrument)
		{
			IsSelected = source.IsSelected;
			LastPrice = new DeltaValue(source.LastPrice);
			LastPriceVolume = new DeltaValue(source.LastPriceVolume);
			BestAsk = new DeltaValue(source.BestAsk);
			BestAskVolume = new DeltaValue(source.BestAskVolume);
			BestBid = new DeltaValue(source.BestBid);
			BestBidVolume = new DeltaValue(source.BestBidVolume);
		}

		public WatchlistItemViewModel(IConnectorRegistry connectorRegistry, InstrumentFeed instrument)
			: this(connectorRegistry)
		{
			if (instrument == null)
				throw new ArgumentNullException(LocalizationHelper.Lookup(1805255044));

			_instrument = instrument;
			Initialize(instrument);
		}

		#endregion

		#region Properties

		public string Code { get; set; }

		public string Name { get; set; }

		public string Exchange { get; set; }

		public DeltaValue LastPrice { get; set; }

		public DeltaValue LastPriceVolume { get; set; }

		public DeltaValue BestBid { get; set; }

		public DeltaValue BestBidVolume { get; set; }

		public DeltaValue BestAsk { get; set; }

		public DeltaValue BestAskVolume { get; set; }

		public InstrumentFeed Instrument => _instrument;

		public bool HasChanges { get; set; }

		public bool IsSelected { get; set; }

		#endregion

		#region Public methods

		public void AddValueChanged(EventHandler handler)
		{
			var current = _valueChanged;
			EventHandler original;

			// Lock-free add: if another thread replaced the delegate between the read and the
			// exchange, CompareExchange returns that newer delegate and the loop retries with it.
			do
			{
				original = current;
				var combined = (EventHandler)Delegate.Combine(original, handler);
				current = Interlocked.CompareExchange(ref _valueChanged, combined, original);
			}
			while (current != original);
		}

		public void RemoveValueChanged(EventHandler handler)
		{
			var current = _valueChanged;
			EventHandler original;

			// Same retry loop as AddValueChanged; removing a handler that is not attached leaves
			// the delegate unchanged.
			do
			{
				original = current;
				var remaining = (EventHandler)Delegate.Remove(original, handler);
				current = Interlocked.CompareExchange(ref _valueChanged, remaining, original);
			}
			while (current != original);
		}

		public override string ToString()
		{
			return Code;
		}

		public void Dispose()
		{
			// Detaches from the instrument feed and then from the registry, so neither can call
			// back into this item afterwards.
			Unsubscribe(Instrument);
			_connectorRegistry.ConnectorConnected -= OnConnectorAdded;
			_connectorRegistry.ConnectorDisconnected -= OnConnectorRemoved;
		}

		#endregion

		#region Private methods

		private void Unsubscribe(InstrumentFeed instrument)
		{
			instrument.Dom.BestBidAskUpdate -= OnBestBidAskUpdate;
			instrument.OnNewTick -= OnNewTicks;
		}

		private void Subscribe(InstrumentFeed instrument)
		{
			instrument.Dom.BestBidAskUpdate += OnBestBidAskUpdate;
			instrument.OnNewTick += OnNewTicks;
		}

		private void OnConnectorRemoved(IDataFeedConnector connector)
		{
			RequestStateCheck();

			// Replay data is cleared at once; for other connectors, clearing waits for the
			// throttled check.
			if (connector is IReplayDataConnector)
				ClearValues();
		}

		private void OnConnectorAdded(IDataFeedConnector connector)
		{
			RequestStateCheck();
		}

		private void ClearValues()
		{
			UpdateLastTrade(null);
			UpdateBestAsk(null);
			UpdateBestBid(null);
		}

		private bool CheckInactive()
		{
			// Both conditions must hold, and && short-circuits, so the pending flag is consumed (1
			// to 0) only after the interval has passed. Example: a request at 1000 ms, then an
			// event at 1300 ms returns the cached result, while an event at 1600 ms queries the
			// registry.
			if (Environment.TickCount64 - _lastStateCheck > StateCheckInterval
				&& Interlocked.CompareExchange(ref _stateCheckRequested, 0, 1) > 0)
			{
				Interlocked.Exchange(ref _lastStateCheck, Environment.TickCount64);

				var state = _connectorRegistry.GetConnectorInfo(_instrument);
				// Any state other than these two counts as active, and the result stays cached
				// until the next request.
				_isInactive = state == ConnectionState2.Disconnected || state == ConnectionState2.ConnectionLost;

				if (_isInactive)
					ClearValues();

				return _isInactive;
			}

			return _isInactive;
		}

		private void OnNewTicks(List<Tick> ticks)
		{
			if (CheckInactive())
				return;

			// A batch can hold several ticks, and only the latest by Time is shown; an empty batch
			// yields null and changes nothing.
			var lastTick = GetLastTick(ticks);

			if (lastTick != null)
				UpdateLastTrade(lastTick);
		}

		private static Tick GetLastTick(IEnumerable<Tick> ticks)
		{
			return ticks.MaxBy(tick => tick.Time);
		}

		private void OnBestBidAskUpdate(OBVENOMarketDepthEventArgs args)
		{
			if (CheckInactive())
				return;

			// Depth updates of any other type are ignored.
			switch (args.type)
			{
				case MarketDataType.Bid:
					UpdateBestBid(args);
					break;
				case MarketDataType.Ask:
					UpdateBestAsk(args);
					break;
			}
		}

		private void UpdateLastTrade(Tick tick)
		{
			ApplyValues(LastPrice, LastPriceVolume, tick?.Price, tick?.Volume);
		}

		private void UpdateBestBid(OBVENOMarketDepthEventArgs args)
		{
			ApplyValues(BestBid, BestBidVolume, args?.price, args?.Volume);
		}

		private void UpdateBestAsk(OBVENOMarketDepthEventArgs args)
		{
			ApplyValues(BestAsk, BestAskVolume, args?.price, args?.Volume);
		}

		/// <summary>
		/// Null values come from ClearValues, yet HasChanges is still set and the event is still
		/// raised, on the thread that delivered the feed event.
		/// </summary>
		private void ApplyValues(DeltaValue price, DeltaValue volume, int? priceValue, decimal? volumeValue)
		{
			price?.Apply(_instrument, priceValue);
			volume?.SetValue(volumeValue);
			HasChanges = true;
			_valueChanged?.Invoke(this, EventArgs.Empty);
		}

		private void RequestStateCheck()
		{
			Interlocked.Exchange(ref _lastStateCheck, Environment.TickCount64);
			Interlocked.Exchange(ref _stateCheckRequested, 1);
		}

		private void Initialize(InstrumentFeed instrument)
		{
			Code = instrument.Name;
			Name = instrument.Description;
			Exchange = instrument.Exchange.Name;
			// Requested before subscribing, so the first feed event after the interval checks the
			// connection.
			RequestStateCheck();
			LastPrice = new DeltaValue();
			LastPriceVolume = new DeltaValue();
			BestBid = new DeltaValue();
			BestBidVolume = new DeltaValue();
			BestAsk = new DeltaValue();
			BestAskVolume = new DeltaValue();
			Subscribe(instrument);
		}

		#endregion
	}
}
