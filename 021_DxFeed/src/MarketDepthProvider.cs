/*
 * Turns dxFeed order events into MarketDepth change records. It keeps one book per symbol or view
 * name in each of three dictionaries, one per input form. Single order events go to a
 * transactional book that buffers them until a snapshot or transaction completes. Whole order
 * snapshot messages go to a book that applies them at once, and price-level views go to a book
 * that sets levels directly. The two order books group orders by price, net buy size against sell
 * size at each touched price, and emit a record per changed level, with zero volume meaning the
 * level is gone.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using com.dxfeed.api.data;
using com.dxfeed.api.events;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

internal sealed class MarketDepthProvider : BaseLoggerSource
{
	#region Private fields

	/// <summary>
	/// Books for single order events, keyed by event symbol; these are the only books
	/// ClearOrderBooks drops.
	/// </summary>
	private readonly Dictionary<string, TransactionalOrderDepthBook> transactionalBooks = new Dictionary<string, TransactionalOrderDepthBook>();
	/// <summary>
	/// Books for order snapshot messages, keyed by the message symbol.
	/// </summary>
	private readonly Dictionary<string, OrderDepthBook> orderBooks = new Dictionary<string, OrderDepthBook>();
	/// <summary>
	/// Books for price-level views, keyed by view name.
	/// </summary>
	private readonly Dictionary<string, PriceLevelDepthBook> priceLevelBooks = new Dictionary<string, PriceLevelDepthBook>();

	#endregion

	#region Construction

	public MarketDepthProvider()
	{
		// Every child book uses this provider as its parent logger source.
		base.LoggerName = $"{nameof(MarketDepthProvider)}";
	}

	#endregion

	#region Public functions

	/// <summary>
	/// Routes one order event to its symbol's transactional book. The result is empty while that
	/// book waits for a snapshot or transaction to finish.
	/// </summary>
	public ICollection<MarketDepth> GetDepthForOrder(Security security, IDxOrder order)
	{
		if (order is null) throw new ArgumentNullException(nameof(order));
		TransactionalOrderDepthBook book = this.transactionalBooks.GetOrAdd(order.EventSymbol, (symbol) => new TransactionalOrderDepthBook(symbol, this));
		return book.GetTransactionalDepth(security, order);
	}

	public ICollection<MarketDepth> GetDepthFromOrderBatch(OrderSnapshotMessage message)
	{
		if (message is null) throw new ArgumentNullException(nameof(message));
		// The book is looked up by symbol, so later messages for the same symbol update the same
		// order state.
		ICollection<MarketDepth> depth = this.orderBooks.GetOrAdd(message.GetSymbol(), new Func<string, OrderDepthBook>(this.CreateOrderBook)).GetDepthUpdates(message);
		return depth;
	}

	public ICollection<MarketDepth> GetDepthFromPriceLevelBatch(OrderBookView view)
	{
		if (view is null) throw new ArgumentNullException(nameof(view));
		// The book is looked up by view name, so each view keeps its own sent levels between
		// calls.
		ICollection<MarketDepth> depth = this.priceLevelBooks.GetOrAdd(view.GetName(), new Func<string, PriceLevelDepthBook>(this.CreatePriceLevelBook)).GetPriceLevelUpdates(view);
		return depth;
	}

	/// <summary>
	/// The next event for a symbol then starts a book with no levels or buffered events; the other
	/// two dictionaries keep their state.
	/// </summary>
	public void ClearOrderBooks()
	{
		this.transactionalBooks.Clear();
	}

	#endregion

	#region Private functions

	private OrderDepthBook CreateOrderBook(string symbol)
	{
		OrderDepthBook book = new OrderDepthBook(symbol, this);
		return book;
	}

	private PriceLevelDepthBook CreatePriceLevelBook(string name)
	{
		PriceLevelDepthBook book = new PriceLevelDepthBook(name, this);
		return book;
	}

	#endregion


	#region Nested types

	#region Nested type: OrderDepthBook

	/// <summary>
	/// Applies whole order snapshot messages: each call updates the order state and returns one
	/// record per price the message touched.
	/// </summary>
	private sealed class OrderDepthBook : BaseLoggerSource
	{
		#region Private fields

		/// <summary>
		/// Maps each price to the record last published for that level and the orders resting
		/// there, keyed by order index; a level stays here even after its last order leaves.
		/// </summary>
		private readonly Dictionary<decimal, (MarketDepth Depth, Dictionary<long, IDxOrder> Items)> levels = new Dictionary<decimal, (MarketDepth Depth, Dictionary<long, IDxOrder> Items)>();
		/// <summary>
		/// Maps each order index to its current order, so a removal or replacement can find the
		/// price it was filed under.
		/// </summary>
		private readonly Dictionary<long, IDxOrder> orders = new Dictionary<long, IDxOrder>();
		/// <summary>
		/// Prices touched since the last flush; emptied at the end of every flush.
		/// </summary>
		private readonly HashSet<decimal> changedPrices = new HashSet<decimal>();

		#endregion

		#region Public functions

		public OrderDepthBook(string name, ILoggerSource parent)
		{
			if (name is null) throw new ArgumentNullException(nameof(name));
			if (parent is null) throw new ArgumentNullException(nameof(parent));
			base.LoggerName = name;
			base.ParentLoggerSource = parent;
		}
			
		public ICollection<MarketDepth> GetDepthUpdates(OrderSnapshotMessage message)
		{
			List<MarketDepth> updates = new List<MarketDepth>();

			// A complete message replaces the book: every known level is first emitted with zero
			// volume, then all state is dropped, so only this message's orders remain.
			if (message.IsComplete())
			{
				this.ClearBySnapshot(updates);
			}

			foreach (IDxOrder order in message.GetOrders())
			{
				// A remove flag, a size that isn't positive (NaN included, since the comparison
				// fails) or a NaN or infinite price all count as removal; such a price also
				// couldn't be cast to decimal later.
				if ((order.EventFlags & EventFlag.RemoveEvent) == EventFlag.RemoveEvent
				    || !(order.Size > 0) || order.Price.IsNanOrInfinity())
				{
					IDxOrder removed = this.orders.TryGetAndRemove(order.Index);

					if (removed is not null)
					{
						this.RemoveOrder(removed);
					}

					continue;
				}

				// A known index is taken out of its old level first. An order that moves from 10.5
				// to 10.6 leaves 10.5 and lands in 10.6, and both prices are marked changed.
				if (this.orders.TryGetValue(order.Index, out IDxOrder previous))
				{
					this.RemoveOrder(previous);
				}

				this.orders[order.Index] = order;
				this.AddOrder(order);
			}

			this.FlushChangedLevels(updates);
			
			return updates;
		}
		
		#endregion
		
		#region Private functions

		/// <summary>
		/// Recomputes each changed level from its orders, writes the result into the stored record
		/// and emits a copy of it.
		/// </summary>
		private void FlushChangedLevels(List<MarketDepth> updates)
		{
			foreach (decimal price in this.changedPrices)
			{
				if (!this.levels.TryGetValue(price, out var level))
				{
					this.LogDebug("Not found '{0}'", price);

					continue;
				}

				MarketDepth depth = level.Depth;
				(DateTime time, MarketDataType type, decimal volume) = this.Aggregate(price, level.Items);
				
				// When netting flips the side, the old record is sent with zero volume to clear
				// it, and a record for the new side follows only if volume remains; with nothing
				// left, the stored record keeps its old side.
				if (depth.Type != type)
				{
					this.LogDebug("Order type '{0}' changed to '{1}', total volume '{2}'",
					              price, type, volume);
					
					this.AddToStream(updates, depth, true);
					
					if (volume > 0)
					{
						depth.Time = time;
						depth.Type = type;
						depth.Volume = volume;
						
						this.AddToStream(updates, depth, false);
					}
				}
				else
				{
					// On the same side, the record is emitted even when volume fell to zero, which
					// tells the consumer the level is gone.
					depth.Time = time;
					depth.Volume = volume;
					
					this.AddToStream(updates, depth, false);
				}
			}
			
			this.changedPrices.Clear();
		}
		
		private void ClearBySnapshot(List<MarketDepth> updates)
		{
			this.LogDebug("Clear by snapshot");
			
			foreach ((MarketDepth Depth, Dictionary<long, IDxOrder> Items) level in this.levels.Values)
			{
				this.AddToStream(updates, level.Depth, true);
			}
				
			this.orders.Clear();

			this.levels.Clear();
			this.changedPrices.Clear();
		}
		
		private void AddOrder(IDxOrder order)
		{
			// The caller has already filtered out NaN and infinite prices, so this cast gets a
			// finite value.
			decimal price = (decimal) order.Price;
			
			if (!this.levels.TryGetValue(price, out var level))
			{
				// A new level takes its side from its first order; Aggregate may change it later.
				var type = order.Side == Side.Buy ? MarketDataType.Bid : MarketDataType.Ask;
				
				this.LogDebug("Add new order level type '{0}', price '{1}', index '{2}'",
				              type, price, order.Index);
			
				var depth = new MarketDepth();

				depth.Type = type;
				depth.Price = price;
					
				level = (depth, new Dictionary<long, IDxOrder>());
				
				this.levels.Add(price, level);
			}

			level.Items[order.Index] = order;
			this.changedPrices.Add(price);
		}
		
		private void RemoveOrder(IDxOrder order)
		{
			decimal price = (decimal) order.Price;
			// The price is marked changed even if no level exists, which the flush reports as a
			// 'Not found' debug line.
			if (this.levels.TryGetValue(price, out var level))
			{
				level.Items.Remove(order.Index);
			}

			this.changedPrices.Add(price);
		}
		
		private void AddToStream(IList<MarketDepth> updates, MarketDepth depth, bool clear)
		{
			// The record is cloned before clear zeroes the volume, so the stored level keeps its
			// own volume.
			depth = depth.MemberwiseClone();
			
			if (clear)
			{
				depth.Volume = 0;
			}
			
			this.LogDebug("Add to depth stream '{0}', '{1}', '{2}'", depth.Type, depth.Price, depth.Volume);
			updates.Add(depth);
		}
		
		/// <summary>
		/// Nets buy size against sell size and takes the latest order time. Buys of 5 and 3 with a
		/// sell of 2 give Bid 6; equal sides, or an empty level, give Ask 0 at DateTime.MinValue.
		/// </summary>
		private (DateTime AggregatedTime, MarketDataType AggregatedType, decimal AggregatedVolume) Aggregate(decimal price, Dictionary<long, IDxOrder> items)
		{
			decimal buyVolume = default, sellVolume = default;
			DateTime time = DateTime.MinValue;
			foreach (IDxOrder order in items.Values)
			{
				if (order.Side == Side.Buy)
				{
					buyVolume += (decimal) order.Size;
				}
				else
				{
					sellVolume += (decimal) order.Size;
				}
				
				if (order.Time > time)
				{
					time = order.Time;
				}
			}

			if (buyVolume > 0 && sellVolume > 0)
			{
				this.LogDebug("Price level '{0}' has both side, buy volume '{1}', sell volume '{2}'",
				              price, buyVolume, sellVolume);
			}
			
			return buyVolume - sellVolume > 0
			           ? (time, MarketDataType.Bid, buyVolume - sellVolume)
			           : (time, MarketDataType.Ask, sellVolume - buyVolume);
		}
		
		#endregion
	}

	#endregion
	#region Nested type: PriceLevelDepthBook

	/// <summary>
	/// Mirrors price-level views: each call turns the view's three books into records and keeps,
	/// per side, the levels it has sent.
	/// </summary>
	private sealed class PriceLevelDepthBook : BaseLoggerSource
	{
		#region Private fields

		private readonly SortedDictionary<decimal, MarketDepth> bids = new SortedDictionary<decimal, MarketDepth>();
		private readonly SortedDictionary<decimal, MarketDepth> asks = new SortedDictionary<decimal, MarketDepth>();

		#endregion

		#region Public functions

		public PriceLevelDepthBook(string name, ILoggerSource parent)
		{
			if (name is null) throw new ArgumentNullException(nameof(name));
			if (parent is null) throw new ArgumentNullException(nameof(parent));
			base.LoggerName = name;
			base.ParentLoggerSource = parent;
		}

		/// <summary>
		/// The order matters: tertiary levels are removed, then primary and secondary levels are
		/// set. A price that is both removed and set is sent as zero and then with its new size,
		/// and it ends with the set value.
		/// </summary>
		public ICollection<MarketDepth> GetPriceLevelUpdates(OrderBookView view)
		{
			List<MarketDepth> updates = new List<MarketDepth>();
			this.RemoveLevels(view.GetTertiaryBook(), updates);
			this.AddLevels(view.GetPrimaryBook(), updates);
			this.UpdateLevels(view.GetSecondaryBook(), updates);
			
			return updates;
		}

		#endregion

		#region Private functions

		private void RemoveLevels(DxPriceLevelBook book, List<MarketDepth> updates)
		{
			this.RemoveLevels(this.bids, book.Bids, updates);
			this.RemoveLevels(this.asks, book.Asks, updates);
		}
		
		private void RemoveLevels(SortedDictionary<decimal, MarketDepth> side, DxPriceLevelBook.DxPriceLevel[] priceLevels, List<MarketDepth> updates)
		{
			if (priceLevels is null)
			{
				return;
			}
			
			foreach (DxPriceLevelBook.DxPriceLevel priceLevel in priceLevels)
			{
				this.RemoveLevel(side, priceLevel, updates);
			}
		}
		
		private void RemoveLevel(SortedDictionary<decimal, MarketDepth> side, DxPriceLevelBook.DxPriceLevel priceLevel, List<MarketDepth> updates)
		{
			decimal price = (decimal) priceLevel.Price;
			
			// A price that was never sent yields no record, so removing an unknown level emits
			// nothing.
			if (!side.TryGetValue(price, out MarketDepth existing))
			{
				return;
			}

			// The removal record is a copy of the stored level with zero volume; the level is then
			// forgotten.
			MarketDepth depth = existing.MemberwiseClone();
			
			depth.Volume = 0;
			
			updates.Add(depth);
			
			side.Remove(price);
		}
		
		private void AddLevels(DxPriceLevelBook book, List<MarketDepth> updates)
		{
			this.SetLevels(this.bids, book.Bids, MarketDataType.Bid, updates);
			this.SetLevels(this.asks, book.Asks, MarketDataType.Ask, updates);
		}

		/// <summary>
		/// A null array means that side has nothing to apply.
		/// </summary>
		private void SetLevels(SortedDictionary<decimal, MarketDepth> side, DxPriceLevelBook.DxPriceLevel[] priceLevels, MarketDataType type, List<MarketDepth> updates)
		{
			if (priceLevels == null)
			{
				return;
			}
			
			foreach (DxPriceLevelBook.DxPriceLevel priceLevel in priceLevels)
			{
				this.SetLevel(side, priceLevel, type, updates);
			}
		}
		
		/// <summary>
		/// Every given level produces a new record and replaces any stored one, whether or not its
		/// size changed; a size of zero is stored and sent as a zero-volume level.
		/// </summary>
		private void SetLevel(SortedDictionary<decimal, MarketDepth> side, DxPriceLevelBook.DxPriceLevel priceLevel, MarketDataType type, List<MarketDepth> updates)
		{
			decimal price = (decimal) priceLevel.Price;
			decimal volume = (decimal) priceLevel.Size;
			DateTime time = priceLevel.Time;

			MarketDepth depth = new MarketDepth
			{
				Time = time,
				Type = type,
				Price = price,
				Volume = volume
			};
			
			updates.Add(depth);

			side[price] = depth;
		}
		
		/// <summary>
		/// Secondary levels are handled exactly like primary ones.
		/// </summary>
		private void UpdateLevels(DxPriceLevelBook book, List<MarketDepth> updates)
		{
			this.SetLevels(this.bids, book.Bids, MarketDataType.Bid, updates);
			this.SetLevels(this.asks, book.Asks, MarketDataType.Ask, updates);
		}

		#endregion
	}

	#endregion
	#region Nested type: TransactionalOrderDepthBook

	/// <summary>
	/// Buffers single order events until the snapshot and transaction flags show a consistent
	/// state, then applies them all and reports the changed levels.
	/// </summary>
	private sealed class TransactionalOrderDepthBook : BaseLoggerSource
	{
		#region Private fields

		private readonly Dictionary<decimal, (MarketDepth Depth, Dictionary<long, IDxOrder> Items)> levels = new Dictionary<decimal, (MarketDepth Depth, Dictionary<long, IDxOrder> Items)>();
		private readonly Dictionary<long, IDxOrder> orders = new Dictionary<long, IDxOrder>();
		/// <summary>
		/// Events accepted since the last build, in arrival order; BuildUpdates applies them and
		/// then empties the list.
		/// </summary>
		private readonly List<IDxOrder> pendingOrders = new List<IDxOrder>();
		private readonly HashSet<decimal> changedPrices = new HashSet<decimal>();
		/// <summary>
		/// Set by a snapshot-begin event and cleared by the matching end; while it is set, events
		/// only accumulate.
		/// </summary>
		private bool isSnapshotPending;
		/// <summary>
		/// Set when a snapshot ends, so the next build clears the book before it applies the
		/// buffered events.
		/// </summary>
		private bool isSnapshotReady;
		/// <summary>
		/// Holds only the latest event's pending-transaction flag.
		/// </summary>
		private bool isTransactionPending;

		#endregion

		#region Public functions

		public TransactionalOrderDepthBook(string name, ILoggerSource parent)
		{
			if (name is null) throw new ArgumentNullException(nameof(name));
			if (parent is null) throw new ArgumentNullException(nameof(parent));
			base.LoggerName = name;
			base.ParentLoggerSource = parent;
		}
			
		public ICollection<MarketDepth> GetTransactionalDepth(Security security, IDxOrder order)
		{
			this.ProcessEvent(security, order);
			
			// While either flag holds, nothing is emitted; buffered events wait for an event that
			// leaves both clear.
			if (this.isSnapshotPending || this.isTransactionPending)
			{
				return Array.Empty<MarketDepth>();
			}
			
			return this.BuildUpdates();
		}
		
		#endregion

		#region Private functions

		/// <summary>
		/// Picks which order scope to keep for each security type and exchange code. Any type other
		/// than stock or CFD throws, and the exception leaves GetDepthForOrder after the flags have
		/// already been updated.
		/// </summary>
		private bool IsScopeAccepted(Security security, Scope scope)
		{
			switch (security.Type)
			{
				default:
				throw new ArgumentOutOfRangeException(nameof(security.Type), security.Type, null);
				
				case SecType.Stock:
				if (security.Exchange == "CBOE")
				{
					return scope == Scope.Composite;
				}
				
				return security.Exchange switch
				{
					"ISE" or "BOX" or "BSE" => scope == Scope.Order,
					_ => scope == Scope.Composite,
				};
				
				case SecType.CFD:
				if (security.Exchange == "GFT")
				{
					return scope == Scope.Aggregate;
				}
				
				return scope == Scope.Order;
			}
		}

		private ICollection<MarketDepth> BuildUpdates()
		{
			List<MarketDepth> updates = new List<MarketDepth>();
			
			// After a snapshot, every known level is sent with zero volume and the state is wiped,
			// so the buffered snapshot events rebuild the book from empty.
			if (this.isSnapshotReady)
			{
				this.isSnapshotReady = false;
				
				foreach ((MarketDepth Depth, Dictionary<long, IDxOrder> Items) level in this.levels.Values)
				{
					this.AddToStream(updates, level.Depth, true);
				}

				this.LogDebug("Clear by snapshot");
					
				this.levels.Clear();
				this.orders.Clear();
				this.changedPrices.Clear();
			}

			// Buffered orders are applied before the netting loop, so the loop sees only the
			// prices they touched.
			this.ApplyPendingOrders();
			
			foreach (decimal price in this.changedPrices)
			{
				if (!this.levels.TryGetValue(price, out var level))
				{
					this.LogDebug("Not found '{0}'", price);

					continue;
				}

				MarketDepth depth = level.Depth;
				(DateTime time, MarketDataType type, decimal volume) = this.Aggregate(price, level.Items);
				
				if (depth.Type != type)
				{
					this.LogDebug("Order type '{0}' changed to '{1}', total volume '{2}'",
					                    price, type, volume);
					
					this.AddToStream(updates, depth, true);
					
					if (volume > 0)
					{
						depth.Time = time;
						depth.Type = type;
						depth.Volume = volume;
						
						this.AddToStream(updates, depth, false);
					}
				}
				else
				{
					depth.Time = time;
					depth.Volume = volume;
					
					this.AddToStream(updates, depth, false);
				}
			}
				
			this.pendingOrders.Clear();
			this.changedPrices.Clear();
			
			return updates;
		}
		
		private void ProcessEvent(Security security, IDxOrder order)
		{
			// A new snapshot discards buffered events, including those of an earlier unfinished
			// snapshot; the begin event itself is still buffered below if its scope is accepted.
			if ((order.EventFlags & EventFlag.SnapshotBegin) == EventFlag.SnapshotBegin)
			{
				this.isSnapshotPending = true;
				this.isSnapshotReady = false;
				
				this.pendingOrders.Clear();
			}
			
			// An end flag with no snapshot in progress is ignored.
			if ((order.EventFlags & EventFlag.SnapshotEnd) == EventFlag.SnapshotEnd && this.isSnapshotPending)
			{
				this.isSnapshotPending = false;
				this.isSnapshotReady = true;
			}

			this.isTransactionPending = (order.EventFlags & EventFlag.TxPending) == EventFlag.TxPending;
			
			// Flags are handled before the scope filter, so an event of a rejected scope still
			// moves the snapshot and transaction state.
			if (this.IsScopeAccepted(security, order.Scope))
			{
				this.pendingOrders.Add(order);
			}
		}
		
		private void ApplyPendingOrders()
		{
			foreach (IDxOrder order in this.pendingOrders)
			{
				if ((order.EventFlags & EventFlag.RemoveEvent) == EventFlag.RemoveEvent)
				{
					IDxOrder removed = this.orders.TryGetAndRemove(order.Index);
					
					if (removed is not null)
					{
						this.RemoveOrder(removed);
					}
					
					continue;
				}

				// A NaN or infinite price can't be cast to decimal, so such an event only
				// withdraws the order it replaces.
				bool isInvalidPrice = order.Price.IsNanOrInfinity();
				
				// The previous version always leaves its old level first, so price moves work as
				// in the snapshot-batch book. Unlike there, a zero size isn't a removal, and such
				// an order stays in its level with no volume.
				if (this.orders.TryGetValue(order.Index, out IDxOrder previous))
				{
					this.LogDebug("Remove from price level index '{0}', old price '{1}', old volume '{2}'",
					                    order.Index, previous.Price, previous.Size);
					
					this.RemoveOrder(previous);
					
					if (isInvalidPrice)
					{
						this.orders.Remove(previous.Index);
					}
				}
				
				if (isInvalidPrice)
				{
					continue;
				}

				this.LogDebug("Add to price level index '{0}', new price '{1}', new volume '{2}'",
				                    order.Index, order.Price, order.Size);
				
				this.orders[order.Index] = order;
				this.AddOrder(order);
			}
		}
		
		private void AddOrder(IDxOrder order)
		{
			decimal price = (decimal) order.Price;
			if (!this.levels.TryGetValue(price, out var level))
			{
				var type = order.Side == Side.Buy ? MarketDataType.Bid : MarketDataType.Ask;

				this.LogDebug("Add new order level type '{0}', price '{1}', index '{2}'",
				              type, price, order.Index);

				var depth = new MarketDepth();

				depth.Type = type;
				depth.Price = price;
					
				level = (depth, new Dictionary<long, IDxOrder>());
				
				this.levels.Add(price, level);
			}
				
			level.Items[order.Index] = order;
			this.changedPrices.Add(price);
		}
		
		private void RemoveOrder(IDxOrder order)
		{
			decimal price = (decimal) order.Price;
			if (this.levels.TryGetValue(price, out var level))
			{
				level.Items.Remove(order.Index);
			}
			
			this.changedPrices.Add(price);
		}
		
		/// <summary>
		/// Clones before zeroing, so clearing a level never changes the stored record's volume.
		/// </summary>
		private void AddToStream(IList<MarketDepth> updates, MarketDepth depth, bool clear)
		{
			depth = depth.MemberwiseClone();
			
			if (clear)
			{
				depth.Volume = 0;
			}
			
			this.LogDebug("Add to depth stream '{0}', '{1}', '{2}'", depth.Type, depth.Price, depth.Volume);
			updates.Add(depth);
		}
		
		/// <summary>
		/// Uses the same netting as the snapshot-batch book: a buy of 4 against a sell of 7 gives
		/// Ask 3.
		/// </summary>
		private (DateTime AggregatedTime, MarketDataType AggregatedType, decimal AggregatedVolume) Aggregate(decimal price, Dictionary<long, IDxOrder> items)
		{
			decimal buyVolume = default, sellVolume = default;
			DateTime time = DateTime.MinValue;
			foreach (IDxOrder order in items.Values)
			{
				if (order.Side == Side.Buy)
				{
					buyVolume += (decimal) order.Size;
				}
				else
				{
					sellVolume += (decimal) order.Size;
				}
				
				if (order.Time > time)
				{
					time = order.Time;
				}
			}
			
			if (buyVolume > 0 && sellVolume > 0)
			{
				this.LogDebug("Price level '{0}' has both side, buy volume '{1}', sell volume '{2}'",
				              price, buyVolume, sellVolume);
			}
			
			return buyVolume - sellVolume > 0
			           ? (time, MarketDataType.Bid, buyVolume - sellVolume)
			           : (time, MarketDataType.Ask, sellVolume - buyVolume);
		}

		#endregion
	}

	#endregion

	#endregion
}
