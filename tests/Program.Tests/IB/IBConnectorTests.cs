/*
 * Drives the IB connector end to end through its public events and properties. Each test builds it
 * from settings, connects, waits on events or on state updated from the connector's own threads
 * with a ten-second bound, then disconnects. Create and Connected fix the order: create, apply
 * settings, subscribe, connect. Find and NewOrder then work on a connected instance. The tests
 * cover account reporting, security search, registering and cancelling an order, a crossing fill
 * seen in depth, tape, own trades and positions, and the errors for a rejected or unknown order.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using BRARIVIA.InteractiveBrokers2;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.IB;

/// <summary>
/// The Interactive Brokers connector run as the platform (and examples/ConnectorRun) runs it: its settings create it
/// and apply themselves (127.0.0.1:7497), then Connect, against the IB API stand-in, which answers in-process.
/// </summary>
public sealed class IBConnectorTests
{
	/// <summary>
	/// One bound for every wait in the file, so an event that never comes or a condition that never
	/// holds fails the test after ten seconds instead of hanging it.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// The settings build the connector and must then be applied to it, in that order, so client
	/// id, market data and ten depth levels are set before Connect; the default client id is 7.
	/// </summary>
	private static IDataFeedConnector Create(int clientId = 7)
	{
		var settings = new IBConnectorSettings { IsMarketDataEnabled = true, ClientId = clientId, DomLevelsCount = 10 };
		var connector = settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		return connector;
	}

	private static IDataFeedConnector Connected(int clientId = 7)
	{
		var connector = Create(clientId);
		var connected = new ManualResetEventSlim();
		// The handler is attached before Connect so a Connected raised at once on another thread
		// is not missed.
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	private static Security Find(IDataFeedConnector connector, string code)
	{
		var results = new BlockingCollection<Security[]>();
		connector.SearchSecuritiesResult += (_, _, s) => results.Add(s.ToArray());
		connector.SearchSecurities(new SecurityFilter { Code = code });
		// Only the first result batch is taken, and Assert.Single then requires it to hold exactly
		// one security; the handler stays attached to the connector afterwards.
		Assert.True(results.TryTake(out var found, Wait));
		return Assert.Single(found);
	}

	private static void WaitUntil(Func<bool> condition)
	{
		var end = DateTime.UtcNow + Wait;
		while (!condition())
		{
			// The condition is checked before the deadline, so one that already holds returns
			// without sleeping; otherwise it is polled every 10 ms until it holds or ten seconds
			// pass.
			Assert.True(DateTime.UtcNow < end, "timed out");
			Thread.Sleep(10);
		}
	}

	/// <summary>
	/// Portfolios.Single throws unless exactly one portfolio has arrived, so the account must be
	/// reported before an order is built.
	/// </summary>
	private static Order NewOrder(IDataFeedConnector connector, Security security, OrderDirections direction, decimal quantity, decimal price) => new()
	{
		Security = security,
		Portfolio = connector.Portfolios.Single(),
		Direction = direction,
		Type = OrderTypes.Limit,
		QuantityToFill = quantity,
		Price = price,
	};

	[Fact]
	public void Connect_reports_connected_and_the_account_as_portfolio()
	{
		// Client id 12 is passed here, and the expected account id below is DU12.
		var connector = Connected(clientId: 12);

		// The portfolio can appear before its balance does, so the test waits for a non-null
		// balance before checking that it is zero.
		WaitUntil(() => connector.Portfolios.Any(p => p.Balance != null));
		var portfolio = Assert.Single(connector.Portfolios);
		Assert.Equal("DU12", portfolio.AccountID);
		Assert.Equal(0m, portfolio.Balance);
		connector.Disconnect();
	}

	[Fact]
	public void A_security_is_found_by_its_contract_details_and_an_empty_code_is_not()
	{
		var connector = Connected();
		var results = new BlockingCollection<(Exception Error, Security[] Found)>();
		connector.SearchSecuritiesResult += (_, e, s) => results.Add((e, s.ToArray()));

		connector.SearchSecurities(new SecurityFilter { Code = "MSFT" });
		Assert.True(results.TryTake(out var found, Wait));
		var security = Assert.Single(found.Found);
		// Digits 2 matches the two decimal places of the 0.01 tick size.
		Assert.Equal(("MSFT", "SMART", 0.01m, 2), (security.Code, security.Exchange, security.TickSize, security.Digits));

		// An empty code still raises SearchSecuritiesResult, with an empty array and the error in
		// its exception argument.
		connector.SearchSecurities(new SecurityFilter { Code = "" });
		Assert.True(results.TryTake(out var none, Wait));
		Assert.Empty(none.Found);
		Assert.Equal("No security definition has been found for the request", none.Error.Message);
		connector.Disconnect();
	}

	[Fact]
	public void An_order_is_registered_followed_and_cancelled()
	{
		var connector = Connected();
		var security = Find(connector, "AAPL");
		var order = NewOrder(connector, security, OrderDirections.Buy, 5, 150.5m);

		connector.RegisterOrder(order);
		WaitUntil(() => order.State == OrderStates.Active);
		// The expected id is "1", and with nothing filled all 5 stay unfilled.
		Assert.Equal((5m, "1"), (order.Unfilled, order.Id));

		connector.CancelOrder(order);
		WaitUntil(() => order.State == OrderStates.Done);
		// Cancelling ends the order as Done while Unfilled keeps the 5 that never traded.
		Assert.Equal(5m, order.Unfilled);
		connector.Disconnect();
	}

	[Fact]
	public void The_book_shows_a_resting_order_and_its_fill_comes_on_the_tape_as_my_trades_and_moves_the_position()
	{
		var connector = Connected();
		var security = Find(connector, "AAPL");
		var trades = new ConcurrentQueue<Trade>();
		var depth = new ConcurrentQueue<MarketDepth>();
		var volumes = new ConcurrentQueue<decimal>();
		connector.NewTrades += ts => { foreach (var t in ts) trades.Enqueue(t); };
		connector.MarketDepthsUpdate += ds => { foreach (var d in ds) depth.Enqueue(d); };
		connector.NewPositions += ps => { foreach (var p in ps) volumes.Enqueue(p.Volume); };
		connector.PositionsChanged += ps => { foreach (var p in ps) volumes.Enqueue(p.Volume); };
		// A reported balance means the account is there, which NewOrder's Single needs.
		WaitUntil(() => connector.Portfolios.Any(p => p.Balance != null));
		connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		var buy = NewOrder(connector, security, OrderDirections.Buy, 10, 100);
		connector.RegisterOrder(buy);
		// The sell is sent only after the resting buy of 10 at 100 shows as a bid, so the sell of
		// 4 at 99 crosses it.
		WaitUntil(() => depth.Any(d => d.Security == security && d.Type == MarketDataType.Bid && d.Price == 100m && d.Volume == 10m));
		connector.RegisterOrder(NewOrder(connector, security, OrderDirections.Sell, 4, 99));

		// The fill trades 4 at the resting price 100: one tape print, one own trade per side, and
		// positions reported through both events, reaching 4 on the way and ending at 0 once both
		// sides count.
		WaitUntil(() => trades.Count == 1 && connector.MyTrades.Count() == 2 && volumes.Contains(4m) && volumes.Last() == 0m);
		Assert.All(connector.MyTrades, t => Assert.Equal((100m, 4m), (t.Price, t.Volume)));
		var trade = Assert.Single(trades);
		Assert.Equal((security, 100m, 4m), (trade.Security, trade.Price, trade.Volume));
		// The buy keeps resting: 10 − 4 = 6 unfilled and still Active.
		Assert.Equal((OrderStates.Active, 6m, 10m), (buy.State, buy.Unfilled, buy.QuantityToFill));
		connector.Disconnect();
	}

	[Fact]
	public void A_rejected_order_fails_and_cancelling_an_unknown_order_is_an_error()
	{
		var connector = Connected();
		var security = Find(connector, "AAPL");
		var failed = new BlockingCollection<Order>();
		var errors = new BlockingCollection<Exception>();
		connector.OrdersRegisterFailed += (_, o) => failed.Add(o);
		connector.Error += errors.Add;
		// A quantity of zero gets the order rejected.
		var order = NewOrder(connector, security, OrderDirections.Sell, 0, 151);

		connector.RegisterOrder(order);
		Assert.True(failed.TryTake(out var failedOrder, Wait));
		Assert.Same(order, failedOrder);
		Assert.Equal(OrderStates.Failed, order.State);

		connector.CancelOrder(order);
		Assert.True(errors.TryTake(out var error, Wait));
		// The error names the order by its ExtId.
		Assert.Equal($"OrderId {order.ExtId} that needs to be cancelled is not found.", error.Message);
		connector.Disconnect();
	}
}
