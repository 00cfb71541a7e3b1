/*
 * Runs the WhiteBIT connector against StandIn, a loopback server that serves both REST and the
 * websocket on one port from a fixed answer folder. Tests read back what the server logged:
 * Received holds websocket messages, HttpRequests holds request lines, and ReceivedHttp holds each
 * request line followed by " <- " and its headers joined by "; ". Connected builds the connector
 * from settings the way the platform does and blocks until it reports Connected. Some tests skip
 * the network and call the private WsClientOnEvent and UpdateFromResponse by reflection, so stream
 * pushes and order mapping can be checked directly.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;
using BRARIVIA.Whitebit;
using BRARIVIA.Whitebit.WsMessages.Enums;
using BRARIVIA.Whitebit.WsMessages.Pushes;
using Newtonsoft.Json.Linq;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Whitebit;

/// <summary>
/// The WhiteBIT connector run as the platform (and examples/ConnectorRun) runs it: its settings create it, point it
/// at the loopback stand-in and apply themselves, then Connect. The stand-in answers from ConnectorRun's run folder
/// (runs/whitebit).
/// </summary>
public sealed class WhitebitConnectorTests
{
	/// <summary>
	/// Every test hands this same folder to its StandIn, so all of them see the same market list,
	/// balances and answers.
	/// </summary>
	private const string Folder = "Whitebit/stand-in";

	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// REST and the websocket both point at the server's one port. A null key is passed through
	/// Secure as a null Key, which the keyless tests use to get a connector without credentials.
	/// </summary>
	private static WhitebitConnector Connected(StandIn server, string key = "run-key")
	{
		var settings = new WhitebitConnectorSettings
		{
			IsMarketDataEnabled = true,
			Key = Secure(key),
			Secret = Secure("run-secret"),
			RestAddress = $"http://127.0.0.1:{server.Port}",
			WebSocketAddress = $"ws://127.0.0.1:{server.Port}/ws",
		};
		var connector = (WhitebitConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	/// <summary>The JSON a signed request carried in its payload header.</summary>
	private static JObject Payload(StandIn server, string request)
	{
		// Last picks the newest matching request, so a repeated call is read at its latest.
		// Substring(15) drops the 15 characters of "X-TXC-PAYLOAD: ", leaving Base64 of the UTF-8
		// JSON body.
		var line = server.ReceivedHttp.Last(l => l.StartsWith(request + " <- "));
		var payload = line.Split("; ").Single(h => h.StartsWith("X-TXC-PAYLOAD: ")).Substring(15);
		return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
	}

	[Fact]
	public void Connect_authorizes_the_private_stream_with_the_token_of_a_signed_request()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server);

		// The authorize message goes out over the websocket only after the token request has been
		// answered, so the test waits for id 10000 before it checks its exact text.
		WaitUntil(() => server.Received.Any(m => m.Contains("\"id\":10000")));
		Assert.Contains("{\"id\":10000,\"method\":\"authorize\",\"params\":[\"run-ws-token\",\"public\"]}", server.Received);
		Assert.Contains(server.ReceivedHttp, l => l.StartsWith("POST /api/v4/profile/websocket_token <- ") && l.Contains("X-TXC-APIKEY: run-key"));
		// The signed body repeats the request path in its "request" field, which is what the
		// server checks the signature against.
		Assert.Equal("/api/v4/profile/websocket_token", (string)Payload(server, "POST /api/v4/profile/websocket_token")["request"]);
		connector.Disconnect();
	}

	[Fact]
	public void Markets_become_the_securities_with_their_board_and_funding()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);

		// The spot market's board ("spot") becomes Exchange, and its pair splits into base and
		// quote currency.
		var spot = connector.Securities.Single(s => s.Code == "BTC_USDT");
		Assert.Equal((0.01m, 0.000001m, 0.0001m, "spot", "BTC", "USDT"), (spot.TickSize, spot.LotSize, spot.LotMinSize, spot.Exchange, spot.BaseCurrency, spot.QuoteCurrency));
		// The perpetual's board becomes "futures", and its funding rate and next funding time are
		// carried over from the market list.
		var perp = connector.Securities.Single(s => s.Code == "BTC_PERP");
		Assert.Equal(("futures", "USDT", 0.0001m), (perp.Exchange, perp.QuoteCurrency, perp.FundingRate));
		Assert.Equal(new DateTime(2025, 12, 13, 8, 0, 0), perp.NextFundingTime);
		connector.Disconnect();
	}

	[Fact]
	public void Every_market_of_the_list_becomes_a_security_typed_by_its_board()
	{
		using var server = new StandIn(Folder);

		// the list holds ETH_USDT, an ordinary spot pair whose base is neither BTC nor USDT, besides BTC_USDT and BTC_PERP
		var connector = Connected(server);

		// The ordinal sort fixes the expected order: BTC_PERP comes before BTC_USDT because 'P'
		// sorts before 'U'.
		Assert.Equal(new[] { ("BTC_PERP", SecType.Future), ("BTC_USDT", SecType.Spot), ("ETH_USDT", SecType.Spot) },
			connector.Securities.Select(s => (s.Code, s.Type)).OrderBy(s => s.Code, StringComparer.Ordinal));
		connector.Disconnect();
	}

	[Fact]
	public void A_search_by_the_code_without_its_underscore_finds_a_market_not_yet_listed()
	{
		using var server = new StandIn(Folder);
		// The search runs without a key, and "BTCUSDT" without its underscore still finds
		// BTC_USDT. The event returns the same filter instance, so callers can match an answer to
		// the request that produced it.
		var connector = Connected(server, key: null);
		var results = new BlockingCollection<(SecurityFilter, Exception, Security[])>();
		connector.SearchSecuritiesResult += (f, e, s) => results.Add((f, e, s.ToArray()));
		var filter = new SecurityFilter { Code = "BTCUSDT" };

		connector.SearchSecurities(filter);

		Assert.True(results.TryTake(out var result, Wait));
		Assert.Same(filter, result.Item1);
		Assert.Null(result.Item2);
		Assert.Equal("BTC_USDT", Assert.Single(result.Item3).Code);
		connector.Disconnect();
	}

	[Fact]
	public void Subscribing_publishes_the_books_best_levels_and_the_tickers_price_and_subscribes_the_market()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var best = new ConcurrentQueue<MarketDepth>();
		connector.BestBidAskUpdates += best.Enqueue;
		var security = connector.Securities.Single(s => s.Code == "BTC_USDT");

		connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// The subscribe message is what the test waits on; by then the best levels and the last
		// price must already have been published.
		WaitUntil(() => server.Received.Any(m => m.Contains("market_subscribe")));
		// The best levels arrive bid first, then ask.
		Assert.Equal(new[] { (MarketDataType.Bid, 90000m, 2m), (MarketDataType.Ask, 90001.5m, 1.5m) }, best.Select(d => (d.Type, d.Price, d.Volume)));
		Assert.Equal(90000m, security.LastTradePrice);
		Assert.Contains("{\"id\": 555, \"method\": \"market_subscribe\", \"params\": [\"BTC_USDT\", [0], \"0\"]}", server.Received);
		connector.Disconnect();
	}

	[Fact]
	public void The_platforms_leverage_setting_sets_the_accounts_leverage()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);

		// The server's answers give exactly one position. Leverage 5 is the only margin parameter
		// set, and Wait(Wait) must finish in time.
		Assert.True(connector.ChangeMarginParametersAsync(connector.Positions.Single(), null, 5).Wait(Wait));

		// it goes to the exchange's leverage endpoint (RestUrls.UrlSetLeverage), the path its signed body names
		var payload = Payload(server, "POST /api/v4/collateral-account/leverage");
		Assert.Equal((5, "/api/v4/collateral-account/leverage"), ((int)payload["leverage"], (string)payload["request"]));
		connector.Disconnect();
	}

	[Fact]
	public void The_balances_become_futures_portfolios()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);

		var usdt = connector.Portfolios.Single(p => p.AccountID == "USDT_futures");
		// Nothing is blocked, so the balance equals the available amount.
		Assert.Equal((10250.5m, 10250.5m, 0m), (usdt.Balance, usdt.BalanceAvailable, usdt.BlockedMargin));
		Assert.Equal(0.5m, connector.Portfolios.Single(p => p.AccountID == "BTC_futures").Balance);
		connector.Disconnect();
	}

	[Fact]
	public void An_order_goes_out_signed_with_its_ext_id_and_its_cancellation_names_the_market()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var failed = new ConcurrentQueue<string>();
		connector.OrdersRegisterFailed += (message, _) => failed.Enqueue(message);
		connector.OrdersCancelFailed += (message, _) => failed.Enqueue(message);
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "BTC_USDT"),
			Portfolio = connector.Portfolios.Single(p => p.AccountID == "USDT_futures"),
			Direction = OrderDirections.Buy,
			Type = OrderTypes.Limit,
			QuantityToFill = 0.01m,
			Price = 89000m,
		};

		connector.RegisterOrder(order);
		// The cancel is sent only after the placement has reached the server, so it refers to an
		// order that exists there.
		WaitUntil(() => server.HttpRequests.Contains("POST /api/v4/order/collateral/limit"));
		connector.CancelOrder(order);
		WaitUntil(() => server.HttpRequests.Contains("POST /order/cancel"));

		var placed = Payload(server, "POST /api/v4/order/collateral/limit");
		// Amount and price go out as decimal strings, and the client order id is "ID-" followed by
		// the order's ExtId.
		Assert.Equal(("BTC_USDT", "buy", "0.01", "89000", $"ID-{order.ExtId}"),
			((string)placed["market"], (string)placed["side"], (string)placed["amount"], (string)placed["price"], (string)placed["clientOrderId"]));
		Assert.Equal("BTC_USDT", (string)Payload(server, "POST /order/cancel")["market"]);
		// The 200 ms pause lets a late failure event arrive before the test asserts that none
		// came.
		Thread.Sleep(200);
		Assert.Empty(failed);
		connector.Disconnect();
	}

	[Fact]
	public void Without_a_key_only_the_public_streams_open_and_no_account_is_loaded()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server, key: null);

		// Without a key no markets are requested, so no securities or portfolios appear.
		Assert.Empty(connector.Securities);
		Assert.Empty(connector.Portfolios);
		// Two public streams connect. After a pause the count is checked again to show that no
		// third, private stream followed.
		WaitUntil(() => server.Received.Count(m => m.StartsWith("(connected)")) == 2);
		Thread.Sleep(200);
		Assert.Equal(2, server.Received.Count(m => m.StartsWith("(connected)")));
		Assert.DoesNotContain(server.HttpRequests, r => r.Contains("websocket_token") || r.Contains("/orders") || r.Contains("/markets"));
		connector.Disconnect();
	}

	[Fact]
	public void An_order_type_it_does_not_place_fails_and_an_unknown_market_is_not_found()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var failed = new ManualResetEventSlim();
		connector.OrdersRegisterFailed += (_, _) => failed.Set();
		Exception searchError = null;
		var searched = new ManualResetEventSlim();
		connector.SearchSecuritiesResult += (_, error, _) => { searchError = error; searched.Set(); };

		// A trailing stop is not an order type the connector places, so it must fail through
		// OrdersRegisterFailed without any request being sent.
		connector.RegisterOrder(new Order
		{
			Security = connector.Securities.First(),
			Portfolio = connector.Portfolios.First(),
			Direction = OrderDirections.Sell,
			Type = OrderTypes.TrailingStop,
			QuantityToFill = 1,
		});
		connector.SearchSecurities(new SecurityFilter { Code = "XYZ_USDT" });

		Assert.True(failed.Wait(Wait));
		Assert.True(searched.Wait(Wait));
		// An unknown market comes back as an InvalidOperationException in the search result, not
		// as an exception thrown by SearchSecurities.
		Assert.IsType<InvalidOperationException>(searchError);
		// No order path except cancel may have been requested, which proves the trailing stop
		// never went out.
		Assert.DoesNotContain(server.HttpRequests, r => r.Contains("/order/") && !r.Contains("cancel"));
		connector.Disconnect();
	}

	/// <summary>
	/// Invokes the private stream handler with a hand-built push and waits on its Task, so each
	/// push is fully handled before the next one.
	/// </summary>
	private static void Push(WhitebitConnector connector, WsPush push)
		=> ((System.Threading.Tasks.Task)typeof(WhitebitConnector).GetMethod("WsClientOnEvent", BindingFlags.Instance | BindingFlags.NonPublic)!
			.Invoke(connector, new object[] { push })).Wait(Wait);

	[Fact]
	public void The_streams_book_changes_and_balances_reach_the_depth_and_the_portfolios()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var depths = new ConcurrentQueue<MarketDepth>();
		var best = new ConcurrentQueue<MarketDepth>();
		connector.MarketDepthsUpdate += changes => { foreach (var d in changes) depths.Enqueue(d); };
		connector.BestBidAskUpdates += best.Enqueue;

		// The first push has true as its first parameter and carries two asks and a bid. It is
		// expected as Ask 90002, Ask 90001.5, then Bid 90000, which puts the best levels at 90000
		// and 90001.5.
		Push(connector, new WsDefaultPush { Method = "depth_update", Params = new object[] { true, new WsDom { Asks = new[] { new[] { "90001.5", "1" }, new[] { "90002", "3" } }, Bids = new[] { new[] { "90000", "2" } } }, "BTC_USDT" } });
		// The next push, with false first, gives 90001.5 an amount of 0. That removes the level,
		// reported as volume 0, and makes 90002 the new best ask.
		Push(connector, new WsDefaultPush { Method = "depth_update", Params = new object[] { false, new WsDom { Asks = new[] { new[] { "90001.5", "0" } } }, "BTC_USDT" } });
		// The balance pushed for BTC is 0.4 available and 0.2 frozen. It becomes a Balance of 0.6
		// (0.4 + 0.2), with 0.2 blocked.
		Push(connector, new WsBalance<BRARIVIA.Whitebit.RestMessages.BalanceInfo> { Params = new[] { new System.Collections.Generic.Dictionary<string, BRARIVIA.Whitebit.RestMessages.BalanceInfo> { ["BTC"] = new() { Available = "0.4", Freeze = "0.2" } } } });

		// The BTC portfolio appears only once the balance push has been handled, so the test polls
		// for it.
		WaitUntil(() => connector.Portfolios.Any(p => p.AccountID == "BTC"));
		Assert.Equal(new[] { (MarketDataType.Ask, 90002m, 3m), (MarketDataType.Ask, 90001.5m, 1m), (MarketDataType.Bid, 90000m, 2m), (MarketDataType.Ask, 90001.5m, 0m) },
			depths.Select(d => (d.Type, d.Price, d.Volume)));
		Assert.Equal(new[] { (MarketDataType.Bid, 90000m), (MarketDataType.Ask, 90001.5m), (MarketDataType.Ask, 90002m) }, best.Select(d => (d.Type, d.Price)));
		var btc = connector.Portfolios.Single(p => p.AccountID == "BTC");
		Assert.Equal((0.6m, 0.4m, 0.2m, "BTC", (Currencies?)Currencies.BTC), (btc.Balance, btc.BalanceAvailable, btc.BlockedMargin, btc.DepoName, btc.Currency));
		connector.Disconnect();
	}

	/// <summary>The connector's mapping of a stream order onto the platform's order.</summary>
	private static Order Map(WsOrder source, WsOrderState state, string board = "spot")
	{
		// Calls the private UpdateFromResponse on a fresh, unconnected connector. The order is
		// read back from the argument array, so any order the method writes there is the one
		// returned.
		var order = new Order();
		var security = new Security { Code = "BTC_USDT", Exchange = board, BaseCurrency = "BTC", QuoteCurrency = "USDT" };
		var args = new object[] { order, source, security, state };
		typeof(WhitebitConnector).GetMethod("UpdateFromResponse", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(new WhitebitConnector(), args);
		return (Order)args[0];
	}

	[Fact]
	public void A_stream_order_maps_its_side_type_price_and_state()
	{
		// Mtime is read as Unix seconds. An Executed order with 0.2 of 0.5 left still counts as
		// Active.
		var limit = Map(new WsOrder { Id = 7, Side = WsOrderSide.Buy, Type = WsOrderType.Limit, Price = "89000", Amount = "0.5", Left = "0.2", Mtime = 1765600000 }, WsOrderState.Executed);
		Assert.Equal(("7", OrderDirections.Buy, OrderTypes.Limit, 89000m, 0.5m, 0.2m, OrderStates.Active, new DateTime(2025, 12, 13, 4, 26, 40)),
			(limit.Id, limit.Direction, limit.Type, limit.Price, limit.QuantityToFill, limit.Unfilled, limit.State, limit.Time));

		// A margin stop becomes Stop, with its trigger taken from ActivationPrice (91000) and its
		// Price set to 0 instead of the given "1". Finished becomes Filled.
		var stop = Map(new WsOrder { Side = WsOrderSide.Sell, Type = WsOrderType.MarginStop, Price = "1", ActivationPrice = "91000", Amount = "1", Left = "0" }, WsOrderState.Finished, "futures");
		Assert.Equal((OrderTypes.Stop, 0m, 91000m, OrderStates.Filled), (stop.Type, stop.Price, stop.TriggerPrice, stop.State));

		// An undefined state (9) throws ArgumentOutOfRangeException, which reflection wraps in
		// TargetInvocationException.
		Assert.IsType<ArgumentOutOfRangeException>(Assert.Throws<TargetInvocationException>(() => Map(new WsOrder { Side = WsOrderSide.Buy, Type = WsOrderType.Limit }, (WsOrderState)9)).InnerException);
	}

	private static SecureString Secure(string text)
	{
		// Null passes through unchanged so that a keyless connector can be built.
		if (text == null)
			return null;
		var secure = new SecureString();
		foreach (var c in text)
			secure.AppendChar(c);
		return secure;
	}

	/// <summary>
	/// This works like the SmartCOM helper: it fails with "timed out" past Wait and polls every 20
	/// ms.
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
