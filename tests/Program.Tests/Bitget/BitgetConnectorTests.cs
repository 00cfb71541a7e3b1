/*
 * Drives the Bitget connector end to end against a StandIn server process started per test. Create
 * builds the connector through its settings type, and Connected also waits for the Connected
 * event. Each test then subscribes, searches or sends orders, and checks two things: the
 * connector's events and collections, and the messages the server logged as received. Events
 * arrive on the connector's own threads, so they are gathered in concurrent queues or blocking
 * collections. Waits poll for at most Wait. Each test ends with Disconnect, and disposing the
 * server ends its process.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using BRARIVIA.Bitget;
using Newtonsoft.Json.Linq;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Bitget;

/// <summary>
/// The Bitget connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves (the stream and REST addresses point at the loopback stand-in), then Connect.
/// </summary>
public sealed class BitgetConnectorTests
{
	/// <summary>
	/// Relative to the test binaries' directory: StandIn joins it to AppContext.BaseDirectory and
	/// passes it to the server process as the folder it answers from.
	/// </summary>
	private const string Folder = "Bitget/stand-in";

	/// <summary>
	/// Shared limit for every wait in this class (the Connected event, the result collections and
	/// the polls), so a step that never happens fails its assertion instead of hanging the run.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// Builds the connector only through its settings: CreateConnector gets the temp folder, then
	/// ApplySettings copies the settings onto the new connector. Both addresses carry the server's
	/// port. The key defaults to test-key; the refused-key test passes another.
	/// </summary>
	private static BitgetConnector Create(StandIn server, string key = "test-key")
	{
		var settings = new BitgetConnectorSettings
		{
			IsMarketDataEnabled = true,
			Key = Secure(key), Secret = Secure("test-secret"), Passphrase = "test-pass",
			WebSocketAddress = $"ws://127.0.0.1:{server.Port}/v2/ws/private", RestAddress = $"http://127.0.0.1:{server.Port}",
		};
		// The cast expects CreateConnector to return a BitgetConnector; any other type throws
		// InvalidCastException here.
		var connector = (BitgetConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		return connector;
	}

	/// <summary>
	/// Hooks Connected before calling Connect, so a connection that completes at once is still
	/// seen; the event stays set once signalled.
	/// </summary>
	private static BitgetConnector Connected(StandIn server, string key = "test-key")
	{
		var connector = Create(server, key);
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	[Fact]
	public void Connect_logs_in_on_the_stream_and_lists_the_contracts_as_securities()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server);
		// The securities and the login frame come asynchronously after Connected, so this spins
		// until the two contracts are listed and a login message has reached the server.
		Assert.True(SpinWait.SpinUntil(() => connector.Securities.Count() == 2 && server.Received.Any(m => m.Contains("\"op\":\"login\"")), Wait));

		// Single also asserts that the login went out exactly once; its first args entry holds the
		// fields checked below.
		var login = (JObject)JObject.Parse(server.Received.Single(m => m.Contains("\"op\":\"login\"")))["args"][0];
		Assert.Equal(("test-key", "test-pass"), ((string)login["apiKey"], (string)login["passphrase"]));
		// The signature varies with the request's time, so only its presence is checked, not its
		// value.
		Assert.False(string.IsNullOrEmpty((string)login["sign"]));
		var btc = connector.Securities.Single(s => s.Code == "BTCUSDT");
		Assert.Equal((0.1m, 0.001m, "USDT", SecType.Crypto), (btc.TickSize, btc.LotSize, btc.Currency, btc.Type));
		connector.Disconnect();
	}

	[Fact]
	public void A_search_by_code_alone_answers_the_contract_of_that_code_under_the_connectors_name()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var results = new BlockingCollection<Security[]>();
		connector.SearchSecuritiesResult += (f, e, s) => results.Add(s.ToArray());

		// Only Code is set in the filter; the answer comes through the SearchSecuritiesResult
		// handler above.
		connector.SearchSecurities(new SecurityFilter { Code = "BTCUSDT" });

		Assert.True(results.TryTake(out var found, Wait));
		// it is described as the connector describes a contract: its exchange, board and lot, no type
		var btc = Assert.Single(found);
		Assert.Equal("BTC_USDTUSDT", btc.Code);
		Assert.Equal(("BITGET", Board.MOEX, default(SecType), 0.1m, 0.001m, "USDT"), (btc.Exchange, btc.Board, btc.Type, btc.TickSize, btc.LotSize, btc.QuoteCurrency));
		connector.Disconnect();
	}

	[Fact]
	public void A_trades_and_depth_request_starts_the_securitys_book_only()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var btc = connector.Securities.Single(s => s.Code == "BTCUSDT");

		// Asks for trades and depth together; the assertions below expect the books channel alone.
		connector.SubscribeToMarketData(btc, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// The absence of a trade channel is checked only after the books subscription has been
		// seen.
		WaitUntil(() => server.Received.Any(m => m.Contains("\"channel\":\"books\"")));
		// Compared as exact text, so field order and spacing in the subscribe frame matter.
		Assert.Contains("{\"op\":\"subscribe\",\"args\":[{\"instType\":\"SPOT\",\"channel\":\"books\",\"instId\":\"BTCUSDT\"}]}", server.Received);
		Assert.DoesNotContain(server.Received, m => m.Contains("\"channel\":\"trade\""));
		connector.Disconnect();
	}

	[Fact]
	public void The_depth_subscription_builds_the_book_and_the_streams_account_pushes_become_portfolio_position_and_order()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var depths = new ConcurrentQueue<string>();
		var best = new ConcurrentQueue<string>();
		var orders = new ConcurrentQueue<Order>();
		// Each depth update becomes one string: bids before asks, each side by descending price.
		// The comparison then does not depend on the order in which the connector lists the
		// levels.
		connector.MarketDepthsUpdate += d => depths.Enqueue(string.Join(", ", d.OrderBy(x => x.Type).ThenByDescending(x => x.Price).Select(x => $"{x.Type} {x.Volume}@{x.Price}")));
		connector.BestBidAskUpdates += d => best.Enqueue($"{d.Type} {d.Volume}@{d.Price}");
		connector.NewOrders += o => { foreach (var x in o) orders.Enqueue(x); };

		connector.SubscribeToMarketData(connector.Securities.Single(s => s.Code == "BTCUSDT"), SubscriptionType.MarketDepth);

		// Waits for both the snapshot and the update, and for at least one order from the account
		// push.
		WaitUntil(() => depths.Count == 2 && !orders.IsEmpty);
		Assert.Contains(server.Received, m => m.Contains("\"op\":\"subscribe\"") && m.Contains("\"channel\":\"books\",\"instId\":\"BTCUSDT\""));
		Assert.Equal(new[] { "Bid 2@90000.0, Bid 4.25@89999.5, Ask 3@90002.5, Ask 1.5@90001.0", "Bid 1@90000.5, Ask 0@90001.0" }, depths);
		// Best prices follow the book. From the snapshot they are bid 90000.0 and ask 90001.0. The
		// update adds a bid at 90000.5 and sets the 90001.0 ask to volume 0, so the best ask moves
		// to 90002.5.
		Assert.Equal(new[] { "Bid 2@90000.0", "Ask 1.5@90001.0", "Bid 1@90000.5", "Ask 3@90002.5" }, best);
		Assert.Equal(Currencies.USDT, connector.Portfolios.Single(p => p.AccountID == "USDT").Currency);
		// a short position is held with a negative volume; a negative liquidation price counts as none
		var position = connector.Positions.Single();
		Assert.Equal((-2m, 90100m, 0m), (position.Volume, position.AveragePrice, position.Risk.LiquidationPrice));
		// the platform's id is the client id's number after its last '#'
		var order = orders.Single();
		// QuantityToFill 0.5 with Unfilled 0.3 means 0.2 has been filled, the volume the next test
		// expects as a trade.
		Assert.Equal((42L, "777", OrderDirections.Buy, 0.5m, 0.3m, OrderStates.Active), (order.ExtId, order.Id, order.Direction, order.QuantityToFill, order.Unfilled, order.State));
		connector.Disconnect();
	}

	[Fact]
	public void A_partly_filled_orders_push_reports_its_fill_as_a_trade()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var trades = new ConcurrentQueue<MyTrade>();
		connector.NewMyTrades += t => { foreach (var x in t) trades.Enqueue(x); };

		connector.SubscribeToMarketData(connector.Securities.Single(s => s.Code == "BTCUSDT"), SubscriptionType.MarketDepth);

		// The fill comes from the account push that follows the depth subscription, as in the
		// previous test.
		WaitUntil(() => !trades.IsEmpty);
		var trade = trades.Single();
		// ExtId 42 ties the trade to the order pushed for BTCUSDT. A trade without an order gives
		// 0, so the assertion fails instead of throwing.
		Assert.Equal((42L, 89000m, 0.2m), (trade.Order?.ExtId ?? 0, trade.Price, trade.Volume));
		connector.Disconnect();
	}

	[Fact]
	public void An_order_that_cannot_be_signed_fails_its_registration_and_its_cancellation()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var failed = new BlockingCollection<string>();
		connector.OrdersRegisterFailed += (m, o) => failed.Add($"register {o.State}");
		connector.OrdersCancelFailed += (m, o) => failed.Add("cancel");
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "BTCUSDT"),
			Direction = OrderDirections.Buy, Type = OrderTypes.Limit, QuantityToFill = 0.01m, Price = 89000m,
		};

		connector.RegisterOrder(order);
		// The registration's failure is awaited before the cancel is sent, so the two entries
		// arrive in a known order.
		Assert.True(failed.TryTake(out var registered, Wait));
		connector.CancelOrder(order);
		Assert.True(failed.TryTake(out var cancelled, Wait));

		// the private requests' header names are blank in the connector's code: no order request leaves it
		Assert.Equal(("register Failed", "cancel"), (registered, cancelled));
		Assert.DoesNotContain(server.HttpRequests, r => r.Contains("/order/"));
		connector.Disconnect();
	}

	[Fact]
	public void A_refused_key_comes_back_as_the_streams_error()
	{
		using var server = new StandIn(Folder);
		// Create without waiting for Connected, since this connection is not expected to complete.
		var connector = Create(server, "refused-key");
		var errors = new ConcurrentQueue<Exception>();
		connector.Error += errors.Enqueue;

		connector.Connect();

		// The error's message joins the server's error code and its text with a colon.
		WaitUntil(() => errors.Any(e => e.Message == "30005: Invalid ApiKey"));
		connector.Disconnect();
	}

	/// <summary>
	/// Polls every 20 ms until the condition holds or Wait has passed, then asserts it once more,
	/// so a condition that turns true at the deadline still passes.
	/// </summary>
	private static void WaitUntil(Func<bool> condition)
	{
		var until = DateTime.UtcNow + Wait;
		while (!condition() && DateTime.UtcNow < until)
			Thread.Sleep(20);
		Assert.True(condition());
	}

	/// <summary>
	/// Turns plain text into the SecureString that the settings' Key and Secret take.
	/// </summary>
	private static SecureString Secure(string text)
	{
		var secure = new SecureString();
		foreach (var c in text)
			secure.AppendChar(c);
		return secure;
	}
}
