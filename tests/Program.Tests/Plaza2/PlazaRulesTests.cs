/*
 * Unit tests for the pieces the Plaza2 connector builds its books and expiries from:
 * DepthAggregator for the aggregated stream, MarketDepthCache for the order log, and
 * TradingExtensions.GetNearExpiry. Each test feeds records straight into one of them and collects
 * what their listeners receive as "Type Price Volume" strings made by Text.
 */
extern alias plaza2;

using System;
using System.Collections.Generic;
using System.Linq;
using plaza2::BRARIVIA.Plaza2;
using plaza2::BRARIVIA.Plaza2.Schemas;
using plaza2::BRARIVIA.Plaza2.Schemas.FORTS;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.Plaza2;

/// <summary>The rules the Plaza2 connector's jobs rest on: its books from the aggregated stream and the order log.</summary>
public sealed class PlazaRulesTests
{
	private static string Text(MarketDepth d) => FormattableString.Invariant($"{d.Type} {d.Price} {d.Volume}");

	[Fact]
	public void The_aggregated_book_sends_a_moved_level_as_a_removal_then_the_new_level_and_nothing_unsubscribed()
	{
		var aggregator = new plaza2::DepthAggregator();
		var sent = new List<(string Code, string[] Levels)>();
		aggregator.AddUpdateHandler((code, depths) => sent.Add((code, depths.Select(Text).ToArray())));
		// These updates come before any subscription; sent.Clear drops whatever their flush
		// produced, so the list is empty when 101 is subscribed.
		aggregator.ApplyUpdate("101", 1, 0, 1, DateTime.Now, 100490, 5, MarketDataType.Bid);
		aggregator.ApplyUpdate("102", 7, 0, 1, DateTime.Now, 92000, 1, MarketDataType.Ask);
		aggregator.FlushChanges();
		sent.Clear();
		// Subscribing to 101 sends its current level as the first entry, Bid 100490 5.
		aggregator.Subscribe("101");
		aggregator.ClearChangedSymbols();

		// The same entry for 101 comes back at a new price, so the old price goes out with volume
		// 0 before the new level; 102 is not subscribed and gets an entry with no levels.
		aggregator.ApplyUpdate("101", 1, 0, 2, DateTime.Now, 100480, 4, MarketDataType.Bid);
		aggregator.ApplyUpdate("102", 7, 0, 2, DateTime.Now, 92001, 1, MarketDataType.Ask);
		aggregator.FlushChanges();

		Assert.Equal(new[] { "Bid 100490 5" }, sent[0].Levels);
		Assert.Equal(new[] { "Bid 100490 0", "Bid 100480 4" }, sent.Single(s => s.Code == "101" && s != sent[0]).Levels);
		Assert.Empty(sent.Single(s => s.Code == "102").Levels);
	}

	[Fact]
	public void The_aggregated_book_sends_the_entries_below_a_cleared_revision_with_zero_volume()
	{
		var aggregator = new plaza2::DepthAggregator();
		var sent = new List<string[]>();
		aggregator.AddUpdateHandler((_, depths) => sent.Add(depths.Select(Text).ToArray()));
		aggregator.Subscribe("101");
		aggregator.ApplyUpdate("101", 1, 0, 1, DateTime.Now, 100490, 5, MarketDataType.Bid);
		aggregator.ApplyUpdate("101", 2, 0, 2, DateTime.Now, 100500, 3, MarketDataType.Ask);
		aggregator.FlushChanges();
		aggregator.ClearChangedSymbols();

		// Only the bid was applied with revision 1, which is below 2, so it alone is sent with
		// volume 0; the ask applied with revision 2 stays.
		aggregator.RemoveLevelsBelow(2);
		aggregator.FlushChanges();

		Assert.Equal(new[] { "Bid 100490 0" }, sent.Last());
	}

