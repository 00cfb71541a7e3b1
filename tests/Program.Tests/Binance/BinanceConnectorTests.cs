/*
 * Each test starts the connector through the platform's settings, pointed at a local StandIn
 * server on the loopback address, and checks two things: what the connector exposes (securities,
 * portfolio, positions, orders, events) and the request lines the server recorded in its
 * HttpRequests. Settings, Connected and WaitUntil are internal because BinanceRulesTests reuses
 * them with its own connector subclass. Event handlers are attached before the call that raises
 * them, and every wait is bounded by Wait, so a missing event fails the test instead of hanging
 * it. Each test ends with Disconnect, and disposing the server stops it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BRARIVIA.Binance;
using BRARIVIA.Localization;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Binance;

/// <summary>
/// The Binance connector run as the platform (and examples/ConnectorRun) runs it, on its futures account: its
/// settings create it and apply themselves, then Connect, against the loopback stand-in, which answers from
/// examples/ConnectorRun/runs/binance (copied to Binance/stand-in).
/// </summary>
public sealed class BinanceConnectorTests
{
	/// <summary>
	/// Every test creates a fresh StandIn on this folder inside a using, so requests recorded in
	/// one test never show up in another.
	/// </summary>
	private const string Folder = "Binance/stand-in";

	/// <summary>
	/// This bounds both the event waits and WaitUntil's polling.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// Only the futures side is on, and all three futures addresses use the server's port. The
	/// secret must match the one Signature hashes with, or the signature check in the order test
	/// fails. Passing key as null makes Secure return null, which is how the no-key test empties
	/// Key.
	/// </summary>
	internal static BinanceConnectorSettings Settings(StandIn server, string key = "test-key") => new BinanceConnectorSettings
	{
		IsMarketDataEnabled = true,
		UseSpot = false,
		UseFutures = true,
		Key = Secure(key),
		Secret = Secure("test-secret"),
		FuturesBaseRestAddress = $"http://127.0.0.1:{server.Port}",
		FuturesBaseWebsocketAddress = $"ws://127.0.0.1:{server.Port}/user/",
		FuturesCombinedWebsocketAddress = $"ws://127.0.0.1:{server.Port}/market/",
	};

	/// <summary>As ConnectorManager does after its licence check: create through the settings, apply them, connect.</summary>
	internal static IDataFeedConnector Connected(StandIn server, IDataFeedConnector connector = null)
	{
		// A connector passed in still gets these settings applied. This lets callers attach their
		// handlers before anything connects.
		var settings = Settings(server);
		connector ??= settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		var connected = new ManualResetEventSlim();
		// The handler is attached before Connect, so a Connected event raised quickly is not
		// missed.
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	[Fact]
	public void Connect_asks_the_exchange_information_and_a_listen_key_and_is_connected_once_the_user_stream_is_open()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server);

		Assert.True(connector.IsConnected);
		// Take(3) compares in order, so the time request must come before exchangeInfo, and
		// exchangeInfo before listenKey.
		Assert.Equal(new[] { "GET //fapi/v1/time", "GET //fapi/v1/exchangeInfo", "GET //fapi/v1/listenKey" }, server.HttpRequests.Take(3));
		Assert.Equal("Futures Account", Assert.Single(connector.Portfolios).AccountID);
		// The rest of the start-up requests can come after Connected is raised, so the test waits
		// for the open-orders request before reading requests 4 to 6.
		WaitUntil(() => server.HttpRequests.Any(r => r.StartsWith("GET //fapi/v1/openOrders")));
		Assert.Equal(new[] { "GET //fapi/v1/leverageBracket", "GET //fapi/v2/account" }, server.HttpRequests.Skip(3).Take(2));
		// The referral check is signed like the other private calls: 64 hex characters is the
		// length of a lowercase HMAC-SHA256.
		Assert.Matches("^GET //fapi/v1/apiReferral/ifNewUser\\?brokerId=hAJA7Gid&type=1&timestamp=\\d+&signature=[0-9a-f]{64}$", server.HttpRequests[5]);
		connector.Disconnect();
	}

	[Fact]
	public void Connect_without_a_key_fails_before_any_request()
	{
		using var server = new StandIn(Folder);
		var settings = Settings(server);
		settings.Key = null;
		var connector = settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		var errors = new ConcurrentQueue<Exception>();
		var disconnected = new ManualResetEventSlim();
		connector.Error += errors.Enqueue;
		connector.Disconnected += disconnected.Set;

		connector.Connect();

		// Without a key the connector reports an error and raises Disconnected instead of
		// Connected, so the test waits on Disconnected.
		Assert.True(disconnected.Wait(Wait));
		Assert.Equal("Key", Assert.IsType<ArgumentNullException>(Assert.Single(errors)).ParamName);
		Assert.Empty(server.HttpRequests);
	}

	[Fact]
	public void The_trading_symbols_become_the_securities_and_an_unknown_one_is_not_found()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var results = new BlockingCollection<(Exception, Security[])>();
		// The handler copies the results to an array, so the test keeps a snapshot even if the
		// connector reuses the collection.
		connector.SearchSecuritiesResult += (_, e, s) => results.Add((e, s.ToArray()));

		// Sorting by code puts BTCUSDT at index 0, whatever order the connector lists its
		// securities in.
		var securities = connector.Securities.OrderBy(s => s.Code).ToArray();
		Assert.Equal(new[] { "BTCUSDT@BINANCEFUTURES", "ETHUSDT@BINANCEFUTURES" }, securities.Select(s => s.SecurityId));
		var btc = securities[0];
		Assert.Equal(("BTCUSDT", "BINANCEFUTURES", SecType.CryptoFutures, "BTC", "USDT"), (btc.Code, btc.Exchange, btc.Type, btc.BaseCurrency, btc.QuoteCurrency));
		Assert.Equal((0.1m, 0.1m, 0.001m, 0.001m, 1000m, 0.01m), (btc.TickSize, btc.TickCost, btc.LotSize, btc.LotMinSize, btc.LotMaxSize, btc.QuoteCurrencyPrecision));

		connector.SearchSecurities(new SecurityFilter { Code = "XYZUSDT" });

		Assert.True(results.TryTake(out var unknown, Wait));
		// An unknown code comes back as an exception carrying the localized SecuritiesNotFound
		// text, together with an empty result.
		Assert.Equal(Strings.SecuritiesNotFound, unknown.Item1.Message);
		Assert.Empty(unknown.Item2);
		connector.Disconnect();
	}

	[Fact]
	public void Trades_and_the_depth_snapshot_of_a_subscribed_security()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var trades = new ConcurrentQueue<Trade>();
		var depths = new ConcurrentQueue<string>();
		connector.NewTrades += t => { foreach (var x in t) trades.Enqueue(x); };
		connector.MarketDepthsUpdate += d => depths.Enqueue(string.Join(", ", d.Select(x => $"{x.Type} {x.Volume}@{x.Price}")));

		connector.SubscribeToMarketData(connector.Securities.Single(s => s.Code == "BTCUSDT"), SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// The wait covers both feeds: exactly two trades and at least one depth event.
		WaitUntil(() => trades.Count == 2 && !depths.IsEmpty);
		Assert.Equal(new[] { (TradeDirection.Buy, 0.005m, 60000.10m), (TradeDirection.Sell, 0.250m, 60000.00m) },
			trades.Select(t => (t.OrderDirection, t.Volume, t.Price)));
		// The time is compared after ToUniversalTime, so the test does not depend on the machine's
		// time zone.
		Assert.Equal(new DateTime(2025, 12, 13, 10, 0, 1, 999), trades.First().Time.ToUniversalTime());
		Assert.Contains("GET /fapi/v1/depth?symbol=BTCUSDT&limit=100", server.HttpRequests);
		// The stream's depth update (last id 999) is older than the snapshot (1000): only the snapshot shows.
		Assert.Equal(new[] { "Bid 1.500@60000.0, Bid 2.000@59999.9, Ask 1.000@60000.1, Ask 3.000@60000.2" }, depths);
		connector.Disconnect();
	}

	[Fact]
	public void The_account_gives_the_portfolio_and_the_position_with_its_risk()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);

		// Risk is read with ?. because the position can appear before its leverage is known. The
		// test waits for both the volume and the leverage.
		WaitUntil(() => connector.Positions.Any(p => p.Volume == 0.010m && p.Risk?.Leverage == 20m));
		var portfolio = connector.Portfolios.Single();
		Assert.Equal((1000m, 1012m, 12m, 982m), ((decimal)portfolio.Balance, (decimal)portfolio.BalancePower, portfolio.OpenPnL, (decimal)portfolio.BalanceAvailable));
		var position = connector.Positions.Single();
		Assert.Equal(("BTCUSDT", 60000m), (position.Security.Code, position.AveragePrice));
		Assert.Same(portfolio, position.Portfolio);
		Assert.Equal((20m, false, 30m, 2.4m), ((decimal)position.Risk.Leverage, (bool)position.Risk.IsIsolated, (decimal)position.Risk.InitialMargin, (decimal)position.Risk.MaintenanceMargin));
		connector.Disconnect();
	}

	[Fact]
	public void An_order_is_sent_signed_under_its_client_order_id_reported_new_and_cancelled_by_it()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "BTCUSDT"),
			Portfolio = connector.Portfolios.Single(),
			Direction = OrderDirections.Sell,
			Type = OrderTypes.Limit,
			QuantityToFill = 0.037m,
			Price = 58123.4m,
		};

		connector.RegisterOrder(order);
		WaitUntil(() => order.State == OrderStates.Active);
		// Id is the exchange's number from the server's answer. ExtId stays the connector's own
		// number, which is the one sent as the client order id.
		Assert.Equal("8890", order.Id);
		connector.CancelOrder(order);
		WaitUntil(() => order.State == OrderStates.Done);
		// the cancel's report names the order by its client order id and keeps its own price, size and direction
		Assert.Equal((58123.4m, 0.037m, OrderDirections.Sell), (order.Price, order.QuantityToFill, order.Direction));

		var post = server.HttpRequests.Single(r => r.StartsWith("POST "));
		// The query is everything after the first '?', and it still includes the signature
		// parameter.
		var query = post.Substring(post.IndexOf('?') + 1);
		Assert.StartsWith("POST /fapi/v2/order?", post);
		Assert.Matches($"^symbol=BTCUSDT&side=SELL&type=LIMIT&timeInForce=GTC&quantity=0.037&price=58123.4&newClientOrderId=x-hAJA7Gid{order.ExtId}&newOrderRespType=ACK&timestamp=\\d+&signature=[0-9a-f]{{64}}$", query);
		// The test recomputes the HMAC over the part before "&signature=" and compares it with
		// what follows. 11 is the length of "&signature=".
		Assert.Equal(Signature(query.Substring(0, query.IndexOf("&signature="))), query.Substring(query.IndexOf("&signature=") + 11));
		// The cancel names the order by origClientOrderId, built from the same prefix and ExtId,
		// not by the exchange's id "8890".
		Assert.Matches($"^DELETE //fapi/v1/order\\?symbol=BTCUSDT&origClientOrderId=x-hAJA7Gid{order.ExtId}&timestamp=\\d+&signature=[0-9a-f]{{64}}$", server.HttpRequests.Single(r => r.StartsWith("DELETE ")));
		connector.Disconnect();
	}

	[Fact]
	public void Orders_are_followed_from_the_user_stream_and_the_open_orders()
	{
		using var server = new StandIn(Folder);
		// The connector is created here rather than through Connected, so NewOrders and
		// OrderChanged are attached before the start-up open orders and stream reports arrive.
		var connector = new BinanceConnector();
		var states = new ConcurrentQueue<string>();
		connector.NewOrders += o => { foreach (var x in o) states.Enqueue($"{x.ExtId} new {x.State} {x.Unfilled}"); };
		connector.OrderChanged += x => states.Enqueue($"{x.ExtId} {x.State} {x.Unfilled}");

		Connected(server, connector);

		WaitUntil(() => connector.Orders.Count() == 2 && connector.MyTrades.Any());
		// The queue records every event in arrival order. Order 9001 appears as active and then
		// finishes; 9002 stays active with 0.002 unfilled.
		Assert.Equal(new[] { "9001 new Active 0.002", "9001 Done 0", "9002 new Active 0.002" }, states);
		var trade = Assert.Single(connector.MyTrades);
		Assert.Equal(("7771", 0.002m, 60100.0m, 0.04808m, "USDT", true), (trade.Id, trade.Volume, trade.Price, trade.Commission, trade.CommissionCurrency, trade.IsMaker));
		// The fill is linked to order 9001, whose exchange id is "8886".
		Assert.Equal((9001L, "8886"), (trade.Order.ExtId, trade.Order.Id));
		connector.Disconnect();
	}

	/// <summary>
	/// Lowercase hex of HMAC-SHA256 keyed with the test secret, the form the connector's signatures
	/// are expected to take.
	/// </summary>
	private static string Signature(string query)
	{
		using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("test-secret"));
		return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(query))).ToLowerInvariant();
	}

	/// <summary>
	/// Polls every 50 ms until the condition holds or Wait runs out. The final assert checks the
	/// condition once more, so a timeout fails the test.
	/// </summary>
	internal static void WaitUntil(Func<bool> condition)
	{
		var until = DateTime.UtcNow + Wait;
		while (!condition() && DateTime.UtcNow < until)
			Thread.Sleep(50);
		Assert.True(condition());
	}

	/// <summary>
	/// Null stays null so that Settings can leave Key unset. Otherwise the text is copied into a
	/// SecureString one character at a time.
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
}
