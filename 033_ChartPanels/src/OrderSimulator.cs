/*
 * Simulates order execution against incoming market data for a set of securities, with one book
 * per security id. Depth updates, snapshots and trades advance a shared clock that only moves
 * forward, and they rebuild each book's bid and ask price levels. Order entities go to the same
 * book, where they are registered, canceled, matched against displayed levels, or filled when a
 * trade reaches their price. Each order state change and each simulated own trade goes back
 * through the handler given to the constructor, wrapped as an OrderError or a TradeEntity. A
 * contract must be added with AddContract before its data or orders arrive; otherwise the input is
 * logged and dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Models;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Exchange = BRARIVIA.Core.Models.Exchange;
using MarketDepth = BRARIVIA.Core.Models.MarketDepth;
using Trade = BRARIVIA.Core.Models.Trade;
using WorkingTime = BRARIVIA.Core.Models.WorkingTime;

internal sealed class OrderSimulator : BaseLoggerSource
{
	/// <summary>
	/// Latest market data time seen. UpdateTime only moves it forward and Reset clears it; books
	/// read it to stamp orders, fills and cancels.
	/// </summary>
	DateTime lastUpdateTime;
	readonly IIdGenerator idGenerator;
	readonly Action<IEntity> entityHandler;
	/// <summary>
	/// One book per SecurityId, filled by AddContract and looked up by every Process overload.
	/// </summary>
	readonly Dictionary<string, InstrumentBook> books = new Dictionary<string, InstrumentBook>();

	public OrderSimulator(Action<IEntity> entityHandler)
	{
		if (entityHandler == null)
		{
			throw new ArgumentNullException(nameof(entityHandler));
		}
		this.entityHandler = entityHandler;
		this.idGenerator = new IdGenerator(0);
		this.LoggerName = "";
	}

	public DateTime GetLastUpdateTime()
	{
		return this.lastUpdateTime;
	}

	void SetLastUpdateTime(DateTime time)
	{
		this.lastUpdateTime = time;
	}

	public IIdGenerator GetIdGenerator()
	{
		return this.idGenerator;
	}

	public Action<IEntity> GetEntityHandler()
	{
		return this.entityHandler;
	}

	public void AddContract(Contract contract, Security security)
	{
		this.LogDebug("SubscribeContract: {0}", contract);
		// A second call for the same SecurityId gets the existing book rather than a new one.
		DictionaryExtensions.GetOrAdd<string, InstrumentBook>(this.books, contract.SecurityId, (string _) => new InstrumentBook(this, contract, security));
	}

	public void Reset()
	{
		this.LogInfo("UnsubscribeContract");
		// Clears the time and every book's levels, trades and orders but keeps the books
		// themselves, so subscriptions survive the reset.
		DateTime dateTime = default(DateTime);
		this.SetLastUpdateTime(dateTime);
		using (Dictionary<string, InstrumentBook>.ValueCollection.Enumerator enumerator = this.books.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.Clear();
			}
		}
	}

	public void Process(Portfolio portfolio)
	{
		this.LogInfo("SubscribePortfolio: {0}", portfolio);
		// Cancels every active and stop order of the portfolio in all books; CancelOrder runs
		// without OCO processing here, so OCO groups are left as they are.
		using (Dictionary<string, InstrumentBook>.ValueCollection.Enumerator enumerator = this.books.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.CancelPortfolioOrders(portfolio);
			}
		}
	}

	public void Process(MarketDepth depth)
	{
		if (depth == null)
		{
			throw new ArgumentNullException(nameof(depth));
		}
		// Market data first advances the clock from the entity time and then goes to its book, so
		// fills the book produces carry that time.
		this.UpdateTime(EntityExtensions.GetEntityTime(depth));
		InstrumentBook book = this.GetBook(depth.Contract.SecurityId);
		if (book != null)
		{
			book.Handle(depth);
		}
	}

	public void Process(MarketDepthSnapshot snapshot)
	{
		if (snapshot == null)
		{
			throw new ArgumentNullException(nameof(snapshot));
		}
		this.UpdateTime(EntityExtensions.GetEntityTime(snapshot));
		InstrumentBook book = this.GetBook(snapshot.Contract.SecurityId);
		if (book != null)
		{
			book.Handle(snapshot);
		}
	}

	public void Process(Trade trade)
	{
		if (trade == null)
		{
			throw new ArgumentNullException(nameof(trade));
		}
		this.UpdateTime(EntityExtensions.GetEntityTime(trade));
		InstrumentBook book = this.GetBook(trade.Contract.SecurityId);
		if (book != null)
		{
			book.Handle(trade);
		}
	}

	public void Process(OrderEntity entity)
	{
		// Order overloads never touch the clock; orders are stamped with the time of the last
		// market data.
		InstrumentBook book = this.GetBook(entity.Order.SecurityId);
		if (book != null)
		{
			book.Handle(entity);
		}
	}

	public void Process(OrderPairEntity entity)
	{
		// The pair is routed by its first order's security id.
		InstrumentBook book = this.GetBook(entity.GetFirstOrder().SecurityId);
		if (book != null)
		{
			book.Handle(entity);
		}
	}

	public void Process(OrderEntity2 entity)
	{
		InstrumentBook book = this.GetBook(entity.Order.SecurityId);
		if (book != null)
		{
			book.Handle(entity);
		}
	}

	void RaiseEntity(IEntity entity)
	{
		this.GetEntityHandler()(entity);
	}

	InstrumentBook GetBook(string securityId)
	{
		// A null result means the security was never added with AddContract; callers skip the
		// entity after the warning.
		InstrumentBook book = this.books.TryGetValue(securityId);
		if (book == null)
		{
			this.LogWarn("Contract " + securityId + " wasn't subscribed");
		}
		return book;
	}

	void UpdateTime(DateTime time)
	{
		// Out-of-order or repeated timestamps are ignored: with the clock at 10:00:05, an entity
		// stamped 10:00:03 leaves it at 10:00:05.
		if (time <= this.GetLastUpdateTime())
		{
			return;
		}
		this.SetLastUpdateTime(time);
	}

	/// <summary>
	/// Pairs the displayed market depth at a price with the simulated orders resting there; a null
	/// depth means the level exists only for those orders.
	/// </summary>
	internal sealed class PriceLevel<TDepth, TOrders>
	{
		TDepth depth;
		TOrders orders;

		public PriceLevel(TDepth depth, TOrders orders)
		{
			this.SetDepth(depth);
			this.SetOrders(orders);
		}

		public TDepth GetDepth()
		{
			return this.depth;
		}

		public void SetDepth(TDepth value)
		{
			this.depth = value;
		}

		public TOrders GetOrders()
		{
			return this.orders;
		}

		public void SetOrders(TOrders value)
		{
			this.orders = value;
		}
	}

	/// <summary>
	/// Holds one security's book. Bids sort from the highest price and asks from the lowest, each
	/// level keyed by price plus an ECN string. Limit orders rest in the levels and in
	/// activeOrders, while stop and stop-limit orders wait in stopOrders until a trade crosses
	/// their trigger.
	/// </summary>
	sealed class InstrumentBook : BaseLoggerSource
	{
		readonly OrderSimulator owner;
		/// <summary>
		/// Key is (price, ECN string). Depth fills the second part from its ECN and orders from
		/// their Route, so an order shares a level with quotes whose ECN string equals its route.
		/// </summary>
		readonly SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> bids = new SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>>(PriceKeyComparer.GetDescending());
		readonly SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> asks = new SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>>(PriceKeyComparer.GetAscending());
		/// <summary>
		/// Last trade per ECN string, read by CheckStopOrders through each stop order's route.
		/// </summary>
		readonly Dictionary<string, Trade> lastTrades = new Dictionary<string, Trade>();
		/// <summary>
		/// Resting limit orders by ExtId; market orders are never stored here, and stop orders live
		/// in stopOrders.
		/// </summary>
		readonly Dictionary<long, Order> activeOrders = new Dictionary<long, Order>();
		readonly Dictionary<long, Order> stopOrders = new Dictionary<long, Order>();
		/// <summary>
		/// OCO group name to its members; the whole group is removed the first time CancelOcoOrders
		/// runs for any member.
		/// </summary>
		readonly Dictionary<string, List<Order>> ocoGroups = new Dictionary<string, List<Order>>();
		Contract contract;
		Security security;
		Exchange exchange;
		/// <summary>
		/// Current trading session; a change of session expires day orders.
		/// </summary>
		WorkingTime workingTime;
		/// <summary>
		/// Book's own clock, separate from the owner's, used only to detect session changes.
		/// </summary>
		DateTime lastTime;
		/// <summary>
		/// Previous bid and ask quotes, kept so each new quote can strip the level of the one it
		/// replaces.
		/// </summary>
		MarketDepth lastBid;
		MarketDepth lastAsk;

		public InstrumentBook(OrderSimulator owner, Contract contract, Security security)
		{
			if (owner == null)
			{
				throw new ArgumentNullException(nameof(owner));
			}
			if (contract == null)
			{
				throw new ArgumentNullException(nameof(contract));
			}
			if (security == null)
			{
				throw new ArgumentNullException(nameof(security));
			}
			this.owner = owner;
			this.contract = contract;
			this.security = security;
			this.exchange = contract.Instrument.Exchange;
			this.LoggerName = this.owner.LoggerName;
		}

		public void Handle(OrderEntity entity)
		{
			Order order = entity.Order;
			// A new order is rejected outside exchange working time; otherwise it is registered
			// and matched at once, with fills at level price.
			if (!this.CheckWorkingTime(order))
			{
				return;
			}
			this.LogInfo("New order: {0} {1} {2}", new object[]
			{
				order.AccountID,
				order,
				this.owner.GetLastUpdateTime()
			});
			this.RegisterOrder(order, true);
		}

		public void Handle(OrderPairEntity entity)
		{
			// Cancels the order whose ExtId matches the first order, without OCO processing, and
			// registers the second order in its place.
			Order order = entity.GetSecondOrder();
			long extId = entity.GetFirstOrder().ExtId;
			if (!this.CheckWorkingTime(order))
			{
				return;
			}
			this.LogInfo("Cancel order: {0} {1} {2}", new object[]
			{
				extId,
				order.AccountID,
				order
			});
			Order existing = this.activeOrders.TryGetValue(extId);
			if (existing == null)
			{
				existing = this.stopOrders.TryGetValue(extId);
			}
			if (existing != null)
			{
				this.CancelOrder(existing, false);
				this.RegisterOrder(order, true);
				// If the new order did not end Active, for example fully filled on registration or
				// rejected, the old order's OCO siblings are canceled too.
				if (order.State != OrderStates.Active)
				{
					this.CancelOcoOrders(existing);
				}
			}
			else
			{
				this.RejectUnexpected(order, "Order for cancel not found");
			}
		}

		public void Handle(OrderEntity2 entity)
		{
			Order order = entity.Order;
			if (!this.CheckWorkingTime(order))
			{
				return;
			}
			this.LogInfo("Replace order: {0} {1}", new object[]
			{
				order.AccountID,
				order
			});
			// Cancels the existing order with the same ExtId together with its OCO siblings; the
			// incoming order itself is not registered.
			Order existing = this.activeOrders.TryGetValue(order.ExtId);
			if (existing == null)
			{
				existing = this.stopOrders.TryGetValue(order.ExtId);
			}
			if (existing != null)
			{
				this.CancelOrder(existing, true);
			}
			else
			{
				this.RejectUnexpected(order, "Order for replace not found");
			}
		}

		public void Handle(MarketDepth depth)
		{
			// Treats each quote as the new best level of its side. The previous quote's level,
			// looked up with this quote's ECN, loses its depth, and then the level at this price
			// takes the new depth. Orders on the old level keep resting, with their queue ahead
			// reduced by RemoveDepth.
			this.Handle(depth.Time);
			string key = depth.Ecn.ToEcn() ?? string.Empty;
			Tuple<decimal, string> levelKey = new Tuple<decimal, string>(depth.Price, key);
			SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> dictionary = (depth.Type == MarketDataTypes.Bid) ? this.bids : this.asks;
			if (depth.Type == MarketDataTypes.Bid)
			{
				if (this.lastBid != null)
				{
					InstrumentBook.RemoveDepth(dictionary, this.lastBid.Price, key);
				}
				this.lastBid = depth;
			}
			else
			{
				if (this.lastAsk != null)
				{
					InstrumentBook.RemoveDepth(dictionary, this.lastAsk.Price, key);
				}
				this.lastAsk = depth;
			}
			PriceLevel<MarketDepth, List<Order>> level;
			if (!dictionary.TryGetValue(levelKey, out level))
			{
				dictionary.Add(levelKey, level = new PriceLevel<MarketDepth, List<Order>>(null, new List<Order>()));
			}
			level.SetDepth(depth);
		}

		public void Handle(MarketDepthSnapshot snapshot)
		{
			this.Handle(snapshot.Time);
			// Applies each depth in the snapshot to its level: zero volume strips the depth, and
			// any other volume updates the level and moves resting orders forward in the queue.
			foreach (MarketDepth marketDepth in snapshot.GetDepths())
			{
				string key = marketDepth.Ecn.ToEcn() ?? string.Empty;
				bool removesLevel = marketDepth.Volume == 0m;
				Tuple<decimal, string> levelKey = new Tuple<decimal, string>(marketDepth.Price, key);
				SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> dictionary = (marketDepth.Type == MarketDataTypes.Bid) ? this.bids : this.asks;
				if (!removesLevel)
				{
					PriceLevel<MarketDepth, List<Order>> level;
					if (!dictionary.TryGetValue(levelKey, out level))
					{
						dictionary.Add(levelKey, level = new PriceLevel<MarketDepth, List<Order>>(null, new List<Order>()));
					}
					// Volume that left the level since its last depth. A new level has no old
					// depth, so it is compared with itself and gives zero. Example: old volume 100
					// and new 70 give 30, and an order with AmountBefore 50 moves to 20.
					decimal volumeDrop = (level.GetDepth() ?? marketDepth).Volume - marketDepth.Volume;
					if (volumeDrop > 0m)
					{
						foreach (Order order in level.GetOrders())
						{
							order.AmountBefore -= volumeDrop;
						}
					}
					else if (volumeDrop == 0m)
					{
						// With no change in volume, orders whose queue ahead was used up are
						// placed behind the full displayed volume again. A rise in volume, which
						// makes the drop negative, leaves orders untouched.
						foreach (Order levelOrder in level.GetOrders())
						{
							if (levelOrder.AmountBefore == 0m)
							{
								levelOrder.AmountBefore = marketDepth.Volume;
							}
						}
					}
					level.SetDepth(marketDepth);
				}
				else
				{
					PriceLevel<MarketDepth, List<Order>> level;
					if (dictionary.TryGetValue(levelKey, out level))
					{
						InstrumentBook.RemoveDepth(dictionary, levelKey, level);
					}
				}
			}
		}

		public void Handle(Trade trade)
		{
			string key = trade.Ecn.ToEcn() ?? string.Empty;
			// The trade is stored per ECN first so stop orders see it. Then the session clock
			// advances, stops fire, and resting limit orders the price reaches are filled.
			this.lastTrades[key] = trade;
			this.Handle(trade.Time);
			this.CheckStopOrders();
			this.MatchTrade(trade);
		}

		public void Handle(DateTime time)
		{
			// Runs only when time moves forward. Inside the known session nothing happens;
			// otherwise the exchange session for this time is fetched, and the first one seen is
			// only stored.
			if (time <= this.lastTime)
			{
				return;
			}
			this.lastTime = time;
			if (this.workingTime != null)
			{
				if (this.workingTime.IsWorkingTime(time))
				{
					return;
				}
			}
			WorkingTime currentWorkingTime = this.exchange.GetWorkingTime(time, true);
			if (this.workingTime == null)
			{
				this.workingTime = currentWorkingTime;
			}
			if (this.workingTime == currentWorkingTime)
			{
				return;
			}
			this.workingTime = currentWorkingTime;
			// ToArray copies the entries because ExpireOrder removes them from these dictionaries
			// while looping.
			foreach (KeyValuePair<long, Order> activeEntry in this.activeOrders.ToArray<KeyValuePair<long, Order>>())
			{
				this.ExpireOrder(activeEntry.Value);
			}
			foreach (KeyValuePair<long, Order> stopEntry in this.stopOrders.ToArray<KeyValuePair<long, Order>>())
			{
				this.ExpireOrder(stopEntry.Value);
			}
		}

		public void CancelPortfolioOrders(Portfolio portfolio)
		{
			// Matches are copied with ToArray first, as CancelOrder removes orders from
			// activeOrders and stopOrders.
			foreach (Order activeOrder in this.activeOrders.Values.Where((Order p) => p.Portfolio == portfolio).ToArray<Order>())
			{
				this.CancelOrder(activeOrder, false);
			}
			foreach (Order stopOrder in this.stopOrders.Values.Where((Order p) => p.Portfolio == portfolio).ToArray<Order>())
			{
				this.CancelOrder(stopOrder, false);
			}
		}

		public void Clear()
		{
			// Resets market data and orders but keeps workingTime, contract, security and
			// exchange.
			this.lastBid = null;
			this.lastAsk = null;
			this.lastTime = default(DateTime);
			this.bids.Clear();
			this.asks.Clear();
			this.lastTrades.Clear();
			this.activeOrders.Clear();
			this.stopOrders.Clear();
			this.ocoGroups.Clear();
		}

		bool CheckWorkingTime(Order order)
		{
			// Checks the owner's last market data time as converted by GetExchangeTime, not this
			// book's lastTime; a failed check rejects the order and raises it as Failed.
			DateTime time = this.GetExchangeTime();
			if (this.exchange.IsWorkingTime(time, true))
			{
				return true;
			}
			this.Reject(order, "Exchange is not working now");
			return false;
		}

		void RegisterOrder(Order order, bool fillAtLevelPrice)
		{
			// A repeated ExtId is not booked again; the incoming order is only reported Active,
			// with no matching.
			if (this.activeOrders.ContainsKey(order.ExtId) || this.stopOrders.ContainsKey(order.ExtId))
			{
				this.LogWarn("Ignore order with type {0} {1}. Order already exists.", new object[]
				{
					order.Type,
					order.ExtId
				});
				this.ActivateOrder(order, false);
				return;
			}
			// Limit orders need no reference price. Other orders take the best opposite level on
			// their route: the lowest ask for buys and the highest bid for sells. A stop or
			// stop-limit order with no such level is still booked and waits for trades.
			decimal? value = (order.Type == OrderTypes.Limit) ? null : this.GetBestPrice(order.Route, order.Direction);
			if (order.Type == OrderTypes.Market && value == null)
			{
				this.Reject(order, "Limit price is missing");
				return;
			}
			// The order enters the book and its OCO group before activation, and activation
			// assigns the Id and Unfilled that fills then reduce. Only after that can a fill in
			// ExecuteOrder remove it and cancel its siblings through RemoveIfDone.
			this.AddOrder(order);
			this.AddOcoOrder(order);
			this.ActivateOrder(order, true);
			this.ExecuteOrder(order, value, fillAtLevelPrice);
		}

		void CancelOrder(Order order, bool processOco)
		{
			// Removes the order under its current type and reports it Done; OCO siblings are
			// canceled only when processOco is true.
			this.RemoveOrder(order, default(OrderTypes?));
			this.MarkCanceled(order);
			if (processOco)
			{
				this.CancelOcoOrders(order);
			}
		}

		void ExpireOrder(Order order)
		{
			// Only day orders are expired at a session change; orders with any other time in
			// force stay active.
			if (order.TimeInForce != TimeInForce.Day)
			{
				return;
			}
			// The Done update is raised before removal, and OCO siblings are canceled afterwards.
			order.State = OrderStates.Done;
			this.RaiseOrder(order, null);
			this.RemoveOrder(order, default(OrderTypes?));
			this.CancelOcoOrders(order);
		}

		void MatchTrade(Trade trade)
		{
			// Collects resting orders that the trade price reaches on the trade's ECN, then fills
			// each one for its whole remaining amount at its own price.
			if (this.activeOrders.Count == 0)
			{
				return;
			}
			List<Order> list = new List<Order>();
			string key = trade.Ecn.ToEcn() ?? string.Empty;
			foreach (KeyValuePair<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> bidLevel in this.bids)
			{
				// Bids run from the highest price, so the first level below the trade price ends
				// the scan. Example: a trade at 100 reaches bid levels at 101 and 100 and stops at
				// 99.
				if (bidLevel.Key.Item1 < trade.Price)
				{
					break;
				}
				if (bidLevel.Key.Item2 == key)
				{
					// While the level still shows depth, only orders whose queue ahead is used up
					// (AmountBefore at or below zero) fill; without depth, every order there
					// fills.
					list.AddRange((bidLevel.Value.GetDepth() == null) ? bidLevel.Value.GetOrders() : bidLevel.Value.GetOrders().Where((Order p) => p.AmountBefore <= 0m));
				}
			}
			foreach (KeyValuePair<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> askLevel in this.asks)
			{
				// Asks run from the lowest price, so the first level above the trade price ends
				// the scan.
				if (askLevel.Key.Item1 > trade.Price)
				{
					break;
				}
				if (askLevel.Key.Item2 == key)
				{
					list.AddRange((askLevel.Value.GetDepth() == null) ? askLevel.Value.GetOrders() : askLevel.Value.GetOrders().Where((Order p) => p.AmountBefore <= 0m));
				}
			}
			// Orders are collected first because RemoveIfDone removes them from the level lists
			// being scanned.
			foreach (Order order in list)
			{
				this.Fill(order, order.Price, order.Unfilled);
				this.RemoveIfDone(order);
			}
		}

		void CheckStopOrders()
		{
			// ToArray is needed because triggered orders may leave stopOrders inside the loop.
			foreach (Order order in this.stopOrders.Values.ToArray<Order>())
			{
				// The route picks which ECN's last trade drives the trigger; an order with no
				// trade on its route yet is skipped.
				string key = order.Route ?? string.Empty;
				Trade trade = this.lastTrades.TryGetValue(key);
				if (trade != null)
				{
					OrderTypes type = order.Type;
					if (type != OrderTypes.Stop)
					{
						if (type != OrderTypes.StopLimit)
						{
							throw new ArgumentOutOfRangeException();
						}
						this.TriggerStopLimit(order, trade.Price);
					}
					else
					{
						this.TriggerStop(order, trade.Price);
					}
					this.RemoveIfDone(order);
				}
			}
		}

		void ExecuteOrder(Order order, decimal? price, bool fillAtLevelPrice)
		{
			// fillAtLevelPrice matters only for limit orders, since market orders always fill at
			// level price. price is the best opposite level from RegisterOrder; a stop order
			// without one stays booked until CheckStopOrders fires it on a trade.
			switch (order.Type)
			{
			case OrderTypes.Limit:
				this.MatchOrder(order, fillAtLevelPrice);
				break;
			case OrderTypes.Market:
				this.MatchOrder(order, true);
				break;
			case OrderTypes.Stop:
				if (price == null)
				{
					break;
				}
				this.TriggerStop(order, price.Value);
				break;
			case OrderTypes.StopLimit:
				if (price == null)
				{
					break;
				}
				this.TriggerStopLimit(order, price.Value);
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
			this.RemoveIfDone(order);
		}

		void MatchOrder(Order order, bool fillAtLevelPrice)
		{
			// Walks the opposite side from its best price. Levels with no displayed depth hold
			// only simulated orders and are skipped. The fill price is the level price, or the
			// order's own price when fillAtLevelPrice is false.
			SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> dictionary = (order.Direction == OrderDirections.Buy) ? this.asks : this.bids;
			foreach (KeyValuePair<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> keyValuePair in dictionary)
			{
				if (keyValuePair.Value.GetDepth() != null)
				{
					MarketDepth marketDepth = keyValuePair.Value.GetDepth();
					decimal price = fillAtLevelPrice ? marketDepth.Price : order.Price;
					bool levelMatches;
					// Market and Stop orders take every level. A buy limit matches while its price
					// is at or above the ask, and a sell limit while its price is at or below the
					// bid. Because levels are sorted, the first miss ends the walk.
					if (order.Type != OrderTypes.Market && order.Type != OrderTypes.Stop)
					{
						if (order.Direction != OrderDirections.Buy || order.Price < marketDepth.Price)
						{
							if (order.Direction == OrderDirections.Sell)
							{
								levelMatches = (order.Price <= marketDepth.Price);
							}
							else
							{
								levelMatches = false;
							}
						}
						else
						{
							levelMatches = true;
						}
					}
					else
					{
						levelMatches = true;
					}
					if (!levelMatches)
					{
						break;
					}
					// Each level fills up to its displayed volume. A market order on a side with
					// fewer than two levels takes its whole remaining amount from that one level:
					// Unfilled 10 against a single ask of 4 fills 10.
					decimal volume = marketDepth.Volume;
					if (order.Type == OrderTypes.Market && dictionary.Count < 2)
					{
						volume = order.Unfilled;
					}
					this.Fill(order, price, volume);
					// Not Active means the order is done or was closed by the FOK check in Fill.
					if (order.State != OrderStates.Active)
					{
						break;
					}
					if (order.Unfilled == 0m)
					{
						break;
					}
				}
			}
			// Market orders never rest: any amount left after the walk is dropped and the order is
			// reported Done.
			if (order.Type == OrderTypes.Market && order.Unfilled > 0m)
			{
				order.State = OrderStates.Done;
				this.RaiseOrder(order, null);
			}
		}

		void Fill(Order order, decimal price, decimal amount)
		{
			// FOK orders close without a trade when the amount offered is below their full
			// quantity: QuantityToFill 10 against a level volume of 6 closes the order with
			// comment FokNotFilled.
			if (order.TimeInForce == TimeInForce.FOK && order.QuantityToFill > amount)
			{
				this.LogInfo("FOK order is closed {0} due to not enough amount", new object[]
				{
					order.ExtId
				});
				order.State = OrderStates.Done;
				order.Comment = "FokNotFilled";
				this.RaiseOrder(order, null);
				return;
			}
			this.SimulateTrade(order, price, amount);
		}

		void TriggerStopLimit(Order order, decimal price)
		{
			// Fires when a buy sees a price at or above TriggerPrice, or a sell sees one at or
			// below it; every other case returns.
			if (!(order.Direction == OrderDirections.Buy && price >= order.TriggerPrice) && (order.Direction != OrderDirections.Sell || price > order.TriggerPrice))
			{
				return;
			}
			this.LogInfo("StopOrder {0} has converted to Market", new object[]
			{
				order.ExtId
			});
			// The type changes first so that AddOrder books the order as a limit in activeOrders
			// and its price level. RemoveOrder then gets StopLimit explicitly, because the order's
			// own type would now point at activeOrders instead of stopOrders.
			order.Type = OrderTypes.Limit;
			this.RaiseOrder(order, null);
			this.RemoveOrder(order, new OrderTypes?(OrderTypes.StopLimit));
			this.AddOrder(order);
			this.MatchOrder(order, true);
		}

		void TriggerStop(Order order, decimal price)
		{
			// Same trigger test as in TriggerStopLimit.
			if (!(order.Direction == OrderDirections.Buy && price >= order.TriggerPrice) && (order.Direction != OrderDirections.Sell || price > order.TriggerPrice))
			{
				return;
			}
			this.LogInfo("StopOrder {0} has converted to Limit", new object[]
			{
				order.ExtId
			});
			// The order keeps type Stop, so MatchOrder takes every level at level price. Any part
			// left unfilled stays in stopOrders and is tried again on the next trade.
			this.MatchOrder(order, true);
		}

		void SimulateTrade(Order order, decimal price, decimal amount)
		{
			this.LogInfo("Simulate trade {0} {1} {2}", new object[]
			{
				order.ExtId,
				amount,
				price
			});
			// The fill is capped by what remains: Unfilled 10 with amount 4 trades 4 and leaves 6
			// Active, while amount 15 trades 10 and sets Done.
			decimal tradedVolume = Math.Min(order.Unfilled, amount);
			order.Unfilled -= tradedVolume;
			order.Time = this.owner.GetLastUpdateTime();
			if (order.Unfilled == 0m)
			{
				order.State = OrderStates.Done;
			}
			this.LogInfo("Order has executed partially {0} {1} {2}", new object[]
			{
				order.ExtId,
				order.State,
				order.Unfilled
			});
			// The order update is raised before the own trade that belongs to it.
			this.RaiseOrder(order, null);
			MyTrade myTrade = new MyTrade();
			myTrade.Order = order;
			myTrade.Security = order.Security;
			myTrade.Portfolio = order.Portfolio;
			myTrade.AccountID = order.AccountID;
			myTrade.SecurityId = order.SecurityId;
			myTrade.OrderId = order.Id;
			// Own trades get fresh ids from the owner's shared generator; time is exchange time
			// and price is the fill price passed in.
			myTrade.Id = this.owner.GetIdGenerator().GetString();
			myTrade.Time = this.GetExchangeTime();
			myTrade.OrderDirection = order.Direction;
			myTrade.Price = price;
			myTrade.Volume = tradedVolume;
			myTrade.IsNew = true;
			this.LogInfo("MyTradeMade {0} {1} {2} {3} {4}", new object[]
			{
				myTrade.Id,
				myTrade.OrderDirection,
				myTrade.Price,
				myTrade.Volume,
				order.ExtId
			});
			this.RaiseTrade(myTrade);
		}

		void RaiseOrder(Order order, string error)
		{
			// Every order update travels as an OrderError; error is null for normal state changes
			// and holds the text for rejects.
			this.owner.RaiseEntity(new OrderError(order, error));
		}

		void ActivateOrder(Order order, bool log)
		{
			// Only an order without an id (blank or "0") gets an id, a time and a full Unfilled; a
			// re-sent order that already has an id keeps its remaining amount.
			if (string.IsNullOrWhiteSpace(order.Id) || order.Id == "0")
			{
				order.Id = this.owner.GetIdGenerator().GetString();
				order.Time = this.GetExchangeTime();
				order.Unfilled = order.QuantityToFill;
			}
			order.State = OrderStates.Active;
			if (log)
			{
				this.LogInfo("Order registered {0} {1}", new object[]
				{
					order.AccountID,
					order
				});
			}
			this.RaiseOrder(order, null);
		}

		DateTime GetExchangeTime()
		{
			// Based on the owner's market data clock, not the wall clock, and converted to local
			// time only when the exchange sets ConvertTradeTimeToLocal.
			DateTime dateTime = this.owner.GetLastUpdateTime();
			if (this.exchange.ConvertTradeTimeToLocal)
			{
				dateTime = this.exchange.ToLocalTime(dateTime);
			}
			return dateTime;
		}

		void MarkCanceled(Order order)
		{
			order.Time = this.owner.GetLastUpdateTime();
			order.State = OrderStates.Done;
			this.LogInfo("Order canceled {0} {1}", new object[]
			{
				order.AccountID,
				order
			});
			this.RaiseOrder(order, null);
		}

		void RejectUnexpected(Order order, string reason)
		{
			// Used when a cancel or replace finds no order with the ExtId; like Reject, it sets
			// Failed and sends the text with the update.
			string errorText = $"AccountID:{order.UserExtId} OrderId:{order.Id} Order is unexpected {reason}";
			order.Time = this.owner.GetLastUpdateTime();
			order.State = OrderStates.Failed;
			this.LogInfo("OrderIsUnexpected {0} {1} {2}", new object[]
			{
				order.AccountID,
				order,
				errorText
			});
			this.RaiseOrder(order, errorText);
		}

		void Reject(Order order, string reason)
		{
			string errorText = $"AccountID:{order.UserExtId} OrderId:{order.Id} Order is rejected: {reason}";
			order.Time = this.owner.GetLastUpdateTime();
			order.State = OrderStates.Failed;
			this.LogInfo("OrderRejected {0} {1} {2}", new object[]
			{
				order.AccountID,
				order,
				errorText
			});
			this.RaiseOrder(order, errorText);
		}

		void RaiseTrade(MyTrade trade)
		{
			this.owner.RaiseEntity(new TradeEntity(trade));
		}

		void AddOrder(Order order)
		{
			// Only Limit, Stop and StopLimit are stored; market orders are matched once and not
			// kept.
			switch (order.Type)
			{
			case OrderTypes.Limit:
				this.activeOrders.Add(order.ExtId, order);
				Tuple<decimal, string> tuple = new Tuple<decimal, string>(order.Price, order.Route ?? string.Empty);
				PriceLevel<MarketDepth, List<Order>> level = ((order.Direction == OrderDirections.Buy) ? this.bids : this.asks).GetOrAdd<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>>(tuple, delegate (Tuple<decimal, string> p)
				{
					return new PriceLevel<MarketDepth, List<Order>>(null, new List<Order>());
				});
				// A new limit order queues behind the displayed volume at its price. With 50
				// displayed, AmountBefore starts at 50 and must reach zero through volume drops,
				// or the depth must be removed, before MatchTrade fills it.
				if (level.GetDepth() != null)
				{
					order.AmountBefore = level.GetDepth().Volume;
				}
				level.GetOrders().Add(order);
				break;
			case OrderTypes.Stop:
			case OrderTypes.StopLimit:
				this.stopOrders.Add(order.ExtId, order);
				break;
			}
		}

		void RemoveOrder(Order order, OrderTypes? type)
		{
			// An explicit type overrides order.Type, which is needed after a stop-limit has turned
			// into a limit.
			switch (type ?? order.Type)
			{
			case OrderTypes.Limit:
				this.activeOrders.Remove(order.ExtId);
				Tuple<decimal, string> tuple = new Tuple<decimal, string>(order.Price, order.Route ?? string.Empty);
				SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> sortedDictionary = (order.Direction == OrderDirections.Buy) ? this.bids : this.asks;
				PriceLevel<MarketDepth, List<Order>> level = sortedDictionary.TryGetValue(tuple);
				if (level != null)
				{
					level.GetOrders().Remove(order);
					// A level stays while it has depth or any order; the last order leaving a
					// level without depth deletes the level.
					if (level.GetDepth() == null && level.GetOrders().Count == 0)
					{
						sortedDictionary.Remove(tuple);
					}
				}
				break;
			case OrderTypes.Stop:
			case OrderTypes.StopLimit:
				this.stopOrders.Remove(order.ExtId);
				break;
			}
		}

		void RemoveIfDone(Order order)
		{
			// Only Done orders are removed, and their OCO siblings are canceled alongside.
			if (order.State != OrderStates.Done)
			{
				return;
			}
			this.RemoveOrder(order, default(OrderTypes?));
			this.CancelOcoOrders(order);
		}

		void AddOcoOrder(Order order)
		{
			if (string.IsNullOrWhiteSpace(order.OCOGroup))
			{
				return;
			}
			this.LogInfo("OcoOrderAdded {0} {1}", new object[]
			{
				order.ExtId,
				order.OCOGroup
			});
			this.ocoGroups.GetOrAdd<string, List<Order>>(order.OCOGroup, (string p) => new List<Order>()).Add(order);
		}

		void CancelOcoOrders(Order order)
		{
			if (string.IsNullOrWhiteSpace(order.OCOGroup))
			{
				return;
			}
			// Removing the group means later calls for any member find nothing, so each group is
			// processed at most once. Every member other than the given order is removed and
			// reported canceled.
			List<Order> ocoOrders = this.ocoGroups.TryGetAndRemove<string, List<Order>>(order.OCOGroup);
			this.LogInfo("ProcessOcoOrders {0} {1}", new object[]
			{
				order.OCOGroup,
				(ocoOrders != null) ? ocoOrders.Count : 0
			});
			if (ocoOrders == null)
			{
				return;
			}
			foreach (Order ocoOrder in ocoOrders.Where((Order p) => p != order))
			{
				this.LogDebug("Cancel ocoOrder {0} {1}", new object[]
				{
					ocoOrder.ExtId,
					ocoOrder.OCOGroup
				});
				this.RemoveOrder(ocoOrder, default(OrderTypes?));
				this.MarkCanceled(ocoOrder);
			}
		}

		decimal? GetBestPrice(string route, OrderDirections orderDirections)
		{
			if (route == null)
			{
				route = string.Empty;
			}
			// Buy orders look at asks from the lowest price and sell orders at bids from the
			// highest. The first level on the route with displayed depth gives the price; levels
			// holding only simulated orders don't count, and null means none was found.
			SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> sortedDictionary = (orderDirections == OrderDirections.Buy) ? this.asks : this.bids;
			using (SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>>.Enumerator enumerator = sortedDictionary.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> keyValuePair = enumerator.Current;
					if (keyValuePair.Key.Item2 == route && keyValuePair.Value.GetDepth() != null)
					{
						return new decimal?(keyValuePair.Value.GetDepth().Price);
					}
				}
			}
			return default(decimal?);
		}

		static void RemoveDepth(SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> levels, Tuple<decimal, string> key, PriceLevel<MarketDepth, List<Order>> level)
		{
			// A level with resting orders is kept: its displayed volume is subtracted from each
			// order's AmountBefore and the depth is cleared. Example: AmountBefore 30 with 50
			// displayed becomes -20. A level with orders but no depth is left as is, and a level
			// with no orders is deleted.
			if (level.GetOrders().Count > 0)
			{
				if (level.GetDepth() == null)
				{
					return;
				}
				foreach (Order order in level.GetOrders())
				{
					order.AmountBefore -= level.GetDepth().Volume;
				}
				level.SetDepth(null);
				return;
			}
			levels.Remove(key);
		}

		static void RemoveDepth(SortedDictionary<Tuple<decimal, string>, PriceLevel<MarketDepth, List<Order>>> levels, decimal price, string ecn)
		{
			// Looks the level up by price and ECN string and applies the other overload only if it
			// exists.
			Tuple<decimal, string> key = new Tuple<decimal, string>(price, ecn);
			PriceLevel<MarketDepth, List<Order>> level = levels.TryGetValue(key);
			if (level != null)
			{
				InstrumentBook.RemoveDepth(levels, key, level);
			}
		}
	}

	/// <summary>
	/// Orders level keys by price, ascending for asks or descending for bids, with ties split by
	/// ordinal comparison of the ECN string. Bids therefore sort as (101,"A"), (100,"A"),
	/// (100,"B").
	/// </summary>
	sealed class PriceKeyComparer : IComparer<Tuple<decimal, string>>
	{
		static readonly PriceKeyComparer ascending;
		static readonly PriceKeyComparer descending;
		readonly bool isAscending;

		static PriceKeyComparer()
		{
			// Two shared instances, one per direction, handed out by GetAscending and
			// GetDescending.
			ascending = new PriceKeyComparer(true);
			descending = new PriceKeyComparer(false);
		}

		PriceKeyComparer(bool isAscending)
		{
			this.isAscending = isAscending;
		}

		public static PriceKeyComparer GetAscending()
		{
			return ascending;
		}

		public static PriceKeyComparer GetDescending()
		{
			return descending;
		}

		public int Compare(Tuple<decimal, string> x, Tuple<decimal, string> y)
		{
			int priceOrder = this.isAscending ? x.Item1.CompareTo(y.Item1) : y.Item1.CompareTo(x.Item1);
			if (priceOrder == 0)
			{
				return string.Compare(x.Item2, y.Item2, StringComparison.Ordinal);
			}
			return priceOrder;
		}
	}
}
