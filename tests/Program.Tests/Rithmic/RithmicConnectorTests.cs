/*
 * Each test builds a connector from its settings in a fresh temporary data folder and connects it
 * to the engine that the RAPI_INPUT variable points at. It then drives one job: the account
 * listing, a search, the market data, orders or a failed connect. The static constructor sets that
 * variable once for the whole process, before any test runs, so every connector reads the same
 * input file. The helpers wait on events or poll for state with one shared timeout, because the
 * connector raises its events on its own threads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using BRARIVIA.Rithmic;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.Rithmic;

/// <summary>
/// The Rithmic connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect, against the R API stand-in and its input (Rithmic/stand-in/rapi-input.json). The
/// connector's data folder holds a fresh connection map, so it reads that and asks no map server.
/// </summary>
public sealed class RithmicConnectorTests
{
	/// <summary>
	/// One timeout for every wait and poll in these tests, so a stuck connection fails its test
	/// instead of hanging the run.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// The variable is process-wide and is set before the first connector exists. The file is
	/// looked up under the test output folder, so it must be copied there with the build.
	/// </summary>
	static RithmicConnectorTests()
		=> Environment.SetEnvironmentVariable("RAPI_INPUT", Path.Combine(AppContext.BaseDirectory, "Rithmic", "stand-in", "rapi-input.json"));

	/// <summary>
	/// The defaults give a connector that logs in to both market data and trading. Each parameter
	/// lets a test change just one thing, such as a wrong password or an unknown time zone.
	/// </summary>
	private static IDataFeedConnector Create(string password = "run-pass", bool allowMarketData = true, bool allowTrading = true, string serverTimeZone = "Etc/GMT+5")
		=> Create(new RithmicConnectorSettings { IsMarketDataEnabled = true, Login = "run-user", Password = Secure(password), AllowMarketData = allowMarketData, AllowTrading = allowTrading, ServerTimeZone = serverTimeZone });

	/// <summary>
	/// Settings must create the connector and then apply themselves to it, in that order. A new
	/// temporary subdirectory per call keeps the connectors in different tests from sharing a data
	/// folder.
	/// </summary>
	private static IDataFeedConnector Create(BRARIVIA.Core.BaseConnectorSettings settings)
	{
		var dataPath = Directory.CreateTempSubdirectory("rithmic-").FullName;
		Directory.CreateDirectory(Path.Combine(dataPath, "maps"));
		// The file under maps holds only an empty JSON object. Its presence is what the connector
		// looks for in its data folder.
		File.WriteAllText(Path.Combine(dataPath, "maps", "Optimus1_01_Chi.json"), "{}");

		var connector = settings.CreateConnector(dataPath);
		settings.ApplySettings(connector);
		return connector;
	}

	/// <summary>
	/// Builds the SecureString one character at a time. An empty password gives an empty
	/// SecureString rather than null.
	/// </summary>
	private static System.Security.SecureString Secure(string password)
	{
		var secure = new System.Security.SecureString();
		foreach (var c in password)
			secure.AppendChar(c);
		return secure;
	}

	/// <summary>
	/// The handler is added before Connect so that a quick Connected event is not missed. The
	/// Connected event comes before the account data arrives, so the method also polls until a
	/// position and a portfolio with the input's 50000 balance have appeared.
	/// </summary>
	private static IDataFeedConnector Connected(IDataFeedConnector connector = null)
	{
		connector ??= Create();
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		WaitUntil(() => connector.Positions.Any() && connector.Portfolios.Any(p => p.Balance == 50000m));
		return connector;
	}

	/// <summary>
	/// Each call adds a new handler and never removes it. The first result taken belongs to this
	/// call's own collection. SingleOrDefault turns "none found" into null, and it throws if the
	/// search returned more than one security.
	/// </summary>
	private static Security Search(IDataFeedConnector connector, string code, out Exception error)
	{
		var results = new BlockingCollection<(Exception Error, Security[] Found)>();
		connector.SearchSecuritiesResult += (_, e, s) => results.Add((e, s.ToArray()));
		connector.SearchSecurities(new SecurityFilter { Code = code, Exchange = "CME" });
		Assert.True(results.TryTake(out var result, Wait));
		error = result.Error;
		return result.Found.SingleOrDefault();
	}

	/// <summary>
	/// Polls every 10 ms and fails with "timed out" once the shared timeout has passed. A condition
	/// that is already true returns at once without sleeping.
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

	[Fact]
	public void Connect_lists_the_account_with_its_balance_and_its_position()
	{
		var connector = Connected();

		var portfolio = connector.Portfolios.Single();
		// Comparing tuples checks all four account fields in one assert, and a failure shows every
		// value together.
		Assert.Equal(("RUN-1", "RUN-FCM", "RUN-IB", 50000m), (portfolio.AccountID, portfolio.FcmId, portfolio.IbId, portfolio.Balance));
		var position = connector.Positions.Single();
		Assert.Equal(("NQZ6@CME", 2m, 21010.25m, 310m), (position.SecurityId, position.Volume, position.AveragePrice, position.UnrealizedPnL));
		// The account's open profit is the sum of its positions'.
		Assert.Equal(310m, portfolio.OpenPnL);
		connector.Disconnect();
	}

	[Fact]
	public void A_search_builds_the_security_from_its_tick_and_reference_data_and_an_unknown_one_is_not_found()
	{
		var connector = Connected();

		// The error comes back through the search result event, not through the connector's Error
		// event.
		var es = Search(connector, "ESZ6", out var error);
		Assert.Null(error);
		// 50 a point times a 0.25 tick: 12.5 a tick.
		Assert.Equal(("ESZ6", "ESZ6@CME", 0.25m, 12.5m, new DateTime(2026, 12, 18)), (es.Code, es.SecurityId, es.TickSize, es.TickCost, es.Expiration));

		// An unknown code gives no security. The error message names both the symbol and the
		// exchange that were searched.
		Assert.Null(Search(connector, "ESH7", out error));
		Assert.Equal("Security not found. Symbol: ESH7, Exchange: CME", error.Message);
		connector.Disconnect();
	}

	[Fact]
	public void A_search_for_the_security_of_a_held_position_fills_it_in_from_the_reference_data()
	{
		var connector = Connected();

		// The position made the security first, with its bare code.
		var nq = Search(connector, "NQZ6", out var error);
		Assert.Null(error);
		// The search hands back the object the position already holds rather than a second copy.
		// That is why the position's security gains tick size, tick cost and expiry.
		Assert.Same(connector.Positions.Single().Security, nq);
		// 20 a point times a 0.25 tick: 5 a tick.
		Assert.Equal(("NQZ6", 0.25m, 5m, new DateTime(2026, 12, 18)), (nq.Code, nq.TickSize, nq.TickCost, nq.Expiration));
		connector.Disconnect();
	}

	[Fact]
	public void Trades_and_depth_arrive_for_the_subscribed_security()
	{
		var connector = Connected();
		var es = Search(connector, "ESZ6", out _);
		var trades = new ConcurrentQueue<Trade>();
		var depth = new ConcurrentQueue<MarketDepth>();
		connector.NewTrades += ts => { foreach (var t in ts) trades.Enqueue(t); };
		connector.MarketDepthsUpdate += ds => { foreach (var d in ds) depth.Enqueue(d); };

		// One call subscribes to both trades and book depth by combining the flags.
		connector.SubscribeToMarketData(es, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// Exactly two trades are expected. The depth count is only a lower bound, because both the
		// quotes and the book image report the same levels, so repeats are removed before the
		// comparison.
		WaitUntil(() => trades.Count == 2 && depth.Count >= 8);
		// The trades are compared in the order they arrived: a buy of 3 and then a sell of 1.
		Assert.Equal(new[] { (TradeDirection.Buy, 3m, 6001.25m), (TradeDirection.Sell, 1m, 6001m) }, trades.Select(t => (t.OrderDirection, t.Volume, t.Price)));
		Assert.All(trades, t => Assert.Same(es, t.Security));
		// The quotes and the book image: two bid and two ask levels, each of the subscribed security.
		Assert.Equal(new[] { (MarketDataType.Bid, 6000.75m, 20m), (MarketDataType.Bid, 6001m, 12m), (MarketDataType.Ask, 6001.25m, 9m), (MarketDataType.Ask, 6001.5m, 15m) },
			depth.Select(d => (d.Type, d.Price, d.Volume)).Distinct().OrderBy(d => d.Type).ThenBy(d => d.Price));
		Assert.All(depth, d => Assert.Same(es, d.Security));
		connector.Disconnect();
	}

	[Fact]
	public void A_limit_order_works_until_cancelled_and_ends_done_with_its_quantity_unfilled()
	{
		var connector = Connected();
		var es = Search(connector, "ESZ6", out _);
		// The limit price 6000.5 is below the book's lowest ask of 6001.25, so the order rests
		// instead of filling.
		var order = new Order { Security = es, Portfolio = connector.Portfolios.Single(), Direction = OrderDirections.Buy, Type = OrderTypes.Limit, QuantityToFill = 1, Price = 6000.5m };

		connector.RegisterOrder(order);
		WaitUntil(() => order.State == OrderStates.Active);
		// The first order placed on this connection is given id "1".
		Assert.Equal(("1", 1m, 6000.5m), (order.Id, order.Unfilled, order.Price));

		connector.CancelOrder(order);
		// A cancel brings the order to Done, not to a separate cancelled state. The unfilled 1
		// stays and no fill is recorded.
		WaitUntil(() => order.State == OrderStates.Done);
		Assert.Equal(1m, order.Unfilled);
		Assert.Empty(connector.MyTrades);
		connector.Disconnect();
	}

	[Fact]
	public void A_market_order_fills_and_cancelling_it_then_fails()
	{
		var connector = Connected();
		var es = Search(connector, "ESZ6", out _);
		var cancelFailed = new BlockingCollection<string>();
		// The handler is added before the order is sent, so the cancel failure that comes later
		// reaches the collection.
		connector.OrdersCancelFailed += (m, _) => cancelFailed.Add(m);
		var order = new Order { Security = es, Portfolio = connector.Portfolios.Single(), Direction = OrderDirections.Sell, Type = OrderTypes.Market, QuantityToFill = 2 };

		connector.RegisterOrder(order);
		// Both conditions are awaited, because the fill and the Done state can arrive in either
		// order.
		WaitUntil(() => connector.MyTrades.Any() && order.State == OrderStates.Done);
		var trade = connector.MyTrades.Single();
		// The sell of 2 fills at 6001, the best bid in the book that the depth test sees, and the
		// order's whole quantity fills at that price.
		Assert.Equal(("1-1", "1", OrderDirections.Sell, 2m, 6001m), (trade.Id, trade.OrderId, trade.OrderDirection, trade.Volume, trade.Price));
		Assert.Equal(0m, order.Unfilled);

		connector.CancelOrder(order);
		Assert.True(cancelFailed.TryTake(out var message, Wait));
		// Cancelling a completed order is reported through OrdersCancelFailed with the engine's
		// status text. Nothing is thrown.
		Assert.Equal("Has status: 'complete'", message);
		connector.Disconnect();
	}

	[Fact]
	public void A_wrong_password_fails_the_login_check_and_no_connection_type_is_refused()
	{
		// Each case gets its own connector. A wrong password and a connect with no connection type
		// both end the same way: an Error event, then Disconnected, and no accounts.
		foreach (var (connector, expected) in new[]
		{
			(Create(password: "wrong"), "TimeoutMarketDataAfterConnection"),
			(Create(allowMarketData: false, allowTrading: false), "Choose at least one connection type."),
		})
		{
			var errors = new BlockingCollection<Exception>();
			var disconnected = new ManualResetEventSlim();
			connector.Error += errors.Add;
			connector.Disconnected += disconnected.Set;

			connector.Connect();

			Assert.True(errors.TryTake(out var error, Wait));
			Assert.Equal(expected, error.Message);
			Assert.True(disconnected.Wait(Wait));
			Assert.False(connector.IsConnected);
			// A failed connect lists no portfolio, so nothing from that attempt is left in the
			// connector.
			Assert.Empty(connector.Portfolios);
		}
	}

	[Fact]
	public void A_trading_only_connect_without_a_market_data_login_lists_the_account()
	{
		// Connected waits for the account and its position, which the order plant brings.
		Connected(Create(new ExtendedRithmicConnectorSettings { IsMarketDataEnabled = true, AllowMarketData = false, OrdersLogin = "run-user", OrdersPassword = Secure("run-pass") })).Disconnect();
	}

	[Fact]
	public void A_server_time_zone_unknown_here_fails_the_connect_with_an_error()
	{
		// The unknown zone id is given to the settings without any check. The failure only appears
		// when Connect runs.
		var connector = Create(serverTimeZone: "No/Such_Zone");
		var errors = new BlockingCollection<Exception>();
		connector.Error += errors.Add;

		connector.Connect();

		// Connect itself does not throw. The TimeZoneNotFoundException comes back through the
		// Error event, with its type kept as it was.
		Assert.True(errors.TryTake(out var error, Wait));
		Assert.IsType<TimeZoneNotFoundException>(error);
	}
}
