/*
 * Feeds hand-built events straight into the dxFeed connector's helpers, with no connection. Order
 * batches and single orders become depth levels, quotes and prints become a replay order, a
 * trading-hours string becomes working times, and a CSV candle download becomes candle events. The
 * three private records implement just enough of each event interface. Their fixed values
 * (composite scope, size 1, one fixed time) keep each fact to the fields it checks. The last fact
 * covers the input each helper refuses and which exception it throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.DxFeed;
using BRARIVIA.DxFeed.Schedule;
using com.dxfeed.api.data;
using com.dxfeed.api.events;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.DxFeed;

/// <summary>
/// The rules the dxFeed connector's jobs rest on: order events into depth levels (netted per price, held back while
/// a snapshot or transaction is open), quotes replayed around the trades that match them, the trading-hours
/// schedule into working times, the candle download's columns, and its error paths.
/// </summary>
public sealed class DxFeedRulesTests
{
	/// <summary>
	/// Scope defaults to Composite. Only one fact changes it, showing that an Order-scope event
	/// gives no depth.
	/// </summary>
	private sealed record Order(string EventSymbol, long Index, Side Side, double Price, double Size, EventFlag EventFlags = 0, Scope Scope = Scope.Composite) : IDxOrder
	{
		object IDxEventType.EventSymbol => EventSymbol;

		/// <summary>
		/// One fixed UTC time, shared by every order.
		/// </summary>
		public DateTime Time => new DateTime(2026, 12, 11, 15, 0, 0, DateTimeKind.Utc);
	}

	private sealed record Quote(string EventSymbol, double BidPrice, double AskPrice) : IDxQuote
	{
		object IDxEventType.EventSymbol => EventSymbol;
		public Scope Scope => Scope.Composite;
		public DateTime BidTime => default;
		public double BidSize => 1;
		public DateTime AskTime => default;
		public double AskSize => 1;
	}

	/// <summary>
	/// A print whose price is its ask. Its bid and ask pair is what the history matches against a
	/// stored quote.
	/// </summary>
	private sealed record Print(string EventSymbol, double BidPrice, double AskPrice) : IDxTimeAndSale
	{
		object IDxEventType.EventSymbol => EventSymbol;
		public Scope Scope => Scope.Composite;
		public EventFlag EventFlags => 0;
		public long Index => 1;
		public DateTime Time => default;
		public double Price => AskPrice;
		public double Size => 1;
		public string ExchangeSaleConditions => string.Empty;
		public Side AggressorSide => Side.Buy;
		public bool IsValidTick => true;
	}

	private static readonly Security Ibm = new Security { Code = "IBM", Exchange = "NASDAQ", Type = SecType.Stock };

	private static string[] Text(IEnumerable<MarketDepth> levels) => levels.Select(l => $"{l.Type} {l.Volume}@{l.Price}").ToArray();

	private static OrderSnapshotMessage Batch(bool complete, params IDxOrder[] orders)
	{
		var message = new OrderSnapshotMessage();
		message.SetSymbol("IBM");
		message.SetOrders(orders);
		message.SetComplete(complete);
		return message;
	}

	[Fact]
	public void Order_batches_net_buy_and_sell_at_a_price_a_removal_frees_the_level_and_a_complete_batch_clears_the_book()
	{
		var depth = new MarketDepthProvider();

		// Trace: a buy of 5 and a sell of 3 at 100 net to a bid of 2.
		var first = depth.GetDepthFromOrderBatch(Batch(true, new Order("IBM", 1, Side.Buy, 100, 5), new Order("IBM", 2, Side.Sell, 100, 3)));
		// Removing the sell by its index 2 leaves the buy alone, a bid of 5.
		var removal = depth.GetDepthFromOrderBatch(Batch(false, new Order("IBM", 2, Side.Sell, 100, 3, EventFlag.RemoveEvent)));
		// A complete batch replaces the book: the old level at 100 goes to 0, and the new sell of
		// 1 at 101 is an ask.
		var complete = depth.GetDepthFromOrderBatch(Batch(true, new Order("IBM", 7, Side.Sell, 101, 1)));

		Assert.Equal(new[] { "Bid 2@100" }, Text(first));
		Assert.Equal(new[] { "Bid 5@100" }, Text(removal));
		Assert.Equal(new[] { "Bid 0@100", "Ask 1@101" }, Text(complete));
	}

	[Fact]
	public void Single_orders_wait_out_their_snapshot_and_transaction_and_then_come_out_together()
	{
		var depth = new MarketDepthProvider();

		// Orders between SnapshotBegin and SnapshotEnd are held back, and the end releases both at
		// once.
		var begun = depth.GetDepthForOrder(Ibm, new Order("IBM", 1, Side.Buy, 100, 5, EventFlag.SnapshotBegin));
		var snapshot = depth.GetDepthForOrder(Ibm, new Order("IBM", 2, Side.Sell, 101, 3, EventFlag.SnapshotEnd));
		// TxPending holds the removal until a later event without the flag commits it.
		var pending = depth.GetDepthForOrder(Ibm, new Order("IBM", 1, Side.Buy, 100, 5, EventFlag.RemoveEvent | EventFlag.TxPending));
		var committed = depth.GetDepthForOrder(Ibm, new Order("IBM", 3, Side.Buy, 100.5, 2));
		var otherScope = depth.GetDepthForOrder(Ibm, new Order("IBM", 4, Side.Buy, 99, 9, 0, Scope.Order));

		Assert.Empty(begun);
		Assert.Equal(new[] { "Bid 5@100", "Ask 3@101" }, Text(snapshot));
		Assert.Empty(pending);
		// The commit brings out the held removal (a bid of 0 at 100) together with the new order.
		// Their order is not fixed, hence the sort.
		Assert.Equal(new[] { "Bid 0@100", "Bid 2@100.5" }, Text(committed).OrderBy(t => t));
		// An Order-scope event yields no levels.
		Assert.Empty(otherScope);
	}

	[Fact]
	public void A_trade_made_against_an_older_quote_is_told_with_that_quote_before_it_and_the_latest_after_it()
	{
		var history = new QuoteHistory();
		Quote older = new("ESZ6", 10, 11), middle = new("ESZ6", 10.5, 11.5), latest = new("ESZ6", 11, 12);
		foreach (var quote in new[] { older, middle, latest })
			history.Add(quote);
		var late = new Print("ESZ6", 10, 11);
		var current = new Print("ESZ6", 11, 12);

		// The late print matches the older quote, so that quote is replayed before it and the
		// latest after it; the middle quote is skipped.
		Assert.Equal(new IDxMarketEvent[] { older, late, latest }, history.EnumerateMarketEvents("ESZ6", new[] { late }));
		// A print that matches the latest quote comes out alone.
		Assert.Equal(new IDxMarketEvent[] { current }, history.EnumerateMarketEvents("ESZ6", new[] { current }));
	}

	[Fact]
	public void Trading_hours_give_the_time_zone_and_a_working_time_per_trading_day_starting_the_day_before()
	{
		var parser = new ScheduleParser(Directory.CreateTempSubdirectory("dxfeed").FullName);

		var hours = parser.Parse("CME_FUT(Hours:x=0;name=CME Futures;tz=America/Chicago;td=12345;0=p-17000830r08301500a15001600)");
		var times = hours.ToWorkingTimes().ToArray();

		// The parse gives the name, the time zone, and a regular session of 08:30 to 15:00 on the
		// first day.
		Assert.Equal(("CME Futures", "America/Chicago"), (hours.Name, hours.TimezoneName));
		Assert.Equal((new TimeSpan(8, 30, 0), new TimeSpan(15, 0, 0)), (hours.Schedule[0].AggregatedRegularSession.Start.Time, hours.Schedule[0].AggregatedRegularSession.End.Time));
		Assert.Equal(5, times.Length);
		// The first working time starts the day before its trading day, on Sunday at 17:00, and
		// runs to Monday at 16:00.
		Assert.Equal((DayOfWeek.Sunday, new TimeSpan(17, 0, 0), DayOfWeek.Monday, new TimeSpan(16, 0, 0)), (times[0].StartDay, times[0].StartTime, times[0].EndDay, times[0].EndTime));
	}

	[Fact]
	public void The_candle_download_is_read_by_its_column_names_up_to_the_first_candle_that_never_opened()
	{
		// Column names are taken from this header row.
		var header = "1062881431,1062881413,1062881397,1062881377,1062881388,1062881371,1062881345,1062881357,1062881342,1062881326,1062881310";
		// Three rows: an open candle, a row of all zeros, then another candle. Reading stops at
		// the zero row, so only the first candle comes out.
		var csv = header + "\nESZ6,1062882192,3,10,12,9,11,6,2,3,0\nESZ6,1062882192,0,0,0,0,0,0,0,0,0\nESZ6,1062882192,1,11,11,11,11,1,1,0,0\n";
		var request = new OuterCandlesRequest(DateTime.UtcNow.AddDays(-1), Ibm, 0, CandleTypes.TimeFrame, 1, 1);

		var candles = new CandleCsvReader(request, new MemoryStream(Encoding.UTF8.GetBytes(csv))).Select(c => (c.Open, c.Close, c.Volume, c.EventSymbol.BaseSymbol)).ToArray();

		// The first row gives open 10, close 11 and volume 6 through the header's column mapping.
		Assert.Equal(new[] { (10d, 11d, 6d, "ESZ6") }, candles);
		// A header missing its first column cannot build a candle event and throws.
		Assert.Throws<FormatException>(() => new CandleEvent(header.Split(',').Skip(1).ToArray()));
	}

	[Fact]
	public void Error_paths_a_schedule_without_hours_or_with_an_unknown_session_and_candles_the_connector_cannot_give()
	{
		var parser = new ScheduleParser(Path.GetTempPath());
		var connector = new DxFeedConnector();

		// A name with no hours part is refused.
		Assert.Throws<ArgumentOutOfRangeException>(() => parser.Parse("CME_FUT"));
		// An unknown session letter is refused.
		Assert.Throws<ArgumentOutOfRangeException>(() => new DaySessions("x08301500"));
		// Only time-frame candles are supported, so a volume request throws NotSupportedException.
		Assert.Throws<NotSupportedException>(() => connector.RequestCandles(new OuterCandlesRequest(DateTime.UtcNow, Ibm, 0, CandleTypes.Volume, 100, 1)));
		// A time-frame request on a fresh connector throws InvalidOperationException.
		Assert.Throws<InvalidOperationException>(() => connector.RequestCandles(new OuterCandlesRequest(DateTime.UtcNow, Ibm, 0, CandleTypes.TimeFrame, 1, 1)));
	}
}