	/// <summary>
	/// Builds one order-log row for isin 101 in session 6001 whose replica id and revision equal
	/// the order id and whose trade id is 9000 plus the order id, so order 1's fill trades as 9001.
	/// </summary>
	private static Message OrderLogRecord(long orderId, decimal price, long volume, long balance, byte action, long status, byte direction = 1) => new(new FortsOrdLogTable())
	{
		[Scheme.ReplId] = orderId, [Scheme.ReplRev] = orderId, [Scheme.ReplAct] = 0L,
		[FortsBaseOrdTable.Session] = 6001, [FortsBaseOrdTable.IsinId] = 101, [FortsBaseOrdTable.OrderId] = orderId,
		[FortsBaseOrdTable.Time] = new DateTime(2026, 12, 13, 12, 0, 0), [FortsBaseOrdTable.Direction] = direction,
		[FortsBaseOrdTable.Price] = price, [FortsBaseOrdTable.Volume] = volume, [FortsBaseOrdTable.Balance] = balance,
		[FortsBaseOrdTable.Action] = action, [FortsBaseOrdTable.Status] = status,
		[FortsBaseOrdTable.TradeId] = 9000 + orderId, [FortsBaseOrdTable.TradePrice] = price,
	};

	[Fact]
	public void The_order_log_book_sums_a_price_sends_it_at_the_transactions_end_and_takes_fills_as_trades()
	{
		var cache = new plaza2::MarketDepthCache();
		var security = new Security { Code = "RIH7" };
		var books = new List<string[]>();
		var trades = new List<Trade>();
		cache.AddDepthListener((_, depths) => books.Add(depths.Select(Text).ToArray()));
		cache.AddTradeListener(trades.Add);
		cache.PublishSnapshot(security);

		// Orders 1 and 2 add 5 and 3 at the same bid price, and the book is first sent after the
		// second record, as a single level of 8.
		cache.ProcessOrderUpdate(security, OrderLogRecord(1, 100490, 5, 5, 1, 0));
		cache.ProcessOrderUpdate(security, OrderLogRecord(2, 100490, 3, 3, 1, 4096));
		// Order 1's balance drops to 0, so its level falls to 3 and its volume of 5 is taken as
		// trade 9001 at 100490, a buy for direction 1.
		cache.ProcessOrderUpdate(security, OrderLogRecord(1, 100490, 5, 0, 2, 4096));
		// A system-internal record (status bit 4) changes nothing.
		cache.ProcessOrderUpdate(security, OrderLogRecord(3, 100490, 9, 9, 1, 4 | 4096));

		Assert.Equal(new[] { new[] { "Bid 100490 8" }, new[] { "Bid 100490 3" } }, books);
		Assert.Equal((9001L, 100490m, 5m, TradeDirection.Buy), (trades.Single().Id, trades.Single().Price, trades.Single().Volume, trades.Single().OrderDirection));
	}

	[Fact]
	public void The_order_log_book_keeps_the_side_a_price_moved_to()
	{
		var cache = new plaza2::MarketDepthCache();
		var security = new Security { Code = "RIH7" };
		var books = new List<string[]>();
		cache.AddDepthListener((_, depths) => books.Add(depths.Select(Text).ToArray()));
		cache.PublishSnapshot(security);

		// Order 1 adds a bid of 5 and is then removed; order 2 puts 3 at the same price on the ask
		// side, so the update clears the bid and adds the ask, and the next snapshot holds only
		// the ask.
		cache.ProcessOrderUpdate(security, OrderLogRecord(1, 100490, 5, 5, 1, 4096));
		cache.ProcessOrderUpdate(security, OrderLogRecord(1, 100490, 5, 0, 0, 0));
		cache.ProcessOrderUpdate(security, OrderLogRecord(2, 100490, 3, 3, 1, 4096, direction: 2));
		cache.PublishSnapshot(security);

		Assert.Equal(new[] { new[] { "Bid 100490 5" }, new[] { "Bid 100490 0", "Ask 100490 3" }, new[] { "Ask 100490 3" } }, books);
	}

	[Fact]
	public void An_orders_expiry_is_kept_only_within_thirty_days_and_never_in_the_past()
	{
		Message Expiring(DateTime date) => new(new FortsOrdersTable()) { [FortsOrdersTable.ExpiryDate] = date };

		// A date three days in the past is raised to today, a date thirty days ahead is kept, and
		// a date thirty-one days ahead gives null.
		Assert.Equal(DateTime.Today, TradingExtensions.GetNearExpiry(Expiring(DateTime.Today.AddDays(-3)), FortsOrdersTable.ExpiryDate));
		Assert.Equal(DateTime.Today.AddDays(30), TradingExtensions.GetNearExpiry(Expiring(DateTime.Today.AddDays(30)), FortsOrdersTable.ExpiryDate));
		Assert.Null(TradingExtensions.GetNearExpiry(Expiring(DateTime.Today.AddDays(31)), FortsOrdersTable.ExpiryDate));
	}
}
