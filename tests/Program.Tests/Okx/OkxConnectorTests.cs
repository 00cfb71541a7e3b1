/*
 * Runs the OKX connector end to end against a StandIn server on the loopback address. The server
 * answers from the folder given as Folder and keeps the websocket messages and HTTP requests it
 * receives in Received and ReceivedHttp. Create builds the connector and applies its settings;
 * Connected then connects it and waits for the account's order pushes. Each test acts on the
 * connector and asserts on the connector's state and on what the server recorded. Tests that need
 * exact exchange messages send them through Push into the connector's own handler, and WaitUntil
 * polls for results that arrive on other threads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BRARIVIA.Okx;
using BRARIVIA.Okx.Common;
using Newtonsoft.Json.Linq;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Utils.Common.Logging;
using Utils.Common.Network;
using Xunit;

namespace Program.Tests.Okx;

/// <summary>
/// The OKX connector run as the platform (and examples/ConnectorRun) runs it: its settings create it, point it at
/// the loopback stand-in and apply themselves, then Connect. The stand-in answers from ConnectorRun's run folder
/// (runs/okx). The rules' tests put the exchange's messages through the connector's own stream handler.
/// </summary>
public sealed class OkxConnectorTests
{
	/// <summary>
	/// Folder the StandIn server reads its answers from; every test passes the same one.
	/// </summary>
	private const string Folder = "Okx/stand-in";

	/// <summary>
	/// A single timeout for every wait in this class: events, task waits and WaitUntil polling.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// The settings first create the connector and then apply themselves to it, and the connector
	/// is returned unconnected. A null key reaches the settings as a null SecureString through
	/// Secure.
	/// </summary>
	private static OkxConnector Create(StandIn server, string key = "run-key")
	{
		// All three addresses point at the server's port, and the websocket paths separate the
		// public stream from the private one.
		var settings = new OkxConnectorSettings
		{
			IsMarketDataEnabled = true,
			Key = Secure(key),
			Secret = Secure("run-secret"),
			Passphrase = "run-pass",
			RestAddress = $"http://127.0.0.1:{server.Port}",
			PublicWebsocketAddress = $"ws://127.0.0.1:{server.Port}/ws/v5/public",
			PrivateWebsocketAddress = $"ws://127.0.0.1:{server.Port}/ws/v5/private",
		};
		var connector = (OkxConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		return connector;
	}

	private static OkxConnector Connected(StandIn server)
	{
		var connector = Create(server);
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		// After Connected fires, the method also waits until some order pushed by the server is
		// Done, so the account's order pushes have been handled before a test begins.
		Assert.True(connected.Wait(Wait));
		WaitUntil(() => connector.Orders.Any(o => o.State == OrderStates.Done));
		return connector;
	}

	[Fact]
	public void Connect_logs_in_on_the_private_stream_and_subscribes_the_account()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server);

		// The login frame is the single received message with op login. Its first argument carries
		// the key, passphrase, timestamp and sign.
		var login = JObject.Parse(server.Received.Single(m => m.Contains("\"op\":\"login\"")))["args"][0];
		Assert.Equal(("run-key", "run-pass"), ((string)login["apiKey"], (string)login["passphrase"]));
		// The sign is recomputed here as HMAC-SHA256, keyed with the secret, over the timestamp
		// followed by GET/users/self/verify, then Base64 encoded.
		using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("run-secret"));
		Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes((string)login["timestamp"] + "GET/users/self/verify"))), (string)login["sign"]);
		// Account, positions, orders and orders-algo go in one subscription message. Single finds
		// that message by the account channel, and the other three channels must appear in the
		// same text.
		var subscription = server.Received.Single(m => m.Contains("\"channel\":\"account\""));
		Assert.All(new[] { "positions", "orders", "orders-algo" }, c => Assert.Contains($"\"channel\":\"{c}\"", subscription));
		// Each ReceivedHttp line holds the method and path, then " <- " and what followed. The
		// instruments request here carries the API key header.
		Assert.Contains(server.ReceivedHttp, l => l.StartsWith("GET /api/v5/public/instruments?instType=SWAP <- ") && l.Contains("OK-ACCESS-KEY: run-key"));
		connector.Disconnect();
	}

	[Fact]
	public void Instruments_become_the_securities_and_an_unknown_security_is_not_found()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var results = new BlockingCollection<Exception>();
		// Only the exception of each search result is kept. The BlockingCollection lets the test
		// wait for it.
		connector.SearchSecuritiesResult += (f, e, s) => results.Add(e);

		var swap = connector.Securities.Single(s => s.Code == "BTC-USDT-SWAP");
		var spot = connector.Securities.Single(s => s.Code == "BTC-USDT");
		// The swap comes as a CFD counted in contracts, with a lot cap of 10000. The spot pair
		// comes as Crypto with its own lot step and minimum.
		Assert.Equal(("OKX", SecType.CFD, 0.1m, 1m, (decimal?)10000m, "CONT", "USDT"), (swap.Exchange, swap.Type, swap.TickSize, swap.LotSize, swap.LotMaxSize, swap.BaseCurrency, swap.QuoteCurrency));
		Assert.Equal((SecType.Crypto, 0.00000001m, (decimal?)0.00001m, "BTC", "USDT"), (spot.Type, spot.LotSize, spot.LotMinSize, spot.BaseCurrency, spot.QuoteCurrency));

		// No instrument has this code, so the search result carries an exception that names it.
		connector.SearchSecurities(new SecurityFilter { Code = "XYZ-USDT-SWAP" });
		Assert.True(results.TryTake(out var error, Wait));
		Assert.Equal("Can't find security XYZ-USDT-SWAP", error.Message);
		connector.Disconnect();
	}

	[Fact]
	public void Trades_and_depth_of_a_subscribed_security()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var trades = new ConcurrentQueue<Trade>();
		var depths = new ConcurrentQueue<string>();
		connector.NewTrades += t => { foreach (var x in t) trades.Enqueue(x); };
		connector.MarketDepthsUpdate += d => depths.Enqueue(Depth(d));
		var best = new ConcurrentQueue<string>();
		connector.BestBidAskUpdates += d => best.Enqueue($"{d.Type} {d.Volume}@{d.Price}");

		connector.SubscribeToMarketData(connector.Securities.Single(s => s.Code == "BTC-USDT-SWAP"), SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// Pushes arrive on the connector's threads, so the queues are polled until both trades and
		// both depth updates are in.
		WaitUntil(() => trades.Count == 2 && depths.Count == 2);
		// Each trade keeps the exchange's trade id, aggressor side, size and price.
		Assert.Equal(new[] { (130639474L, TradeDirection.Buy, 2m, 60000.1m), (130639475L, TradeDirection.Sell, 5m, 60000m) },
			trades.Select(t => (t.Id, t.OrderDirection, t.Volume, t.Price)));
		Assert.Equal(new DateTime(2025, 12, 13, 10, 0, 2), trades.First().Time.ToUniversalTime());
		// books5 sends whole snapshots: the level the second leaves out goes with volume 0
		Assert.Equal(new[] { "Bid 4@59999.5, Bid 6@59999, Ask 7@60001, Ask 3@60000.5", "Bid 0@59999.5, Ask 1@60000.5" }, depths);
		// the ticker gives the best bid and ask
		WaitUntil(() => best.Contains("Bid 3@59998.5"));
		connector.Disconnect();
	}

	[Fact]
	public void Portfolio_and_position_come_from_the_account_channels()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		WaitUntil(() => connector.Positions.Any());

		var portfolio = connector.Portfolios.Single();
		// Balance, available balance and blocked margin are 10250.5, 9800.5 and 450; 450 is the
		// difference of the first two.
		Assert.Equal(("USDT", 10250.5m, (decimal?)9800.5m, (decimal?)450m, 5m, (Currencies?)Currencies.USDT), (portfolio.AccountID, portfolio.Balance, portfolio.BalanceAvailable, portfolio.BlockedMargin, portfolio.OpenPnL, portfolio.Currency));
		var position = connector.Positions.Single();
		Assert.Equal(("BTC-USDT-SWAP", 2m, 60000m, 5m), (position.Security.Code, position.Volume, position.AveragePrice, position.UnrealizedPnL));
		// Leverage, margin mode, liquidation price and maintenance margin are filled into the
		// position's Risk.
		Assert.Equal(((decimal?)10m, (bool?)false, (decimal?)30000.5m, (decimal?)0.6m), (position.Risk.Leverage, position.Risk.IsIsolated, position.Risk.LiquidationPrice, position.Risk.MaintenanceMargin));
		connector.Disconnect();
	}

	[Fact]
	public void A_limit_order_made_as_the_depth_ladder_makes_it_is_registered_pushed_working_and_cancelled_and_an_earlier_one_followed_to_its_fill()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var failures = new ConcurrentQueue<string>();
		connector.OrdersRegisterFailed += (m, _) => failures.Enqueue(m);
		connector.OrdersCancelFailed += (m, _) => failures.Enqueue(m);
		// made as TradingDepthOfMarket.PlaceOrder makes it, with no time in force, at a price and size the folder holds nowhere
		var order = new Order
		{
			Type = OrderTypes.Limit,
			Direction = OrderDirections.Buy,
			Price = 2471.35m,
			Security = connector.Securities.Single(s => s.Code == "ETH-USDT-SWAP"),
			Portfolio = connector.Portfolios.Single(),
			QuantityToFill = 11m,
		};

		connector.RegisterOrder(order);
		// Order states change asynchronously, so the test polls for Active and, after the cancel,
		// for Done.
		WaitUntil(() => order.State == OrderStates.Active);
		// Here the order's Id ends up equal to its ExtId as text.
		Assert.Equal(order.ExtId.ToString(), order.Id);
		connector.CancelOrder(order);
		WaitUntil(() => order.State == OrderStates.Done);

		// The request body is the text after " <- ". Price and size go as strings exactly as
		// entered, the margin mode is cross, and clOrdId carries the ExtId.
		var body = JObject.Parse(server.ReceivedHttp.Single(l => l.StartsWith("POST /api/v5/trade/order <- {")).Split(" <- ")[1]);
		Assert.Equal(("ETH-USDT-SWAP", "buy", "limit", "2471.35", "11", "cross", order.ExtId.ToString()), ((string)body["instId"], (string)body["side"], (string)body["ordType"], (string)body["px"], (string)body["sz"], (string)body["tdMode"], (string)body["clOrdId"]));
		// The cancel names the order by its Id in ordId.
		Assert.Equal(order.Id, (string)JObject.Parse(server.ReceivedHttp.Single(l => l.StartsWith("POST /api/v5/trade/cancel-order <- {")).Split(" <- ")[1])["ordId"]);
		// the cancel's push names the order by its ordId and keeps its own price, size and direction
		Assert.Equal((OrderDirections.Buy, OrderTypes.Limit, 2471.35m, 11m), (order.Direction, order.Type, order.Price, order.QuantityToFill));
		// The pause lets a late failure event reach the queue before the test checks that there
		// was none.
		Thread.Sleep(200);
		Assert.Empty(failures);

		// the order placed before the run: working, partly filled, filled, with its two trades
		var earlier = connector.Orders.Single(o => o.ExtId == 9001);
		// This order filled in full. Its two trades below add up to 1 + 2 = 3, its QuantityToFill,
		// and Unfilled is 0.
		Assert.Equal(("611999999999999001", OrderDirections.Buy, OrderTypes.Limit, 59000m, 3m, 0m), (earlier.Id, earlier.Direction, earlier.Type, earlier.Price, earlier.QuantityToFill, earlier.Unfilled));
		// The trades are sorted by Id because their arrival order is not checked.
		Assert.Equal(new[] { ("7001", 1m, 59000m), ("7002", 2m, 58999.9m) }, connector.MyTrades.OrderBy(t => t.Id).Select(t => (t.Id, t.Volume, t.Price)));
		connector.Disconnect();
	}

	[Fact]
	public void Leverage_and_margin_mode_of_a_position_are_set_on_the_exchange()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		WaitUntil(() => connector.Positions.Any());
		var position = connector.Positions.Single();

		// true asks for isolated margin and 5m for the leverage. Wait returns false if the task
		// has not finished within the timeout.
		Assert.True(connector.ChangeMarginParametersAsync(position, true, 5m).Wait(Wait));

		var body = JObject.Parse(server.ReceivedHttp.Single(l => l.StartsWith("POST /api/v5/account/set-leverage <- {")).Split(" <- ")[1]);
		// The leverage goes as the string 5 and the margin flag as mgnMode isolated.
		Assert.Equal(("BTC-USDT-SWAP", "5", "isolated"), ((string)body["instId"], (string)body["lever"], (string)body["mgnMode"]));
		Assert.Equal(((decimal?)5m, (bool?)true), (position.Risk.Leverage, position.Risk.IsIsolated));
		connector.Disconnect();
	}

	[Fact]
	public void Connect_without_a_key_fails_before_any_request()
	{
		using var server = new StandIn(Folder);
		// With a null key, Create builds the connector but nothing connects it.
		var connector = Create(server, key: null);
		var errors = new BlockingCollection<Exception>();
		connector.Error += errors.Add;

		connector.Connect();

		Assert.True(errors.TryTake(out var error, Wait));
		// The error is an ArgumentNullException naming the Key setting. The server saw no HTTP
		// request at all, and no Disconnect is called because no connection was made.
		Assert.Equal("Key", Assert.IsType<ArgumentNullException>(error).ParamName);
		Assert.Empty(server.ReceivedHttp);
	}

	[Fact]
	public void A_refused_login_fails_the_connection()
	{
		using var server = new StandIn(Folder);
		// The server refuses the login made with this key.
		var connector = Create(server, key: "refused-key");
		var errors = new BlockingCollection<Exception>();
		var disconnected = new ManualResetEventSlim();
		connector.Error += errors.Add;
		connector.Disconnected += disconnected.Set;

		connector.Connect();

		Assert.True(errors.TryTake(out var error, Wait));
		// The refused login is reported through Error. The connector then raises Disconnected and
		// stays unconnected.
		Assert.Equal("Login to the private stream failed.", error.Message);
		Assert.True(disconnected.Wait(Wait));
		Assert.False(connector.IsConnected);
	}

	[Fact]
	public void A_limit_order_with_a_time_in_force_OKX_does_not_map_fails_and_a_post_only_one_goes_as_such()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var failures = new BlockingCollection<string>();
		connector.OrdersRegisterFailed += (m, _) => failures.Add(m);
		// Each call builds a fresh order, so the two cases share only their field values.
		Order Limit() => new()
		{
			Security = connector.Securities.Single(s => s.Code == "BTC-USDT-SWAP"),
			Portfolio = connector.Portfolios.Single(),
			Direction = OrderDirections.Buy,
			Type = OrderTypes.Limit,
			QuantityToFill = 2m,
			Price = 59000.5m,
		};

		var plain = Limit();
		plain.TimeInForce = TimeInForce.Day;
		connector.RegisterOrder(plain);
		// The Day order fails inside the connector with a message naming the value, and it is
		// marked Failed.
		Assert.True(failures.TryTake(out var failure, Wait));
		Assert.Contains("Order.TimeInForce = Day", failure);
		Assert.Equal(OrderStates.Failed, plain.State);

		var postOnly = Limit();
		postOnly.ExtendedOptions = new OkxLimitOrderFlags { PostOnly = true };
		connector.RegisterOrder(postOnly);
		WaitUntil(() => server.ReceivedHttp.Any(l => l.StartsWith("POST /api/v5/trade/order <- {")));
		// Single also shows that the Day order sent no order request: only the post-only order
		// reached the server.
		var body = JObject.Parse(server.ReceivedHttp.Single(l => l.StartsWith("POST /api/v5/trade/order <- {")).Split(" <- ")[1]);
		// The post-only flag replaces limit as the order type, while price and size go as entered.
		Assert.Equal(("post_only", "59000.5", "2", postOnly.ExtId.ToString()), ((string)body["ordType"], (string)body["px"], (string)body["sz"], (string)body["clOrdId"]));
		connector.Disconnect();
	}

	[Fact]
	public void A_spot_market_sell_goes_sized_in_the_base_currency()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var order = new Order
		{
			Type = OrderTypes.Market,
			Direction = OrderDirections.Sell,
			Security = connector.Securities.Single(s => s.Code == "BTC-USDT"),
			Portfolio = connector.Portfolios.Single(),
			QuantityToFill = 0.5m,
		};

		connector.RegisterOrder(order);

		WaitUntil(() => server.ReceivedHttp.Any(l => l.StartsWith("POST /api/v5/trade/order <- {")));
		// A spot order goes in cash margin mode, and its size is the 0.5 given, sent as a string.
		var body = JObject.Parse(server.ReceivedHttp.Single(l => l.StartsWith("POST /api/v5/trade/order <- {")).Split(" <- ")[1]);
		// "quote_ccy" would have OKX read the 0.5 as USDT to sell
		Assert.Equal(("sell", "market", "cash", "0.5", ""), ((string)body["side"], (string)body["ordType"], (string)body["tdMode"], (string)body["sz"], (string)body["tgtCcy"]));
		connector.Disconnect();
	}

	[Fact]
	public void Depth_updates_change_the_levels_they_name_and_a_snapshot_replaces_the_book()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var depths = new ConcurrentQueue<string>();
		connector.MarketDepthsUpdate += d => depths.Enqueue(Depth(d));

		// Three messages are pushed in order: a snapshot, an update naming two asks and an
		// unchanged bid, and a second snapshot.
		Push(connector, """{"arg":{"channel":"books-l2-tbt","instId":"ETH-USDT-SWAP"},"action":"snapshot","data":[{"asks":[["3000.1","5","0","1"],["3000.2","1","0","1"]],"bids":[["2999.9","4","0","1"]],"ts":"1765620003000"}]}""");
		Push(connector, """{"arg":{"channel":"books-l2-tbt","instId":"ETH-USDT-SWAP"},"action":"update","data":[{"asks":[["3000.1","0","0","0"],["3000.3","2","0","1"]],"bids":[["2999.9","4","0","1"]],"ts":"1765620003100"}]}""");
		Push(connector, """{"arg":{"channel":"books-l2-tbt","instId":"ETH-USDT-SWAP"},"action":"snapshot","data":[{"asks":[["3000.3","2","0","1"]],"bids":[["2999.8","1","0","1"]],"ts":"1765620003200"}]}""");

		// Each message yields one depth update, so the test waits for three.
		WaitUntil(() => depths.Count == 3);
		// In the last update the ask 3000.3 is absent because the second snapshot keeps it at the
		// same volume of 2.
		Assert.Equal(new[]
		{
			"Bid 4@2999.9, Ask 1@3000.2, Ask 5@3000.1",
			// an unchanged level is no change; volume 0 removes a level
			"Ask 2@3000.3, Ask 0@3000.1",
			// the new snapshot leaves out the bid 2999.9 and the ask 3000.2 the update kept
			"Bid 0@2999.9, Bid 1@2999.8, Ask 0@3000.2",
		}, depths);
		connector.Disconnect();
	}

	[Fact]
	public void Order_pushes_map_the_exchange_states_and_types()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);

		// Each push takes the next ExtId, starting at 9101, so every state lands on a new order
		// and earlier pushes do not interfere.
		var extId = 9100L;
		string StateOf(string state, string ordType = "limit")
		{
			extId++;
			// The template fills in the client id, order type and state. A size of 4 with 1 filled
			// leaves Unfilled at 3 in every case.
			Push(connector, """{"arg":{"channel":"orders","instType":"SWAP"},"data":[{"instType":"SWAP","instId":"BTC-USDT-SWAP","ordId":"77","clOrdId":"%E","px":"61000","sz":"4","ordType":"%T","side":"sell","state":"%S","accFillSz":"1","tradeId":"","pnl":"0","cTime":"1765620000000"}]}"""
				.Replace("%E", extId.ToString()).Replace("%T", ordType).Replace("%S", state));
			// The test waits until the order with this ExtId exists, then reads it.
			WaitUntil(() => connector.Orders.Any(o => o.ExtId == extId));
			var o = connector.Orders.Single(o => o.ExtId == extId);
			return $"{o.State} {o.Type} {o.Price} {o.Unfilled}";
		}

		// live and partially_filled both map to Active; canceled maps to Done.
		Assert.Equal("Active Limit 61000 3", StateOf("live"));
		Assert.Equal("Active Limit 61000 3", StateOf("partially_filled"));
		Assert.Equal("Done Limit 61000 3", StateOf("canceled"));
		// a market order has no price, an immediate-or-cancel one is a limit order
		Assert.Equal("Done Market 0 3", StateOf("filled", "market"));
		Assert.Equal("Active Limit 61000 3", StateOf("live", "ioc"));

		// a stop (algo) order: its trigger and its state
		Push(connector, """{"arg":{"channel":"orders-algo","instType":"SWAP"},"data":[{"instType":"SWAP","instId":"BTC-USDT-SWAP","algoId":"a-1","clOrdId":"9201","sz":"2","ordType":"conditional","side":"buy","state":"effective","slTriggerPx":"62000","slTriggerPxType":"mark","slOrdPx":"","cTime":"1765620000000"}]}""");
		WaitUntil(() => connector.Orders.Any(o => o.ExtId == 9201));
		var stop = connector.Orders.Single(o => o.ExtId == 9201);
		// An effective conditional order maps to Stop in state Partially. Its trigger of 62000
		// comes from slTriggerPx, its trigger price type is Mark, and its full size of 2 is
		// unfilled.
		Assert.Equal(("a-1", OrderTypes.Stop, OrderStates.Partially, 62000m, TriggerPriceType.Mark, 2m), (stop.Id, stop.Type, stop.State, stop.TriggerPrice, stop.TriggerPriceType, stop.Unfilled));
		connector.Disconnect();
	}

	[Fact]
	public void A_position_push_without_leverage_keeps_it_and_one_with_a_duplicate_disconnects()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		WaitUntil(() => connector.Positions.Any());
		// Both pushes use this position: size 3, isolated margin, liquidation price 40000, and no
		// leverage value.
		const string position = """{"instType":"SWAP","instId":"BTC-USDT-SWAP","mgnMode":"isolated","posSide":"net","pos":"3","ccy":"USDT","avgPx":"60500","upl":"-2","liqPx":"40000","lever":"","margin":"20","mmr":"0.9","imr":"20"}""";

		Push(connector, """{"arg":{"channel":"positions","instType":"ANY"},"data":[%P]}""".Replace("%P", position));
		// The position is updated only when the push is handled, so the test polls for the pushed
		// values.
		WaitUntil(() => connector.Positions.Single() is { Volume: 3m, Risk.LiquidationPrice: 40000m });
		var risk = connector.Positions.Single().Risk;
		// Leverage stays at the earlier 10, while margin mode and liquidation price take the
		// pushed values.
		Assert.Equal(((decimal?)10m, (bool?)true, (decimal?)40000m), (risk.Leverage, risk.IsIsolated, risk.LiquidationPrice));

		var disconnected = new ManualResetEventSlim();
		connector.Disconnected += disconnected.Set;
		// The same position twice in one push makes the connector disconnect, so no Disconnect
		// call follows.
		Push(connector, """{"arg":{"channel":"positions","instType":"ANY"},"data":[%P,%P]}""".Replace("%P", position));
		Assert.True(disconnected.Wait(Wait));
	}

	/// <summary>Puts an exchange message through the connector's stream handler, as its sockets do.</summary>
	private static void Push(OkxConnector connector, string message)
	{
		// The handler is private and looked up by name; if it were renamed, GetMethod would return
		// null and Invoke would fail. The socket passed in is a new one with no logger.
		typeof(OkxConnector).GetMethod("OnWsMessage", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(connector, new object[] { new ObvenoWebSocket((ILoggerSource)null), message });
	}

	/// <summary>
	/// Sorts each update by side, then by price from high to low, and joins every level as "Type
	/// Volume@Price" with commas, so a whole update compares as one string.
	/// </summary>
	private static string Depth(System.Collections.Generic.IEnumerable<MarketDepth> depths)
		=> string.Join(", ", depths.OrderBy(x => x.Type).ThenByDescending(x => x.Price).Select(x => $"{x.Type} {x.Volume}@{x.Price}"));

	private static SecureString Secure(string text)
	{
		// Passes null through so a test can leave the key out.
		if (text == null)
			return null;
		var secure = new SecureString();
		foreach (var c in text)
			secure.AppendChar(c);
		return secure;
	}

	private static void WaitUntil(Func<bool> condition)
	{
		// The condition is checked before the deadline, so a condition that is already true never
		// times out. Otherwise it is retried every 20 ms until Wait has passed.
		var until = DateTime.UtcNow + Wait;
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < until, "timed out");
			Thread.Sleep(20);
		}
	}
}
