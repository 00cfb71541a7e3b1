/*
 * Drives the SmartCOM connector through the same path the platform takes: settings build the
 * connector and apply themselves, and Connect runs against the local SmartCOM3Lib and its symbols
 * file. Every test starts from Connected, which waits for the Connected event and then polls until
 * instruments and account balances have arrived, so later lookups by code or board find exactly
 * one match. Asynchronous events are gathered in thread-safe collections and checked with
 * WaitUntil or TryTake, each bounded by Wait. Each test ends with Disconnect.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using BRARIVIA.SmartCOM;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.SmartCOM;

/// <summary>
/// The SmartCOM connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves (127.0.0.1), then Connect, against the SmartCOM3Lib stand-in and the instruments of its symbols file.
/// </summary>
public sealed class SmartCOMConnectorTests
{
	/// <summary>
	/// One bound for every wait in the class: the Connected event, each WaitUntil poll and each
	/// TryTake. Raising it only slows failing runs, not passing ones.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// The default password is one the server accepts, and a null password is how the last test
	/// gets a refused login. Connect is left to the caller so that a test can subscribe to events
	/// before anything is reported.
	/// </summary>
	private static IDataFeedConnector Create(string password = "secret")
	{
		var settings = new SimpleSmartCOMConnectorSettings { IsMarketDataEnabled = true, EndPoint = "127.0.0.1:8443", Login = "trader", Password = password };
		var connector = settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		return connector;
	}

	/// <summary>
	/// Connected is raised before instruments and balances arrive. Polling until there are three
	/// securities and three portfolios with a balance keeps the later Single lookups from failing
	/// on a half-loaded connector.
	/// </summary>
	private static IDataFeedConnector Connected()
	{
		var connector = Create();
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		WaitUntil(() => connector.Securities.Count() == 3 && connector.Portfolios.Count(p => p.Balance != null) == 3);
		return connector;
	}

	/// <summary>
	/// The condition is checked before the deadline, so a condition that is already true returns at
	/// once. A timeout fails the test with "timed out" instead of returning, and the loop polls
	/// every 10 ms.
	/// </summary>
	private static void WaitUntil(Func<bool> condition)
	{
		var end = DateTime.UtcNow + Wait;
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			Thread.Sleep(10);
		}
	}

	/// <summary>
	/// The account is the one whose DepoName equals the security's Exchange, so an order's account
	/// follows its security's board. Single throws unless exactly one such account is known, which
	/// is what Connected waits for.
	/// </summary>
	private static Order NewOrder(IDataFeedConnector connector, string code, OrderDirections direction, decimal quantity, decimal price)
	{
		var security = connector.Securities.Single(s => s.Code == code);
		return new Order
		{
			Security = security,
			Portfolio = connector.Portfolios.Single(p => p.DepoName == security.Exchange),
			Direction = direction,
			Type = OrderTypes.Limit,
			QuantityToFill = quantity,
			Price = price,
		};
	}

	[Fact]
	public void Connect_reports_connected_and_an_account_per_market()
	{
		var connector = Connected();

		// OrderBy makes the check independent of the order in which the accounts are reported.
		Assert.Equal(new[] { "trader-MICEX_SHR", "trader-RI", "trader-RTS_FUT" }, connector.Portfolios.Select(p => p.AccountID).OrderBy(a => a));
		Assert.All(connector.Portfolios, p => Assert.Equal((0m, Currencies.RUB), (p.Balance, p.Currency)));
		connector.Disconnect();
	}

	[Fact]
	public void Symbols_become_securities_without_the_wrong_and_the_index_ones_and_a_search_finds_among_them()
	{
		var connector = Connected();
		var results = new BlockingCollection<(Exception Error, Security[] Found)>();
		connector.SearchSecuritiesResult += (_, e, s) => results.Add((e, s.ToArray()));

		var rts = connector.Securities.Single(s => s.Code == "RIZ6");
		// Three codes remain out of the symbols file; the wrong entries and the index entries do
		// not become securities.
		Assert.Equal(new[] { "RIZ6", "SBER", "SiZ6" }, connector.Securities.Select(s => s.Code).OrderBy(c => c));
		Assert.Equal(("RTS-12.26_FT", "RTS_FUT", 10m, 13.5m, 1m), (rts.ConnectorId, rts.Exchange, rts.TickSize, rts.TickCost, rts.LotSize));

		// The answer comes through SearchSecuritiesResult and not as a return value, hence the
		// blocking collection and TryTake.
		connector.SearchSecurities(new SecurityFilter { Code = "SBER" });
		Assert.True(results.TryTake(out var found, Wait));
		Assert.Null(found.Error);
		Assert.Equal("SBER", Assert.Single(found.Found).Code);

		// An unknown code is answered with an empty list plus an error carrying the server's
		// message, not with an exception from SearchSecurities.
		connector.SearchSecurities(new SecurityFilter { Code = "GAZP" });
		Assert.True(results.TryTake(out var none, Wait));
		Assert.Empty(none.Found);
		Assert.Equal("No data found", none.Error.Message);
		connector.Disconnect();
	}

	[Fact]
	public void An_order_is_registered_followed_and_cancelled()
	{
		var connector = Connected();
		var order = NewOrder(connector, "SBER", OrderDirections.Sell, 20, 300.5m);

		connector.RegisterOrder(order);
		WaitUntil(() => order.State == OrderStates.Active);
		// This is the first order of a fresh connection, so its Id is "1". Nothing is filled, so
		// all 20 stay unfilled.
		Assert.Equal((20m, "1"), (order.Unfilled, order.Id));
		Assert.InRange(order.ExtId, 1, int.MaxValue);

		// Cancelling leaves Unfilled at 20 because there was never a fill; only the state moves to
		// Done.
		connector.CancelOrder(order);
		WaitUntil(() => order.State == OrderStates.Done);
		Assert.Equal(20m, order.Unfilled);
		connector.Disconnect();
	}

	[Fact]
	public void The_book_shows_a_resting_order_and_its_fill_comes_on_the_tape_as_my_trades_and_moves_the_position_and_the_account()
	{
		var connector = Connected();
		var security = connector.Securities.Single(s => s.Code == "RIZ6");
		var trades = new ConcurrentQueue<Trade>();
		var depth = new ConcurrentQueue<MarketDepth>();
		var volumes = new ConcurrentQueue<decimal>();
		var balances = new ConcurrentQueue<decimal?>();
		connector.NewTrades += ts => { foreach (var t in ts) trades.Enqueue(t); };
		connector.MarketDepthsUpdate += ds => { foreach (var d in ds) depth.Enqueue(d); };
		connector.NewPositions += ps => { foreach (var p in ps) volumes.Enqueue(p.Volume); };
		connector.PositionsChanged += ps => { foreach (var p in ps) volumes.Enqueue(p.Volume); };
		connector.PortfoliosChanged += ps => { foreach (var p in ps.Where(p => p.AccountID == "trader-RTS_FUT")) balances.Enqueue(p.Balance); };
		// The handlers are attached and the subscription is made before either order goes out, so
		// the book update for the buy and the tape trade from the fill are both caught.
		connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		var buy = NewOrder(connector, "RIZ6", OrderDirections.Buy, 3, 100000);
		connector.RegisterOrder(buy);
		// The test waits until the buy rests in the book at 100000 for 3 before it sends the sell.
		// The sell then meets a resting order instead of arriving first.
		WaitUntil(() => depth.Any(d => d.Security == security && d.Type == MarketDataType.Bid && d.Price == 100000m && d.Volume == 3m));
		// A sell of 1 at 99990 crosses the 100000 bid and fills at the resting price, 100000.
		connector.RegisterOrder(NewOrder(connector, "RIZ6", OrderDirections.Sell, 1, 99990));

		// Both sides share one account, so the fill gives one tape trade, two own trades and a
		// position that goes to 1 and back to 0. The balance passes through -100000 and returns to
		// 0.
		WaitUntil(() => trades.Count == 1 && connector.MyTrades.Count() == 2 && volumes.Contains(1m) && volumes.Last() == 0m && balances.LastOrDefault() == 0m);
		Assert.Contains(-100000m, balances);
		Assert.All(connector.MyTrades, t => Assert.Equal((100000m, 1m), (t.Price, t.Volume)));
		var trade = Assert.Single(trades);
		Assert.Equal((security, 100000m, 1m, TradeDirection.Sell), (trade.Security, trade.Price, trade.Volume, trade.OrderDirection));
		// The buy took 1 of its 3, so it stays Active with 2 unfilled.
		Assert.Equal((OrderStates.Active, 2m), (buy.State, buy.Unfilled));
		connector.Disconnect();
	}

	[Fact]
	public void A_stock_position_reported_in_pieces_comes_in_lots()
	{
		var connector = Connected();
		var volumes = new ConcurrentQueue<decimal>();
		connector.NewPositions += ps => { foreach (var p in ps) volumes.Enqueue(p.Volume); };
		connector.PositionsChanged += ps => { foreach (var p in ps) volumes.Enqueue(p.Volume); };

		// the two orders cross; the stand-in's position records carry 20 and then 0, counted as pieces of SBER (lot 10)
		connector.RegisterOrder(NewOrder(connector, "SBER", OrderDirections.Buy, 20, 300));
		// Both orders go to the same SBER account at 300, so the position rises and then returns
		// to flat.
		connector.RegisterOrder(NewOrder(connector, "SBER", OrderDirections.Sell, 20, 300));

		// The test waits for exactly two volume reports, so the assert sees the whole sequence: 20
		// and 0 pieces divided by the lot of 10 give 2 and 0.
		WaitUntil(() => volumes.Count == 2);
		Assert.Equal(new[] { 2m, 0m }, volumes);
		connector.Disconnect();
	}

	[Fact]
	public void An_order_outside_the_price_limits_fails_and_a_refused_login_is_an_error()
	{
		var connector = Connected();
		var failed = new BlockingCollection<string>();
		connector.OrdersRegisterFailed += (m, _) => failed.Add(m);
		// A price of 150000 lies above the 120000 upper limit, so the server refuses it.
		var order = NewOrder(connector, "RIZ6", OrderDirections.Buy, 1, 150000);

		connector.RegisterOrder(order);
		Assert.True(failed.TryTake(out var message, Wait));
		Assert.Equal("Price 150000 is outside the limits 90000..120000", message);
		Assert.Equal(OrderStates.Failed, order.State);
		connector.Disconnect();

		// A refused login is reported through the Error event and not thrown from Connect;
		// IsConnected stays false afterwards.
		var refused = Create(password: null);
		var errors = new BlockingCollection<Exception>();
		refused.Error += errors.Add;
		refused.Connect();
		Assert.True(errors.TryTake(out var error, Wait));
		Assert.Equal("Wrong login or password", error.Message);
		Assert.False(refused.IsConnected);
		refused.Disconnect();
	}
}
