/*
 * Builds per-security order books from individual order messages, summing order balances into
 * price levels and sending changed levels and new trades to registered listeners.
 * ProcessOrderUpdate always updates the book, but it records changed prices and trades only for
 * securities already passed to PublishSnapshot. Changed prices build up across messages until one
 * arrives whose status has bit 4096 set, and GenerateRows then emits them as delta rows. Listener
 * fields are swapped with compare-exchange loops, while the books themselves are plain
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRARIVIA.Plaza2.Schemas;
using BRARIVIA.Plaza2.Schemas.FORTS;

using OBVENO.DataFeedsCore;

using Utils.Common.Collections;

internal sealed class MarketDepthCache
{
	private Action<Trade>? onNewTrade;
	/// <summary>
	/// Re-reads and retries until CompareExchange finds the field unchanged since it was read, so a
	/// concurrent add or remove is never lost; adding the same callback twice makes it run twice.
	/// </summary>
	public void AddTradeListener(Action<Trade> callback)
	{
		var handler = onNewTrade;
		Action<Trade>? wasHandler;
		do
		{
			wasHandler = handler;
			var newHandler = (Action<Trade>?)Delegate.Combine(wasHandler, callback);
			handler = System.Threading.Interlocked.CompareExchange(ref onNewTrade, newHandler, wasHandler);

		} while (handler != wasHandler);
	}

	/// <summary>
	/// Uses the same retry loop as AddTradeListener; removing the last callback leaves the field
	/// null, and removing one never added leaves it unchanged.
	/// </summary>
	public void RemoveTradeListener(Action<Trade> callback)
	{
		var handler = onNewTrade;
		Action<Trade>? wasHandler;
		do
		{
			wasHandler = handler;
			var newHandler = (Action<Trade>?)Delegate.Remove(wasHandler, callback);
			handler = System.Threading.Interlocked.CompareExchange(ref onNewTrade, newHandler, wasHandler);

		} while (handler != wasHandler);
	}

	/// <summary>
	/// Receives full-book rows from PublishSnapshot and changed-price deltas from GenerateRows.
	/// </summary>
	private Action<Security, ICollection<MarketDepth>>? onReplaceDepth;
	public void AddDepthListener(Action<Security, ICollection<MarketDepth>> callback)
	{
		var handler = onReplaceDepth;
		Action<Security, ICollection<MarketDepth>>? wasHandler;
		do
		{
			wasHandler = handler;
			var newHandler = (Action<Security, ICollection<MarketDepth>>?)Delegate.Combine(wasHandler, callback);
			handler = System.Threading.Interlocked.CompareExchange(ref onReplaceDepth, newHandler, wasHandler);

		} while (handler != wasHandler);
	}

	public void RemoveDepthListener(Action<Security, ICollection<MarketDepth>> callback)
	{
		var handler = onReplaceDepth;
		Action<Security, ICollection<MarketDepth>>? wasHandler;
		do
		{
			wasHandler = handler;
			var newHandler = (Action<Security, ICollection<MarketDepth>>?)Delegate.Remove(wasHandler, callback);
			handler = System.Threading.Interlocked.CompareExchange(ref onReplaceDepth, newHandler, wasHandler);

		} while (handler != wasHandler);
	}

	private readonly Dictionary<Security, SecurityBook> rowsCounts = new();
	/// <summary>
	/// Shared by all securities and kept until ClearCaches, so a trade id seen in several order
	/// messages is reported once.
	/// </summary>
	private readonly HashSet<long> tradeIds = new();
	/// <summary>
	/// ClearCaches does not empty this set, so deltas continue after a cache reset.
	/// </summary>
	private readonly HashSet<Security> snapshotsSubscriptions = new();

	/// <summary>
	/// Subscribes before the lookup, so later updates emit deltas even when no book exists yet. For
	/// levels 100 (Bid, orders 3 and 2) and 101 (Ask, 4) it sends (Bid,100,5),(Ask,101,4) in
	/// ascending price order. Levels whose orders were all removed before subscription appear with
	/// volume 0, and an empty book sends nothing.
	/// </summary>
	public void PublishSnapshot(Security security)
	{
		snapshotsSubscriptions.Add(security);

		var rowsGroup = rowsCounts.TryGetValue(security);
		if (rowsGroup is null)
			return;

		var rows = rowsGroup
			.GetLevels()
			.Select(pair => new MarketDepth
			{
				Security = rowsGroup.GetSecurity(),
				Type = pair.Value.GetDataType(),
				Price = pair.Key,
				Volume = pair.Value.GetTotalVolume()
			})
			.ToList();

		if (rows.Count is not 0)
			onReplaceDepth?.Invoke(security, rows);
	}

	public void ProcessOrderUpdate(Security security, Message order)
	{
		// Messages with status bit 4 set are dropped before any book is touched.
		if ((order.Get<long>(FortsBaseOrdTable.Status) & 4) == 4)
			return;

		var rowsGroup = rowsCounts.GetOrAdd(security, static security => new SecurityBook(security));

		// On new session index must be reseted.
		var orderSessionId = order.Get<long>(FortsBaseOrdTable.Session);
		// A new session clears all levels; the changed-price set is kept, so a flush after the
		// reset skips prices no longer present.
		if (rowsGroup.GetSession() != orderSessionId)
		{
			rowsGroup.SetSession(orderSessionId);
			rowsGroup.GetLevels().Clear();
		}

		var orderId = order.Get<long>(FortsBaseOrdTable.OrderId);

		var action = order.Get<int>(FortsBaseOrdTable.Action);
		// Direction 1 maps to Bid and every other value maps to Ask.
		var marketDataType = order.Get<byte>(FortsBaseOrdTable.Direction) is 1 ? MarketDataType.Bid : MarketDataType.Ask;
		var orderPrice = order.Get<decimal>(FortsBaseOrdTable.Price);
		// A new level takes the side of the order that creates it, and later orders do not retype
		// it here.
		var rows = rowsGroup.GetLevels().GetOrAdd(orderPrice, _ =>
		{
			var level = new PriceLevel();
			level.SetDataType(marketDataType);
			return level;
		});

		var orderVolume = order.Get<decimal>(FortsBaseOrdTable.Balance);

		// A nonzero balance overwrites the order's volume rather than adding to it. A zero balance
		// removes the order but leaves the level, even an empty one, until a flush drops it.
		if (orderVolume != 0)
		{
			var orderRow = rows.GetOrders().GetOrAdd(orderId, _ => new OrderLevel { Price = orderPrice, Type = marketDataType });
			orderRow.SetReplId(order.Get<long>(Scheme.ReplRev));
			orderRow.Volume = orderVolume;
		}
		else
		{
			rows.GetOrders().Remove(orderId);
		}

		// Before subscription the book is kept silently, with no trades, dirty flags or changed
		// prices.
		if (!snapshotsSubscriptions.Contains(security))
			return;

		if (action == 2)
			ProcessNewTrade(security, order);

		// A side mismatch marks the level so GenerateRows takes its side from a remaining order.
		if (rows.GetDataType() != marketDataType)
			rows.SetDirty(true);

		rowsGroup.GetChangedPrices().Add(orderPrice);

		if ((order.Get<long>(FortsBaseOrdTable.Status) & 4096) != 4096)
			return;

		// No data for makret depth.
		if (rowsGroup.GetChangedPrices().Count is 0)
			return;

		GenerateRows(rowsGroup);
	}

	/// <summary>
	/// Takes price and volume from the trade fields, not from the order's price and balance.
	/// </summary>
	private void ProcessNewTrade(Security security, Message order)
	{
		var id = order.Get<long>(FortsBaseOrdTable.TradeId);
		if (tradeIds.Contains(id))
			return;

		tradeIds.Add(id);
		var trade = new Trade
		{
			Security = security,
			Id = id,
			OrderDirection = order.Get<byte>(FortsBaseOrdTable.Direction) is 1 ? TradeDirection.Buy : TradeDirection.Sell,
			Time = order.Get<DateTime>(FortsBaseOrdTable.Time),
			Price = order.Get<decimal>(FortsBaseOrdTable.TradePrice),
			Volume = order.Get<decimal>(FortsBaseOrdTable.Volume)
		};

		onNewTrade?.Invoke(trade);
	}

	/// <summary>
	/// Levels missing from the book, for example after a session reset, are skipped, so the list
	/// sent may be empty. Example: level 100 typed Bid and dirty, with remaining Ask orders
	/// totalling 3, emits (Bid,100,0) and then (Ask,100,3) and retypes the level Ask. A total of 0
	/// removes the level and emits one zero row with its stored side.
	/// </summary>
	private void GenerateRows(SecurityBook rowsGroup)
	{
		var security = rowsGroup.GetSecurity();

		var price = default(decimal);
		var rows = new List<MarketDepth>();

		var replicationVolume = default(decimal);
		var replicationType = default(MarketDataType);

		foreach (var p in rowsGroup.GetChangedPrices())
		{
			price = p;
			if (!rowsGroup.GetLevels().TryGetValue(price, out var aggregatedRow))
				continue;

			replicationVolume = aggregatedRow.GetTotalVolume();
			replicationType = aggregatedRow.IsDirty() && replicationVolume != 0
				? aggregatedRow.GetOrders().First().Value.Type
				: aggregatedRow.GetDataType();

			if (replicationVolume == 0)
				rowsGroup.GetLevels().Remove(price);

			aggregatedRow.SetDirty(false);

			if (replicationType != aggregatedRow.GetDataType())
			{
				rows.Add(new MarketDepth
				{
					Security = security,
					Type = aggregatedRow.GetDataType(),
					Price = price,
					Volume = 0,
				});
				aggregatedRow.SetDataType(replicationType);
			}

			rows.Add(new MarketDepth
			{
				Security = security,
				Type = replicationType,
				Price = price,
				Volume = replicationVolume
			});
		}

		// Emptied after the loop so the next flush covers only later changes.
		rowsGroup.GetChangedPrices().Clear();

		onReplaceDepth?.Invoke(security, rows);
	}

	/// <summary>
	/// Clear
	/// </summary>
	public void ClearCaches()
	{
		this.rowsCounts.Clear();
		this.tradeIds.Clear();
	}

	/// <summary>
	/// Holds one order, with Volume as its latest balance; the stored revision is not read here.
	/// </summary>
	private sealed class OrderLevel : MarketDepth
	{
		private long ReplRev;
		public long GetReplId() => this.ReplRev;
		public void SetReplId(long value) => this.ReplRev = value;

		public override string ToString() => $"{this.Type} {Price} {Volume}";
	}

	/// <summary>
	/// Levels are sorted by ascending price, and the changed-price set is separate from each
	/// level's dirty flag.
	/// </summary>
	private sealed class SecurityBook
	{
		private readonly Security security;
		public Security GetSecurity() => security;

		private long sessionId;
		public long GetSession() => sessionId;
		public void SetSession(long value) => sessionId = value;

		private readonly SortedDictionary<decimal, PriceLevel> rows = new();
		public SortedDictionary<decimal, PriceLevel> GetLevels() => rows;

		private readonly HashSet<decimal> dirty = new();
		public HashSet<decimal> GetChangedPrices() => dirty;

		public SecurityBook(Security security) => this.security = security;
	}

	private sealed class PriceLevel
	{
		private MarketDataType type;
		public MarketDataType GetDataType() => type;
		public void SetDataType(MarketDataType value) => this.type = value;

		private bool isDirty;
		public bool IsDirty() => isDirty;
		public void SetDirty(bool value) => isDirty = value;

		readonly Dictionary<long, OrderLevel> packet = new();
		public Dictionary<long, OrderLevel> GetOrders() => packet;

		/// <summary>
		/// Replicated Volume
		/// </summary>
		public decimal GetTotalVolume() => packet.Values.Sum(static v => v.Volume);
	}
}
