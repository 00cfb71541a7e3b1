/*
 * Drives the Phemex connector through its settings against a local server started for each test
 * from a folder. The connector's private address table is rewritten by reflection, so REST goes
 * over http and websocket traffic over ws on that server's port. Connected waits for the Connected
 * event, Sign recomputes the HMAC-SHA256 signature the connector should send, and WaitUntil polls
 * for state that arrives asynchronously. The tests read back what the server received to check
 * login signing, subscriptions and order bodies. Some tests call private processing methods
 * directly to feed book and fill pushes without going through the server.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Threading;
using BRARIVIA.Phemex;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Phemex;

/// <summary>
/// The Phemex connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect, against the loopback stand-in with the run's folder (examples/ConnectorRun/runs/phemex).
/// Its addresses are no setting: the test points the connector's own address table at the stand-in.
/// </summary>
public sealed class PhemexConnectorTests
{
	/// <summary>
	/// The folder the local server is built from, relative to the test output.
	/// </summary>
	private const string Folder = "Phemex/stand-in";

	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// key may be null for a connection without account access. The secret is fixed so that Sign
	/// can recompute the signatures.
	/// </summary>
	private static PhemexConnector Create(StandIn server, string key)
	{
		var secret = new SecureString();
		foreach (var c in "test-secret")
			secret.AppendChar(c);
		var settings = new PhemexConnectorSettings { IsMarketDataEnabled = true, Key = key, Secret = secret };
		var connector = (PhemexConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		// Each property of the private _config object is set to an address. Names containing Api
		// get the server's HTTP root, and all others its ws path, both on the server's port.
		var config = typeof(PhemexConnector).GetField("_config", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connector);
		foreach (var property in config.GetType().GetProperties())
			property.SetValue(config, property.Name.Contains("Api") ? $"http://127.0.0.1:{server.Port}/" : $"ws://127.0.0.1:{server.Port}/ws");
		return connector;
	}

	/// <summary>
	/// Fails the test unless Connected arrives within Wait.
	/// </summary>
	private static PhemexConnector Connected(StandIn server, string key)
	{
		var connector = Create(server, key);
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	/// <summary>
	/// Lowercase hex of HMAC-SHA256 keyed with the test secret, the form the login params and
	/// request headers are compared against.
	/// </summary>
	private static string Sign(string text) =>
		Convert.ToHexString(new HMACSHA256(Encoding.UTF8.GetBytes("test-secret")).ComputeHash(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

	/// <summary>
	/// Polls every 50 ms until the condition holds and fails once Wait has passed; used where the
	/// outcome is state rather than an event.
	/// </summary>
	private static void WaitUntil(Func<bool> condition)
	{
		var end = DateTime.UtcNow + Wait;
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			Thread.Sleep(50);
		}
	}

	[Fact]
	public void Connect_loads_the_products_logs_in_and_subscribes_the_account_channels()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server, "test-key");

		// The product list gives three securities. Ordinal ordering puts the lowercase sBTCUSDT
		// after the uppercase codes.
		Assert.Equal(new[] { "BTCUSD", "BTCUSDT", "sBTCUSDT" }, connector.Securities.Select(s => s.Code).OrderBy(c => c, StringComparer.Ordinal));
		// the login signs the key and its expiry, a private request its path, query, expiry and body
		var login = JObject.Parse(server.Received.Single(m => m.Contains("user.auth")))["params"];
		// The auth params are, by index, API_KEY, the key, the signature and the expiry.
		Assert.Equal(("API_KEY", "test-key"), ((string)login[0], (string)login[1]));
		// The signed text is the key followed by the expiry number from params[3].
		Assert.Equal(Sign("test-key" + (long)login[3]), (string)login[2]);
		// Each recorded HTTP line holds the method and path, then " <- ", then headers joined by
		// "; ".
		var headers = server.ReceivedHttp.Single(l => l.StartsWith("GET /spot/wallets <- ")).Split("; ");
		string Header(string name) => headers.Single(h => h.Contains(name + ": ")).Split(": ")[1];
		// The wallet request has no query or body, so its signed text is the path followed by the
		// expiry.
		Assert.Equal(Sign("/spot/wallets" + Header("x-phemex-request-expiry")), Header("x-phemex-request-signature"));
		// The public product request carries no access token header.
		Assert.DoesNotContain("x-phemex-access-token", server.ReceivedHttp.Single(l => l.StartsWith("GET /public/products <- ")));
		// The account channels are subscribed after Connected, so the test polls for the
		// subscription before disconnecting.
		WaitUntil(() => server.Received.Any(m => m.Contains("aop.subscribe")));
		connector.Disconnect();
	}

	[Fact]
	public void Products_become_the_securities_and_an_unknown_security_is_not_found()
	{
		using var server = new StandIn(Folder);
		// A null key means a market-data-only connection.
		var connector = Connected(server, null);
		var results = new BlockingCollection<(Exception, Security[])>();
		connector.SearchSecuritiesResult += (f, e, s) => results.Add((e, s.ToArray()));

		connector.SearchSecurities(new SecurityFilter { Code = "sBTCUSDT" });

		Assert.True(results.TryTake(out var found, Wait));
		var spot = Assert.Single(found.Item2);
		// The spot pair has tick 0.01, lot 0.000001, BTC as base and USDT as quote.
		Assert.Equal(("PhemexSpot", SecType.Crypto, 0.01m, 0.000001m, "BTC", "USDT"), (spot.Exchange, spot.Type, spot.TickSize, spot.LotSize, spot.BaseCurrency, spot.QuoteCurrency));
		var contract = connector.Securities.Single(s => s.Code == "BTCUSD");
		// The inverse contract has USD as base and BTC as quote, the reverse of the spot pair,
		// with tick 0.5, lot 1 and tick cost 1.
		Assert.Equal(("PhemexInverse", SecType.CryptoFutures, 0.5m, 1m, 1m, "USD", "BTC"),
			(contract.Exchange, contract.Type, contract.TickSize, contract.LotSize, contract.TickCost, contract.BaseCurrency, contract.QuoteCurrency));
		// Without a key, no wallet request is made.
		Assert.DoesNotContain(server.HttpRequests, r => r.Contains("wallets"));

		connector.SearchSecurities(new SecurityFilter { Code = "ETHUSD" });
		Assert.True(results.TryTake(out var unknown, Wait));
		// An unknown code comes back as an error result that names the expression.
		Assert.Equal("No securities found for expression: ETHUSD", unknown.Item1.Message);
		// without an account the securities get no portfolios or positions
		Assert.Empty(connector.Portfolios);
		Assert.Empty(connector.Positions);
		connector.Disconnect();
	}

	[Fact]
	public void A_spot_base_amount_converts_to_its_quote_cost()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, null);
		var spot = connector.Securities.Single(s => s.Code == "sBTCUSDT");

		// 0.5 BTC at 35000 costs 17500 USDT, whatever the pair's tick cost (0.01)
		Assert.Equal(17500m, connector.ConvertCurrency(spot, "BTC", "USDT", 0.5m, 35000m));
		connector.Disconnect();
	}

	[Fact]
	public void Trades_and_depth_of_a_subscribed_security()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, null);
		var trades = new ConcurrentQueue<Trade>();
		var depths = new ConcurrentQueue<string>();
		connector.NewTrades += t => { foreach (var x in t) trades.Enqueue(x); };
		connector.MarketDepthsUpdate += d => depths.Enqueue(string.Join(", ", d.Select(x => $"{x.Type} {x.Volume:0.#########}@{x.Price:0.##}")));

		// the connector's trade channel is its Tick subscription, its book the Books one
		connector.SubscribeToMarketData(connector.Securities.Single(s => s.Code == "BTCUSD"), SubscriptionType.Tick | SubscriptionType.Books);

		// Both trades and both book updates come from the server's answers to the subscription, so
		// they are polled.
		WaitUntil(() => trades.Count == 2 && depths.Count == 2);
		// a contract's trade and book quantities come in contracts, as its orders and positions do
		Assert.Equal(new[] { (TradeDirection.Buy, 35000.5m, 10m), (TradeDirection.Sell, 34999.5m, 5m) },
			trades.Select(t => (t.OrderDirection, t.Price, t.Volume)));
		// The first update is a full book; in the second, an ask volume of 0 takes the level at
		// 35001 out.
		Assert.Equal(new[]
		{
			"Bid 200@35000, Bid 50@34999, Ask 100@35001, Ask 300@35002",
			"Bid 70@35000.5, Ask 0@35001",
		}, depths);
		// The trade channel is subscribed with the symbol alone, the book channel with the symbol
		// and true.
		Assert.Contains(server.Received, m => m.Contains("\"method\":\"trade.subscribe\"") && m.Contains("[\"BTCUSD\"]"));
		Assert.Contains(server.Received, m => m.Contains("\"method\":\"orderbook.subscribe\"") && m.Contains("[\"BTCUSD\",true]"));
		connector.Disconnect();
	}

	[Fact]
	public void A_trades_and_book_request_subscribes_the_book_once()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, null);
		var depths = new ConcurrentQueue<string>();
		connector.MarketDepthsUpdate += d => depths.Enqueue(string.Join(", ", d.Select(x => $"{x.Type} {x.Volume:0.#########}@{x.Price:0.##}")));

		connector.SubscribeToMarketData(connector.Securities.Single(s => s.Code == "BTCUSD"), SubscriptionType.Trades | SubscriptionType.Books);

		// Both book updates arrive even though only one book subscription is sent.
		WaitUntil(() => depths.Count == 2);
		// Trades and Books go to the same book channel, which is subscribed once
		Assert.Single(server.Received, m => m.Contains("\"method\":\"orderbook.subscribe\""));
		Assert.DoesNotContain(server.Received, m => m.Contains("trade.subscribe"));
		connector.Disconnect();
	}

	/// <summary>
	/// Calls the private ProcessDepth with a push built in the test. With (1m, 1m) the raw numbers
	/// come out unchanged: an ask of {35001, 100} gives 100@35001, as the expected strings show.
	/// </summary>
	private static void Depth(PhemexConnector connector, string symbol, string type, long[][] asks)
		=> typeof(PhemexConnector).GetMethod("ProcessDepth", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(connector,
			new object[] { symbol, (1m, 1m), new BRARIVIA.Phemex.WsMessages.Pushes.WsDepthPush { Symbol = symbol, Type = type, Book = new() { Asks = asks } } });

	[Fact]
	public void A_book_snapshot_of_one_security_keeps_the_book_of_another()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, null);
		var depths = new ConcurrentQueue<string>();
		connector.MarketDepthsUpdate += d => depths.Enqueue(string.Join(", ", d.Select(x => $"{x.Security.Code} {x.Type} {x.Volume}@{x.Price}")));

		Depth(connector, "BTCUSD", "snapshot", new[] { new[] { 35001L, 100L } });
		Depth(connector, "BTCUSDT", "snapshot", new[] { new[] { 35002L, 3L } });
		// BTCUSD's level leaves its book, which BTCUSDT's snapshot left as it was
		Depth(connector, "BTCUSD", "incremental", new[] { new[] { 35001L, 0L } });

		// Each call raises one depth update, tagged with its own security.
		Assert.Equal(new[] { "BTCUSD Ask 100@35001", "BTCUSDT Ask 3@35002", "BTCUSD Ask 0@35001" }, depths);
		connector.Disconnect();
	}

	[Fact]
	public void The_account_push_gives_the_portfolios_the_position_and_the_orders_states()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, "test-key");

		// The account push arrives after connecting, and the position with non-zero volume is the
		// one it carries.
		WaitUntil(() => connector.Positions.Any(p => p.Volume != 0));
		var position = connector.Positions.Single(p => p.Volume != 0);
		Assert.Equal(("BTCUSD", "BTC-C", 100m, 35000m, 0.0001m), (position.Security.Code, position.Portfolio.AccountID, position.Volume, position.AveragePrice, position.RealizedPnL));
		var contract = connector.Portfolios.Single(p => p.AccountID == "BTC-C");
		// The contract account BTC-C and the spot account USDT-S each become a portfolio, with
		// balance and blocked margin from the push.
		Assert.Equal((1m, 0.02m, 0.009m), (contract.Balance, contract.BlockedMargin, contract.ClosedPnL));
		var spot = connector.Portfolios.Single(p => p.AccountID == "USDT-S");
		Assert.Equal((1520m, 20m), (spot.Balance, spot.BlockedMargin));
		// the push's orders, placed outside the platform, by their exchange ids: their state from the push's
		// status, their side, price, quantity and what is left of them; a sell entry as well as a buy one
		WaitUntil(() => connector.Orders.Count() == 2);
		var order = connector.Orders.Single(o => o.Id == "ord-77");
		// Unfilled 15 of QuantityToFill 20 leaves 5 filled.
		Assert.Equal((OrderStates.Active, OrderDirections.Buy, 34000m, 20m, 15m), (order.State, order.Direction, order.Price, order.QuantityToFill, order.Unfilled));
		var sell = connector.Orders.Single(o => o.Id == "ord-78");
		Assert.Equal((OrderStates.Done, OrderDirections.Sell, 30m), (sell.State, sell.Direction, sell.QuantityToFill));
		connector.Disconnect();
	}

	[Fact]
	public void A_contract_fill_of_an_order_the_platform_placed_reaches_its_trades_and_the_order()
	{
		using var server = new StandIn(Folder);
		// Create rather than Connected, so the handler is attached before Connect and the order is
		// registered as soon as the connection comes up.
		var connector = Create(server, "test-key");
		// the platform places its order as the connection comes up, under the id the push's fill names
		var order = new Order { ExtId = 77, Direction = OrderDirections.Buy, Type = OrderTypes.Limit, QuantityToFill = 20m, Price = 34000m };
		connector.Connected += () =>
		{
			order.Security = connector.Securities.Single(s => s.Code == "BTCUSD");
			// The contract's portfolio is the single one GetPortfolios returns for this security.
			order.Portfolio = connector.GetPortfolios(order.Security).Single();
			connector.RegisterOrder(order);
		};
		connector.Connect();

		// The first trade comes from the account push and is matched to this order through ExtId
		// 77.
		WaitUntil(() => connector.MyTrades.Any());
		var trade = connector.MyTrades.Single();
		Assert.Same(order, trade.Order);
		Assert.Equal((OrderDirections.Buy, 5m, 34000m, "BTC-C"), (trade.OrderDirection, trade.Volume, trade.Price, trade.Portfolio.AccountID));

		// after the push's fill (5 at 34000) the order fills 3 at 33999.5 (8 in all), then 2 at 33999 (10 in all)
		void Fill(string method, object data) => typeof(PhemexConnector).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(connector, new[] { data });
		// The contract push carries scaled integers: ExecPriceEp 339995000 is 33999.5 times
		// 10,000, as the expected trades show.
		Fill("ProcessContractTrade", new BRARIVIA.Phemex.WsMessages.Pushes.ContractOrder { ClOrdID = "77", Symbol = "BTCUSD", Currency = "BTC", Side = "Buy", ExecID = "exec-2", ExecQty = 3, CumQty = 8, ExecPriceEp = 339995000, PriceEp = 340000000 });
		// The hedged push carries its numbers as strings, with Rp prices unscaled: 33999.
		Fill("ProcessHedgedTrade", new BRARIVIA.Phemex.WsMessages.Pushes.OrderP { ClOrdID = "77", Symbol = "BTCUSD", Currency = "BTC", Side = "Buy", ExecID = "exec-3", ExecQty = "2", CumQty = "10", ExecPriceRp = "33999", PriceRp = "34000" });

		// Ordered by trade id, the volumes are 5 + 3 + 2 = 10, the last CumQty.
		Assert.Equal(new[] { (5m, 34000m), (3m, 33999.5m), (2m, 33999m) }, connector.MyTrades.OrderBy(t => t.Id).Select(t => (t.Volume, t.Price)));
		connector.Disconnect();
	}

	[Fact]
	public void A_limit_order_is_placed_under_its_ext_id_and_cancelled_by_the_exchanges_id()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, "test-key");
		var security = connector.Securities.Single(s => s.Code == "BTCUSD");
		var order = new Order
		{
			Security = security,
			Portfolio = connector.GetPortfolios(security).Single(),
			Direction = OrderDirections.Buy,
			Type = OrderTypes.Limit,
			QuantityToFill = 10m,
			Price = 34000.5m,
		};

		connector.RegisterOrder(order);
		// State changes follow the server's answers, so they are polled.
		WaitUntil(() => order.State == OrderStates.Active);
		connector.CancelOrder(order);
		// The cancel is awaited as the Done state.
		WaitUntil(() => order.State == OrderStates.Done);

		var body = JObject.Parse(server.ReceivedHttp.Single(l => l.StartsWith("POST /orders/create <- {")).Split(" <- ")[1]);
		// clOrdID is the platform's ExtId, and priceEp is 34000.5 times 10,000 = 340005000.
		// Quantity goes as a whole number of contracts.
		Assert.Equal(("BTCUSD", order.ExtId.ToString(), "Buy", "Limit", 340005000L, 10L), ((string)body["symbol"], (string)body["clOrdID"], (string)body["side"], (string)body["ordType"], (long)body["priceEp"], (long)body["orderQty"]));
		// The server's order id is "ord-" plus the ExtId, and the cancel request names it as
		// orderID.
		Assert.Equal("ord-" + order.ExtId, order.Id);
		Assert.Contains(server.HttpRequests, r => r == $"DELETE /orders/cancel?symbol=BTCUSD&orderID=ord-{order.ExtId}");
		connector.Disconnect();
	}

	[Fact]
	public void A_refused_login_fails_the_connection_before_the_account_channels()
	{
		using var server = new StandIn(Folder);
		// The server refuses this key.
		var connector = Create(server, "refused-key");
		var errors = new BlockingCollection<Exception>();
		var disconnected = new ManualResetEventSlim();
		connector.Error += errors.Add;
		connector.Disconnected += disconnected.Set;

		connector.Connect();

		Assert.True(errors.TryTake(out var error, Wait));
		// A refused login surfaces as a TimeoutException.
		Assert.IsType<TimeoutException>(error);
		Assert.True(disconnected.Wait(Wait));
		Assert.False(connector.IsConnected);
		Assert.Contains(server.Received, m => m.Contains("user.auth"));
		// No account channel subscription follows the failed login.
		Assert.DoesNotContain(server.Received, m => m.Contains("aop.subscribe"));
		// Disconnect is still called after the failed connection, as cleanup.
		connector.Disconnect();
	}
}
