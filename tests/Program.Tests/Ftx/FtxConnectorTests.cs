/*
 * Each test starts its own StandIn from the Ftx folder and builds an FtxConnector through
 * FtxConnectorSettings.CreateConnector and ApplySettings. It then points the connector at that
 * server's port: the websocket through ApiSettings, and REST through the private _httpClient,
 * which is reached by reflection. Assertions read the server's Received websocket texts and its
 * ReceivedHttp lines, which are shaped as "METHOD path <- " followed by headers or body.
 * Signatures are checked by recomputing them with Sign. Tests disconnect their own connector, and
 * `using` disposes the server.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BRARIVIA.Ftx;
using BRARIVIA.Ftx.Common;
using Newtonsoft.Json.Linq;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Ftx;

/// <summary>
/// The FTX connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect, against the loopback stand-in. Its addresses are no setting: the websocket's is
/// its ApiSettings' (set here), the REST client's base address was fixed from the ApiSettings' default when the
/// connector was made, so the test points that client at the stand-in.
/// </summary>
public sealed class FtxConnectorTests
{
	/// <summary>
	/// The folder StandIn loads its responses from, relative to the test run.
	/// </summary>
	private const string Folder = "Ftx/stand-in";

	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// A null key gives a null SecureString through Secure, which the missing-key test relies on.
	/// The Secret must stay "test-secret", the key that Sign uses. The addresses are changed after
	/// ApplySettings and before anyone calls Connect.
	/// </summary>
	private static FtxConnector Create(StandIn server, string key = "test-key", string subaccount = null)
	{
		var settings = new FtxConnectorSettings { IsMarketDataEnabled = true, Key = Secure(key), Secret = Secure("test-secret"), SubaccountName = subaccount };
		var connector = (FtxConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		connector.ApiSettings.BaseWebsocketAddress = $"ws://127.0.0.1:{server.Port}/ws";
		// GetField returns null if the private field is renamed or removed, and GetValue then
		// throws NullReferenceException. That is how this helper fails if the connector's
		// internals change.
		var http = (HttpClient)typeof(FtxConnector).GetField("_httpClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connector);
		http.BaseAddress = new Uri($"http://127.0.0.1:{server.Port}/");
		return connector;
	}

	/// <summary>
	/// Fails the test if Connected is not raised within ten seconds. Callers may use the
	/// connector's Securities and Portfolios right after this returns.
	/// </summary>
	private static FtxConnector Connected(StandIn server)
	{
		var connector = Create(server);
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	[Fact]
	public void Connect_logs_in_on_the_stream_subscribes_the_account_channels_and_signs_the_private_requests()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server);

		// There must be exactly one websocket login message, and its args carry the key, the
		// timestamp and the signature.
		var login = JObject.Parse(server.Received.Single(m => m.Contains("\"op\":\"login\"")));
		Assert.Equal("test-key", (string)login["args"]["key"]);
		// The websocket signature is the lowercase hex HMAC-SHA256 of the timestamp from args.time
		// followed by "websocket_login".
		Assert.Equal(Sign((long)login["args"]["time"] + "websocket_login"), (string)login["args"]["sign"]);
		Assert.Contains(server.Received, m => m.Contains("\"channel\":\"orders\"") && m.Contains("\"op\":\"subscribe\""));
		Assert.Contains(server.Received, m => m.Contains("\"channel\":\"fills\"") && m.Contains("\"op\":\"subscribe\""));
		// Header lines are joined by "; ". The Header local function picks the one entry
		// containing "Name: " and returns the text after ": ".
		var headers = server.ReceivedHttp.First(l => l.StartsWith("GET /account <- ")).Split("; ");
		string Header(string name) => headers.Single(h => h.Contains(name + ": ")).Split(": ")[1];
		Assert.Equal("test-key", Header("FTX-KEY"));
		// The REST signature covers the FTX-TS value, the method and the path, with no separator
		// between them.
		Assert.Equal(Sign(Header("FTX-TS") + "GET/account"), Header("FTX-SIGN"));
		// The public markets request must go out unsigned, with no key header.
		Assert.DoesNotContain("FTX-KEY", server.ReceivedHttp.First(l => l.StartsWith("GET /markets <- ")));
		connector.Disconnect();
	}

	[Fact]
	public void Markets_become_the_securities_and_an_unknown_security_is_not_found()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var results = new BlockingCollection<(Exception, Security[])>();
		connector.SearchSecuritiesResult += (f, e, s) => results.Add((e, s.ToArray()));

		// Securities are already loaded once Connected fires, because the test reads them without
		// waiting.
		var perp = connector.Securities.Single(s => s.Code == "BTC-PERP");
		var spot = connector.Securities.Single(s => s.Code == "ETH/USD");
		Assert.Equal(("FTX Futures", SecType.CFD, 0.5m, 0.001m, 0.999m, "BTC", "empty", 0.0001m),
			(perp.Exchange, perp.Type, perp.TickSize, perp.LotSize, perp.LotMaxSize, perp.BaseCurrency, perp.QuoteCurrency, perp.FundingRate));
		Assert.Equal(("FTX", SecType.Forex, 0.1m, 0.01m, "ETH", "USD"), (spot.Exchange, spot.Type, spot.TickSize, spot.LotSize, spot.BaseCurrency, spot.QuoteCurrency));

		// An unknown code still raises SearchSecuritiesResult, with an exception named "Securities
		// not found" and an empty array.
		connector.SearchSecurities(new SecurityFilter { Code = "DOGE-PERP" });
		Assert.True(results.TryTake(out var unknown, Wait));
		Assert.Equal("Securities not found", unknown.Item1.Message);
		Assert.Empty(unknown.Item2);
		connector.Disconnect();
	}

	[Fact]
	public void Trades_and_depth_of_a_subscribed_security()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var trades = new ConcurrentQueue<Trade>();
		var depths = new ConcurrentQueue<string>();
		var best = new ConcurrentQueue<string>();
		var perp = connector.Securities.Single(s => s.Code == "BTC-PERP");
		connector.NewTrades += t => { foreach (var x in t) trades.Enqueue(x); };
		// Each depth update is sorted by side and then by descending price into one string, so the
		// comparison does not depend on the order of the levels.
		connector.MarketDepthsUpdate += d => depths.Enqueue(string.Join(", ", d.OrderBy(x => x.Type).ThenByDescending(x => x.Price).Select(x => $"{x.Type} {x.Volume}@{x.Price}")));
		connector.BestBidAskUpdates += d => best.Enqueue($"{d.Type} {d.Volume}@{d.Price}");

		connector.SubscribeToMarketData(perp, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// Waits for two trades and two book messages, the full set the server's data produces for
		// this subscription.
		WaitUntil(() => trades.Count == 2 && depths.Count == 2);
		Assert.Equal(new[] { (1L, TradeDirection.Buy, 0.3m, 20005m), (2L, TradeDirection.Sell, 0.2m, 20004.5m) },
			trades.Select(t => (t.Id, t.OrderDirection, t.Volume, t.Price)));
		// The trade time is compared after ToUniversalTime, so the assertion holds in any local
		// time zone.
		Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 3), trades.Last().Time.ToUniversalTime());
		// the mark price: the last trade's price with the market's ask and bid, averaged
		Assert.Equal((20004.5m + 20001m + 19999m) / 3, perp.MarkPrice);
		// The second string is an update, not a full book. Levels that were dropped arrive with
		// volume 0, and only changed or new levels are listed.
		Assert.Equal(new[]
		{
			"Bid 1.5@20000, Bid 2@19999.5, Ask 3@20001.5, Ask 1@20001",
			"Bid 0@20000, Bid 2.5@19999.5, Ask 0.4@20000.5",
		}, depths);
		// Each book message yields one best bid and one best ask, giving four updates in arrival
		// order.
		Assert.Equal(new[] { "Bid 1.5@20000", "Ask 1@20001", "Bid 2.5@19999.5", "Ask 0.4@20000.5" }, best);
		connector.Disconnect();
	}

	[Fact]
	public void A_stop_order_is_registered_followed_and_cancelled()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var states = new ConcurrentQueue<string>();
		// Each change is recorded as Id, type, state, trigger price (up to two decimals) and
		// unfilled quantity, which the later assertion compares as text.
		connector.OrderChanged += o => states.Enqueue($"{o.Id} {o.Type} {o.State} {o.TriggerPrice:0.##} {o.Unfilled}");
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "BTC-PERP"),
			Portfolio = connector.Portfolios.Single(p => p.AccountID == "empty"),
			Direction = OrderDirections.Buy,
			Type = OrderTypes.Stop,
			QuantityToFill = 0.1m,
			TriggerPrice = 21000m,
		};

		connector.RegisterOrder(order);
		WaitUntil(() => order.State == OrderStates.Active);
		connector.CancelOrder(order);
		WaitUntil(() => order.State == OrderStates.Done);

		// A stop order goes to the conditional orders endpoint. The body is the text after " <- "
		// on the logged line, and orderPrice must be JSON null because no limit price was set.
		var body = JObject.Parse(server.ReceivedHttp.Single(l => l.StartsWith("POST /conditional_orders <- {")).Split(" <- ")[1]);
		Assert.Equal(("BTC-PERP", "buy", "stop", 21000m, 0.1m, true, false), ((string)body["market"], (string)body["side"], (string)body["type"], (decimal)body["triggerPrice"], (decimal)body["size"], (bool)body["retryUntilFilled"], (bool)body["reduceOnly"]));
		Assert.Equal(JTokenType.Null, body["orderPrice"].Type);
		Assert.Contains(server.ReceivedHttp, l => l.StartsWith("DELETE /conditional_orders/303 <- "));
		// Id 303 is the id the server gives the conditional order, and the cancel request's path
		// uses it too.
		Assert.Equal("303 Stop Active 21000 0.1", states.First(s => s.Contains("Active")));
		connector.Disconnect();
	}

	[Fact]
	public void A_limit_order_goes_out_with_its_ext_id_as_client_id_is_pushed_new_and_cancelled()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "ETH/USD"),
			Portfolio = connector.Portfolios.Single(p => p.AccountID == "USD"),
			Direction = OrderDirections.Sell,
			Type = OrderTypes.Limit,
			QuantityToFill = 2m,
			Price = 1600m,
		};

		connector.RegisterOrder(order);
		WaitUntil(() => order.State == OrderStates.Active);
		// The order's Id comes from the server's reply. Its ExtId goes out as the clientId in the
		// body checked below.
		Assert.Equal("202", order.Id);
		connector.CancelOrder(order);
		WaitUntil(() => order.State == OrderStates.Done);

		Assert.Contains(server.ReceivedHttp, l => l.StartsWith("DELETE /orders/202 <- "));
		var body = JObject.Parse(server.ReceivedHttp.Single(l => l.StartsWith("POST /orders <- {")).Split(" <- ")[1]);
		Assert.Equal(("ETH/USD", "sell", "limit", 1600m, 2m, order.ExtId.ToString(), false, false), ((string)body["market"], (string)body["side"], (string)body["type"], (decimal)body["price"], (decimal)body["size"], (string)body["clientId"], (bool)body["ioc"], (bool)body["postOnly"]));
		connector.Disconnect();
	}

	[Fact]
	public void Open_orders_the_orders_channel_and_fills_give_the_orders_states_and_trades()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);

		// The test waits for the fill, so the open orders and the orders channel have been handled
		// as well by the time it reads Orders.
		WaitUntil(() => connector.MyTrades.Any());
		var open = connector.Orders.Single(o => o.Id == "101");
		Assert.Equal((7001L, OrderTypes.Limit, OrderDirections.Buy, 19500m, 0.2m, 0.15m, OrderStates.Active), (open.ExtId, open.Type, open.Direction, open.Price, open.QuantityToFill, open.Unfilled, open.State));
		var closed = connector.Orders.Single(o => o.Id == "404");
		Assert.Equal((OrderTypes.Market, OrderDirections.Sell, 0m, 0.1m, OrderStates.Done), (closed.Type, closed.Direction, closed.Price, closed.Unfilled, closed.State));
		var trade = connector.MyTrades.Single();
		// The trade's Order is the very object of the closed order, so a fill is linked to the
		// order it belongs to.
		Assert.Equal(("909", closed, 20010m, 0.1m, 0.7m, "USD"), (trade.Id, trade.Order, trade.Price, trade.Volume, trade.Commission, trade.CommissionCurrency));

		// a client id with other text: its ext id is the number after the last dash
		var other = connector.Orders.Single(o => o.Id == "102");
		Assert.Equal((7002L, OrderStates.Active, 0.3m), (other.ExtId, other.State, other.Unfilled));

		// the exchange says the open order is already closed: the cancellation ends it as done, not failed
		connector.CancelOrder(open);
		WaitUntil(() => open.State == OrderStates.Done);
		Assert.Contains(server.ReceivedHttp, l => l.StartsWith("DELETE /orders/101 <- "));
		// any other refusal of a cancellation fails the order
		connector.CancelOrder(other);
		// The test waits for Failed. The cancel refusal for order 102 is not the "already closed"
		// case that ends order 101 as Done.
		WaitUntil(() => other.State == OrderStates.Failed);
		connector.Disconnect();
	}

	[Fact]
	public void Balances_become_portfolios_and_the_futures_position_carries_its_risk()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);

		var usd = connector.Portfolios.Single(p => p.AccountID == "USD");
		var collateral = connector.Portfolios.Single(p => p.AccountID == "empty");
		// The collateral assertion after this works out to BalancePower 400 × 10 × 0.9 = 3600 and
		// BlockedMargin 500 − 400 = 100.
		Assert.Equal((1000m, 1000m, 0m, 0m, 10m), (usd.Balance, usd.BalanceAvailable, usd.BalancePower, usd.BlockedMargin, usd.Leverage));
		// the futures collateral: free 400 of 500, leverage 10, initial margin rate 0.1
		Assert.Equal((500m, 400m, 400m * 10 * 0.9m, 100m), (collateral.Balance, collateral.BalanceAvailable, collateral.BalancePower, collateral.BlockedMargin));
		var perp = connector.Positions.Single(p => p.Security.Code == "BTC-PERP");
		Assert.Same(collateral, perp.Portfolio);
		Assert.Equal((0.5m, 19000m), (perp.Volume, perp.AveragePrice));
		var risk = Assert.IsType<FtxRiskInfo>(perp.Risk);
		Assert.Equal((10m, false, 15000m, 950m, 0.03m, (1m, 20m)), (risk.Leverage, risk.IsIsolated, risk.LiquidationPrice, risk.Margin, risk.MaintenanceMargin, risk.LeverageRange));
		var spot = connector.Positions.Single(p => p.Security.Code == "ETH/USD");
		// The spot position lies in the USD portfolio and has no risk object. The isolated-margin
		// range asserted next works out to (7695, 94.9).
		Assert.Equal((usd, 0m, null), (spot.Portfolio, spot.Volume, spot.Risk));
		// long 0.5 at 19000, leverage 10, margin 950, initial margin 0.1: 9500 * 0.9 * 0.1 = 855 may move
		Assert.Equal((9500m - 950m - 855m, 950m - 0.1m - 855m), connector.CalcIsolatedMarginChangeRange(perp));
		connector.Disconnect();
	}

	[Fact]
	public void Connect_without_a_key_fails_before_any_request()
	{
		using var server = new StandIn(Folder);
		// No key: the connector must fail on connect before it sends any HTTP request.
		var connector = Create(server, key: null);
		var errors = new ConcurrentQueue<Exception>();
		var disconnected = new ManualResetEventSlim();
		connector.Error += errors.Enqueue;
		connector.Disconnected += disconnected.Set;

		connector.Connect();

		Assert.True(disconnected.Wait(Wait));
		// A single ArgumentNullException is raised, with ParamName "Empty id". It is followed by
		// Disconnected, not Connected.
		Assert.Equal("Empty id", Assert.IsType<ArgumentNullException>(Assert.Single(errors)).ParamName);
		Assert.False(connector.IsConnected);
		Assert.Empty(server.ReceivedHttp);
	}

	[Fact]
	public void A_refused_login_ends_the_connection()
	{
		using var server = new StandIn(Folder);
		// The subaccount goes out in the login args, and with it the login is refused. Only
		// Disconnected is raised, and the account request is never sent.
		var connector = Create(server, subaccount: "refused-key");
		var events = new ConcurrentQueue<string>();
		connector.Connected += () => events.Enqueue("Connected");
		connector.Disconnected += () => events.Enqueue("Disconnected");

		connector.Connect();

		WaitUntil(() => events.Contains("Disconnected"));
		Assert.Equal(new[] { "Disconnected" }, events);
		Assert.False(connector.IsConnected);
		Assert.Equal("refused-key", (string)JObject.Parse(server.Received.Single(m => m.Contains("\"op\":\"login\"")))["args"]["subaccount"]);
		Assert.DoesNotContain(server.ReceivedHttp, l => l.StartsWith("GET /account"));
		connector.Disconnect();
	}

	/// <summary>
	/// Lowercase hex HMAC-SHA256, keyed with the UTF-8 bytes of the same secret Create puts into
	/// the settings. The two must match for the signature checks to pass.
	/// </summary>
	private static string Sign(string text)
	{
		using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("test-secret"));
		return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	/// <summary>
	/// Null stays null instead of becoming an empty SecureString, so a missing key reaches the
	/// settings as null.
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
	/// Same deadline logic as the other tests' WaitUntil: the condition is checked first, then the
	/// deadline, with a 20 ms poll.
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
