/*
 * Runs the Bybit connector end to end against a local server started on a folder of exchange
 * traffic. Each test creates the connector through its settings and waits for Connected. It then
 * checks two things: what the connector sent, as recorded by the server (stream messages in
 * Received, HTTP request lines in ReceivedHttp), and what the connector exposes (securities,
 * portfolios, positions, orders, trades, depth). Connected has to finish before any subscription
 * or order call. Sign recomputes the signature the connector must send, and WaitUntil polls for
 * state that arrives on the connector's own threads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BRARIVIA.Bybit;
using Newtonsoft.Json.Linq;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Bybit;

/// <summary>
/// The Bybit connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect, against the loopback stand-in. Its addresses are no setting: the connector builds
/// them from its own parts when it connects, so the test points those parts at the stand-in.
/// </summary>
public sealed class BybitConnectorTests
{
	private const string Folder = "Bybit/stand-in";

	/// <summary>
	/// Upper bound for every wait in these tests: event waits, BlockingCollection takes and
	/// WaitUntil's polling all fail after ten seconds.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// The three connector fields are static, so these assignments hold for every connector in the
	/// process, not only this one. A null key yields settings with no ApiKey, which the error test
	/// relies on.
	/// </summary>
	private static BybitConnector Create(StandIn server, string key = "run-key")
	{
		BybitConnector.WebsocketProtocol = "ws://";
		BybitConnector.RestProtocol = "http://";
		BybitConnector.MainnetDomain = $"127.0.0.1:{server.Port}";
		var settings = new BybitConnectorSettings { IsMarketDataEnabled = true, ApiKey = Secure(key), Secret = Secure("run-secret") };
		var connector = (BybitConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		return connector;
	}

	/// <summary>
	/// Connected is hooked before Connect() so the event cannot be missed if connecting finishes
	/// quickly; the test fails if it has not fired within Wait.
	/// </summary>
	private static BybitConnector Connected(StandIn server)
	{
		var connector = Create(server);
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	[Fact]
	public void Connect_signs_in_on_the_streams_and_lists_the_symbols_and_the_wallet()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server);

		// Keeps the args array of every auth message sent on the streams. Each array holds, in
		// order, the key, a value that is signed, and the signature.
		var auths = server.Received.Where(m => m.Contains("\"op\":\"auth\"")).Select(m => (JArray)JObject.Parse(m)["args"]).ToArray();
		Assert.Equal(2, auths.Length);
		// Each signature must be the HMAC of "GET/realtime" followed by that message's own second
		// arg, so each auth is signed for its own value.
		Assert.All(auths, a => Assert.Equal(("run-key", Sign("GET/realtime" + a[1])), ((string)a[0], (string)a[2])));
		// Takes the query string from a request line such as "GET
		// /v2/private/wallet/balance?api_key=...&sign=... HTTP/1.1": the split on spaces gives the
		// path and query, the split on '?' gives the query.
		var wallet = server.ReceivedHttp.Single(l => l.StartsWith("GET /v2/private/wallet/balance?")).Split(' ')[1].Split('?')[1];
		// Everything before "&sign=" is the signed text, with its parameters in alphabetical
		// order. The + 6 skips the six characters of "&sign=" to reach the hex signature.
		var query = wallet[..wallet.IndexOf("&sign=")];
		Assert.StartsWith("api_key=run-key&recv_window=15000&timestamp=", query);
		Assert.Equal(Sign(query), wallet[(wallet.IndexOf("&sign=") + 6)..]);

		// a symbol whose name ends in a digit (a dated future) is left out
		Assert.Equal(new[] { ("BTCUSD", 0.5m, 2, SecType.Crypto), ("ETHUSD", 0.05m, 2, SecType.Crypto) },
			connector.Securities.Select(s => (s.SecurityId, s.TickSize, s.Decimals, s.Type)).OrderBy(s => s.SecurityId));
		var btc = connector.Portfolios.Single();
		Assert.Equal(("BTC", 1.5m, 1.2m, 0.02m), (btc.AccountID, btc.Balance, btc.BalanceAvailable, btc.OpenPnL));
		// Rebate info is filled in after Connected, so it is polled rather than read at once.
		WaitUntil(() => connector.GetRebateInfo() != null);
		// the account came through the platform's affiliate: a user new to its rebate
		Assert.Equal((7L, true), (connector.GetRebateInfo().ReferrerId, connector.GetRebateInfo().IfNewUser));
		connector.Disconnect();
	}

	[Fact]
	public void Depth_and_trades_of_a_subscribed_security()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var btc = connector.Securities.Single(s => s.SecurityId == "BTCUSD");
		// Open interest is awaited first because the trade checked below must carry it.
		WaitUntil(() => btc.OpenInterest == 12345m);
		var trades = new ConcurrentQueue<Trade>();
		var depths = new ConcurrentQueue<string>();
		var best = new ConcurrentQueue<string>();
		connector.NewTrades += t => { foreach (var x in t) trades.Enqueue(x); };
		// Flattens each depth update to one string: bids first (by Type, as the expected strings
		// show), then each side by descending price. This lets a whole update be compared as text.
		connector.MarketDepthsUpdate += d => depths.Enqueue(string.Join(", ", d.OrderBy(x => x.Type).ThenByDescending(x => x.Price).Select(x => $"{x.Type} {x.Volume}@{x.Price}")));
		connector.BestBidAskUpdates += d => best.Enqueue($"{d.Type} {d.Volume}@{d.Price}");

		connector.SubscribeToMarketData(btc, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// One trade and two depth updates, a snapshot and then a delta, are expected before the
		// checks.
		WaitUntil(() => trades.Count == 1 && depths.Count == 2);
		Assert.Contains("{\"op\":\"subscribe\",\"args\":[\"orderbook.25.BTCUSD\"]}", server.Received);
		Assert.Equal(new[]
		{
			"Bid 5@100, Bid 9@99.5, Ask 12@101, Ask 7@100.5",
			// a delta: its deletes, then its updates, then its inserts
			"Bid 8@100, Ask 0@100.5, Ask 3@100.25",
		}, depths);
		Assert.Equal(new[] { "Bid 5@100", "Ask 7@100.5", "Bid 8@100", "Ask 3@100.25" }, best);
		// the feed's side of a trade is taken the other way round; the open interest is the instrument's
		var trade = trades.Single();
		Assert.Equal((btc, TradeDirection.Sell, 4m, 100.25m, 12345m), (trade.Security, trade.OrderDirection, trade.Volume, trade.Price, trade.OpenInterest));
		connector.Disconnect();
	}

	[Fact]
	public void A_limit_order_is_placed_under_its_ext_id_and_cancelled()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.SecurityId == "BTCUSD"),
			Portfolio = connector.Portfolios.Single(),
			Direction = OrderDirections.Buy,
			Type = OrderTypes.Limit,
			QuantityToFill = 10m,
			Price = 99.5m,
		};

		connector.RegisterOrder(order);
		// Comment becomes "Executed" once the placement has been answered; the state is only
		// checked after that.
		WaitUntil(() => order.Comment == "Executed");
		// the placed limit order rests on the book; once cancelled it is done
		Assert.Equal(OrderStates.Active, order.State);
		connector.CancelOrder(order);
		WaitUntil(() => order.State != OrderStates.Active);
		Assert.Equal(OrderStates.Done, order.State);

		var create = server.ReceivedHttp.Single(l => l.StartsWith("POST /v2/private/order/create?")).Split(' ')[1];
		// The create request lists its parameters alphabetically, with the order's ExtId as
		// order_link_id. The timestamp and sign vary, so only the text up to timestamp= is
		// matched.
		Assert.Contains($"order_link_id={order.ExtId}&order_type=Limit&price=99.5&qty=10&recv_window=15000&side=Buy&symbol=BTCUSD&time_in_force=GoodTillCancel&timestamp=", create);
		// Id holds the exchange's id rather than ExtId; here it is expected as "ex-" followed by
		// the ExtId.
		Assert.Equal("ex-" + order.ExtId, order.Id);
		// The cancel request names the order by its link id, not by the exchange id.
		Assert.Contains($"order_link_id={order.ExtId}&", server.ReceivedHttp.Single(l => l.StartsWith("POST /v2/private/order/cancel?")));
		connector.Disconnect();
	}

	[Fact]
	public void Positions_orders_and_trades_come_on_the_account_streams()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);

		// Positions and own trades come on the account streams after Connected, so both are
		// polled.
		WaitUntil(() => connector.Positions.Any() && connector.MyTrades.Any());
		var position = connector.Positions.Single();
		Assert.Equal(("BTC", "BTCUSD", 10m, 100m, 0.001m, 0.0001m), (position.Portfolio.AccountID, position.Security.SecurityId, position.Volume, position.AveragePrice, position.RealizedPnL, position.Commission));
		// an order placed elsewhere (no numeric link id) and its fill
		var order = connector.Orders.Single();
		Assert.Equal(("ex-earlier", OrderDirections.Sell, OrderTypes.Limit, 2100m, 20m, 15m, OrderStates.Active), (order.Id, order.Direction, order.Type, order.Price, order.QuantityToFill, order.Unfilled, order.State));
		var trade = connector.MyTrades.Single();
		Assert.Equal((order, 2100m, 5m, 0.00001m, (bool?)true), (trade.Order, trade.Price, trade.Volume, trade.Commission, trade.IsMaker));
		connector.Disconnect();
	}

	[Fact]
	public void Liquidations_of_a_security_come_as_done_market_orders()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		// A BlockingCollection lets the test block on the first liquidation with a timeout.
		var liquidations = new BlockingCollection<Order>();
		connector.NewLiquidations += os => { foreach (var o in os) liquidations.Add(o); };

		// Only ETHUSD is subscribed, so a single liquidation subscribe message is expected.
		connector.SubscribeToLiquidationData(connector.Securities.Where(s => s.SecurityId == "ETHUSD"));

		Assert.True(liquidations.TryTake(out var order, Wait));
		Assert.Contains("{\"op\":\"subscribe\",\"args\":[\"liquidation.ETHUSD\"]}", server.Received);
		Assert.Equal(("ETHUSD", OrderDirections.Sell, 95.5m, 300m, OrderStates.Done, OrderTypes.Market, new DateTime(2023, 11, 14, 22, 13, 20)),
			(order.Security.SecurityId, order.Direction, order.Price, order.QuantityToFill, order.State, order.Type, order.Time));
		connector.Disconnect();
	}

	[Fact]
	public void A_missing_key_an_unknown_security_and_a_refused_stop_order_are_reported()
	{
		using var server = new StandIn(Folder);
		// A connector with no API key: Connect must report an ArgumentNullException for ApiKey
		// through Error and then disconnect, without sending any auth.
		var keyless = Create(server, key: null);
		var errors = new ConcurrentQueue<Exception>();
		var disconnected = new ManualResetEventSlim();
		keyless.Error += errors.Enqueue;
		keyless.Disconnected += disconnected.Set;
		keyless.Connect();
		Assert.True(disconnected.Wait(Wait));
		Assert.Equal("ApiKey", Assert.IsType<ArgumentNullException>(errors.Single()).ParamName);
		Assert.DoesNotContain(server.Received, m => m.Contains("auth"));

		// A second, keyed connector on the same server is used for the remaining checks.
		var connector = Connected(server);
		var results = new BlockingCollection<(Exception, Security[])>();
		connector.SearchSecuritiesResult += (f, e, s) => results.Add((e, s.ToArray()));
		// A code not among the listed securities must come back through SearchSecuritiesResult
		// with an error and an empty array.
		connector.SearchSecurities(new SecurityFilter { Code = "DOGEUSD" });
		Assert.True(results.TryTake(out var unknown, Wait));
		Assert.Equal(("Security not found", 0), (unknown.Item1.Message, unknown.Item2.Length));

		var failed = new BlockingCollection<string>();
		connector.OrdersRegisterFailed += (m, o) => failed.Add(m);
		var stop = new Order
		{
			Security = connector.Securities.Single(s => s.SecurityId == "BTCUSD"),
			Portfolio = connector.Portfolios.Single(),
			Direction = OrderDirections.Sell,
			Type = OrderTypes.Stop,
			QuantityToFill = 10m,
			TriggerPrice = 90m,
		};
		// The refusal comes back through OrdersRegisterFailed as a message string and leaves the
		// order Failed.
		connector.RegisterOrder(stop);
		// the exchange's code is told in the connector's own words for it
		Assert.True(failed.TryTake(out var message, Wait));
		Assert.Equal(("The last traded price is more than Assigned price", OrderStates.Failed), (message, stop.State));
		connector.Disconnect();
	}

	/// <summary>
	/// Hex HMAC-SHA256 of text, keyed with the secret given in Create. Convert.ToHexString gives
	/// uppercase hex and the comparisons are ordinal, so the connector's signatures must be
	/// uppercase too.
	/// </summary>
	private static string Sign(string text)
		=> Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes("run-secret"), Encoding.UTF8.GetBytes(text)));

	/// <summary>
	/// Copies text into a SecureString, as the settings take it; null stays null, so a connector
	/// can be created with no key.
	/// </summary>
	private static SecureString Secure(string text)
	{
		if (text == null)
			return null;
		var secure = new SecureString();
		foreach (var c in text)
			secure.AppendChar(c);
		return secure;
	}

	/// <summary>
	/// Polls condition every 20 ms until it holds, failing with "timed out" once Wait has passed.
	/// </summary>
	private static void WaitUntil(Func<bool> condition)
	{
		var until = DateTime.UtcNow + Wait;
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < until, "timed out");
			Thread.Sleep(20);
		}
	}
}
