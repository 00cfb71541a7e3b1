/*
 * Runs the BitMEX connector end to end against a loopback exchange server process that answers
 * from a test folder and logs every WebSocket message it receives. Each test starts its own
 * server, builds and connects the connector through its settings, and asserts on the connector's
 * events, its collections and the messages the server saw. The connector's REST requests fail here
 * with UriFormatException, so Connected injects the instrument reply through the connector's own
 * queue. After that reply the connector reports Connected and subscribes the account tables, whose
 * scripted replies drive the portfolio, position, order and fill tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BRARIVIA.Bitmex;
using BRARIVIA.Bitmex.Rest.Models;
using BRARIVIA.Bitmex.SystemMessages;
using BRARIVIA.Bitmex.WebSocket.Common;
using Newtonsoft.Json.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;
using Xunit;

namespace Program.Tests.Bitmex;

/// <summary>
/// The BitMEX connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect, against the loopback stand-in. The connector's REST requests cannot leave the process
/// here (their address and path are hidden strings, which the hider gives as numbers: no URI); where a job needs
/// a REST answer (the instruments), the test hands the connector that answer as its REST client would.
/// </summary>
public sealed class BitmexConnectorTests
{
	/// <summary>
	/// Folder under the test output directory from which the server takes its scripted replies.
	/// </summary>
	private const string Folder = "Bitmex/stand-in";

	/// <summary>
	/// Instrument reply injected in place of the REST answer. The securities test expects only
	/// XBTUSD and XBTH27 from it: the Settled and Unlisted rows give no security, and the
	/// lower-case xbth27 comes out as XBTH27.
	/// </summary>
	private const string Instruments = """
		[{"symbol":"XBTUSD","rootSymbol":"XBT","state":"Open","typ":"FFWCSX","expiry":null,"lotSize":100,"tickSize":0.5,"multiplier":-100000000},
		 {"symbol":"xbth27","rootSymbol":"XBT","state":"Open","typ":"FFCCSX","expiry":"2027-03-26T12:00:00.000Z","lotSize":100,"tickSize":0.5,"multiplier":-100000000},
		 {"symbol":"XBTU26","rootSymbol":"XBT","state":"Settled","typ":"FFCCSX","expiry":"2026-09-25T12:00:00.000Z","lotSize":100,"tickSize":0.5,"multiplier":-100000000},
		 {"symbol":"ETHH27","rootSymbol":"ETH","state":"Unlisted","typ":"FFCCSX","expiry":"2027-03-26T12:00:00.000Z","lotSize":1,"tickSize":0.05,"multiplier":1}]
		""";

	/// <summary>
	/// Points the connector at the server's /realtime WebSocket with market data on and XBT as
	/// display currency. The key parameter lets one test send refused-key, which the server answers
	/// with an error.
	/// </summary>
	private static BitmexConnectorSettings Settings(StandIn server, string key = "test-key") => new BitmexConnectorSettings
	{
		IsMarketDataEnabled = true,
		Address = $"ws://127.0.0.1:{server.Port}/realtime",
		Key = Secure(key),
		Secret = Secure("test-secret"),
		DisplayCurrency = BitmexDisplayCurrencies.Xbt,
	};

	/// <summary>As ConnectorManager does after its licence check: create through the settings, apply them.</summary>
	private static IDataFeedConnector Create(BitmexConnectorSettings settings, LogItems log)
	{
		// The connector is built by its settings and then has the same settings applied to it; the
		// parent logger is set last so its log lands in LogItems.
		var connector = settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		connector.SetParentLoggerSource(log.Logger);
		return connector;
	}

	/// <summary>
	/// Connects as the platform does; the instrument request fails (it cannot be sent here), then the test gives
	/// the connector the instrument answer, after which it reports Connected and subscribes the account's tables.
	/// </summary>
	private static ConnectorWithAnswers Connected(StandIn server, LogItems log)
	{
		// The subclass stands in for CreateConnector so the test can inject replies; settings and
		// logger are set up the same way.
		var connector = new ConnectorWithAnswers();
		Settings(server).ApplySettings(connector);
		connector.SetParentLoggerSource(log.Logger);
		// Both handlers are attached before Connect so that neither event can fire unseen.
		var disconnected = new ManualResetEventSlim();
		var connected = new ManualResetEventSlim();
		connector.Disconnected += disconnected.Set;
		connector.Connected += connected.Set;
		connector.Connect();
		// Connect first ends in Disconnected because the instrument request fails. Waiting here
		// ensures that failure has happened before the reply is injected.
		Assert.True(disconnected.Wait(Wait));
		// Handled like a REST answer, the instrument reply lets the connector build its securities
		// and raise Connected, which the next wait observes.
		connector.Answer(new InstrumentResult { ResponseRaw = Instruments });
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	/// <summary>
	/// Upper bound for every wait in these tests; a wait that runs out fails its assertion instead
	/// of hanging.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	[Fact]
	public void Connect_authenticates_on_the_stream_and_ends_where_the_instrument_request_cannot_be_sent()
	{
		using var server = new StandIn(Folder);
		var log = new LogItems();
		var connector = Create(Settings(server), log);
		var events = new ConcurrentQueue<string>();
		connector.Connected += () => events.Enqueue("Connected");
		connector.Disconnected += () => events.Enqueue("Disconnected");

		connector.Connect();

		// Without the instrument reply the session stops at Disconnected, and the next assertion
		// shows Connected was never raised.
		WaitUntil(() => events.Contains("Disconnected"));
		Assert.Equal(new[] { "Disconnected" }, events);
		Assert.False(connector.IsConnected);
		Assert.Empty(connector.Securities);
		// Exactly one authKey message must have been sent; its args are the key, a nonce and a
		// signature.
		var args = (JArray)JObject.Parse(server.Received.Single(m => m.Contains("\"op\":\"authKey\"")))["args"];
		Assert.Equal("test-key", (string)args[0]);
		using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("test-secret"));
		// The signature is the lower-case hex HMAC-SHA256, keyed with the secret's UTF-8 bytes, of
		// the fixed prefix shown followed by the nonce from args[1]. Recomputing it here ties the
		// connector's signing to that exact text.
		Assert.Equal(Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes("BRARIVIA:" + (long)args[1]))).ToLowerInvariant(), (string)args[2]);
		// The failed instrument request is logged, and no subscribe message goes out before
		// instruments are known.
		Assert.Contains(log.Items, i => i.Message.StartsWith("Failed to retrieve instrument data: System.UriFormatException: Invalid URI"));
		Assert.DoesNotContain(server.Received, m => m.Contains("\"op\":\"subscribe\""));
	}

	[Fact]
	public void Connect_without_a_key_fails_before_opening_the_stream()
	{
		using var server = new StandIn(Folder);
		var settings = Settings(server);
		// A null key makes Secure return null, so the connector is configured without a key.
		settings.Key = null;
		var connector = Create(settings, new LogItems());
		var errors = new ConcurrentQueue<Exception>();
		var disconnected = new ManualResetEventSlim();
		connector.Error += errors.Enqueue;
		connector.Disconnected += disconnected.Set;

		connector.Connect();

		Assert.True(disconnected.Wait(Wait));
		// The missing key surfaces as a single ArgumentNullException for _key on Error, followed
		// by Disconnected. The server receives no WebSocket message at all.
		Assert.Equal("_key", Assert.IsType<ArgumentNullException>(Assert.Single(errors)).ParamName);
		Assert.Empty(server.Received);
	}

	[Fact]
	public void Instruments_become_the_securities_and_an_unknown_security_is_not_found()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, new LogItems());
		var results = new BlockingCollection<(SecurityFilter, Exception, Security[])>();
		// SearchSecurities answers through this event rather than a return value; the blocking
		// collection lets the test wait for each answer in turn.
		connector.SearchSecuritiesResult += (f, e, s) => results.Add((f, e, s.ToArray()));

		var securities = connector.Securities.OrderBy(s => s.Code).ToArray();
		Assert.Equal(new[] { "XBTH27", "XBTUSD" }, securities.Select(s => s.Code));
		// Tick size and lot size come from the instrument rows, and the tick cost is asserted
		// equal to the tick size, 0.5.
		Assert.All(securities, s => Assert.Equal((0.5m, 0.5m, 100m, SecType.Crypto, "BitmexConnector"), (s.TickSize, s.TickCost, s.LotSize, s.Type, s.Exchange)));
		Assert.Equal(new DateTime(2027, 3, 26, 12, 0, 0), securities[0].Expiration.ToUniversalTime());
		// A null expiry leaves Expiration at its default value.
		Assert.Equal(default, securities[1].Expiration);

		// The search ignores case: xbtusd finds XBTUSD.
		connector.SearchSecurities(new SecurityFilter { Code = "xbtusd" });
		Assert.True(results.TryTake(out var found, Wait));
		Assert.Null(found.Item2);
		Assert.Equal("XBTUSD", Assert.Single(found.Item3).Code);

		connector.SearchSecurities(new SecurityFilter { Code = "DOGEUSD" });
		Assert.True(results.TryTake(out var unknown, Wait));
		// An unmatched code still raises the event, with an exception carrying this message and an
		// empty result.
		Assert.Equal("No one instruments found", unknown.Item2.Message);
		Assert.Empty(unknown.Item3);
		connector.Disconnect();
	}

	[Fact]
	public void Trades_and_depth_of_a_subscribed_security()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, new LogItems());
		var depths = new ConcurrentQueue<string>();
		var trades = new ConcurrentQueue<Trade>();
		// Each depth update is flattened to one string, so the whole sequence can be compared in
		// order.
		connector.MarketDepthsUpdate += d => depths.Enqueue(string.Join(", ", d.Select(x => $"{x.Security.Code} {x.Type} {x.Volume}@{x.Price}")));
		connector.NewTrades += t => { foreach (var x in t) trades.Enqueue(x); };

		// One call with both flags produces a single subscribe message carrying all three table
		// arguments checked below.
		connector.SubscribeToMarketData(connector.Securities.Single(s => s.Code == "XBTUSD"), SubscriptionType.MarketDepth | SubscriptionType.TimeAndSales);

		WaitUntil(() => trades.Count == 1);
		var subscription = JObject.Parse(server.Received.Single(m => m.Contains("orderBookL2-")));
		Assert.Equal("subscribe", (string)subscription["op"]);
		Assert.Equal(new[] { "orderBookL2-770916616XBTUSD", "-770920174-770916616XBTUSD", "instrument-770916616XBTUSD" }, subscription["args"].Values<string>());
		// The first update is the snapshot with both sides; later ones carry only the changed
		// level. A removed level appears with volume 0, as in Ask 0@10000.
		Assert.Equal(new[]
		{
			"XBTUSD Ask 200@10000, XBTUSD Ask 300@9999.5, XBTUSD Bid 400@9999",
			"XBTUSD Ask 150@9999.5",
			"XBTUSD Ask 0@10000",
			"XBTUSD Bid 50@9998.5",
		}, depths);
		var trade = trades.Single();
		Assert.Equal(("XBTUSD", TradeDirection.Sell, 300m, 9999.5m, 520000000m), (trade.Security.Code, trade.OrderDirection, trade.Volume, trade.Price, trade.OpenInterest));
		// ToUniversalTime makes the time comparison independent of the machine's time zone.
		Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 2, 500), trade.Time.ToUniversalTime());
		connector.Disconnect();
	}

	[Fact]
	public void Portfolio_and_positions_from_the_account_streams_in_the_display_currency()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, new LogItems());

		// Positions and the wallet balance arrive on separate tables, so the wait needs both
		// conditions.
		WaitUntil(() => connector.Positions.Count() == 2 && connector.Portfolios.Any(p => p.Balance != null));
		// Wallet, position and order are subscribed in one message whose exact text is checked.
		Assert.Contains(server.Received, m => m == "{\"op\":\"subscribe\",\"args\":[\"wallet\",\"position\",\"order\"]}");
		var portfolio = connector.Portfolios.Single();
		// The account number serves as both AccountID and Name, and the balance of 1.5 is in XBT,
		// the display currency set in Settings.
		Assert.Equal(("123456", "123456", 1.5m), (portfolio.AccountID, portfolio.Name, (decimal)portfolio.Balance));
		var positions = connector.Positions.OrderBy(p => p.Security.Code).ToArray();
		// A position with no open quantity is still listed, with zero volume, price and unrealized
		// PnL and only its realized PnL.
		Assert.Equal(("XBTH27", 0m, 0m, 0m, -0.0001m), (positions[0].Security.Code, positions[0].Volume, positions[0].AveragePrice, positions[0].UnrealizedPnL, positions[0].RealizedPnL));
		Assert.Equal(("XBTUSD", 100m, 9990.5m, -0.00025m, 0.0004m), (positions[1].Security.Code, positions[1].Volume, positions[1].AveragePrice, positions[1].UnrealizedPnL, positions[1].RealizedPnL));
		// Every position holds the same portfolio instance the connector lists.
		Assert.All(positions, p => Assert.Same(portfolio, p.Portfolio));
		connector.Disconnect();
	}

	[Fact]
	public void Orders_followed_from_the_order_stream_give_states_and_fills()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, new LogItems());
		var states = new ConcurrentQueue<string>();
		connector.NewOrders += o => { foreach (var x in o) states.Enqueue($"{x.Id} new {x.State}"); };
		// New orders and changes go into one queue, so the sequence of states can be checked.
		connector.OrderChanged += x => states.Enqueue($"{x.Id} {x.State} {x.Unfilled}");

		WaitUntil(() => connector.MyTrades.Count() == 2 && connector.Orders.Any(o => o.State == OrderStates.Done));
		var filled = connector.Orders.Single(o => o.Id == "6ad0f1c2-0001");
		Assert.Equal(("XBTUSD", OrderDirections.Buy, OrderTypes.Limit, 10m, 10000m, 0m), (filled.Security.Code, filled.Direction, filled.Type, filled.QuantityToFill, filled.Price, filled.Unfilled));
		// An order learned only from the stream still receives a non-zero ExtId.
		Assert.NotEqual(0, filled.ExtId);
		var canceled = connector.Orders.Single(o => o.Id == "6ad0f1c2-0002");
		Assert.Equal(("XBTH27", OrderDirections.Sell, OrderStates.Failed), (canceled.Security.Code, canceled.Direction, canceled.State));
		// Distinct drops repeated change events with the same text: the order goes Active with 4
		// unfilled, then Done with 0.
		Assert.Equal(new[] { "6ad0f1c2-0001 Active 4", "6ad0f1c2-0001 Done 0" }, states.Where(s => s.StartsWith("6ad0f1c2-0001 ") && !s.Contains(" new ")).Distinct());
		// Each fill's id is the order id plus the quantity left after it, and its volume is the
		// drop in unfilled. Going from 10 to 4 gives a fill of 6 with id @4, and 4 to 0 gives 4
		// with id @0.
		Assert.Equal(new[] { ("6ad0f1c2-0001@4", 6m, 10000m), ("6ad0f1c2-0001@0", 4m, 10000m) },
			connector.MyTrades.OrderBy(t => t.Time).Select(t => (t.Id, t.Volume, t.Price)));
		// Fills point to the same Order instance the connector keeps in Orders.
		Assert.All(connector.MyTrades, t => Assert.Same(filled, t.Order));
		connector.Disconnect();
	}

	[Fact]
	public void Fills_of_an_order_without_a_price_get_the_price_it_is_later_given()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, new LogItems());
		// The two scripted orders must be in first; the updates below then add a third order.
		WaitUntil(() => connector.Orders.Count() == 2);
		var time = new DateTime(2026, 12, 13, 10, 0, 5, DateTimeKind.Utc);
		// Builds one order-table row for a market buy of 10, varying only status, quantity left
		// and price per step.
		OrderReport Report(string status, decimal leaves, decimal? price) => new OrderReport
		{
			OrderId = "6ad0f1c2-0003", ClOrdId = "", Account = 123456, Symbol = "XBTUSD", Side = "Buy", OrderQty = 10,
			OrdType = "Market", OrdStatus = status, LeavesQty = leaves, SimpleLeavesQty = leaves, Price = price, Timestamp = time,
		};

		// Insert with no price, then a partial fill down to 4 left still without price, then the
		// fill to 0 that finally carries 10000.5.
		connector.Answer(new BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Order.Update { Action = OperationActions.Insert, Data = new[] { Report("New", 10, null) } });
		connector.Answer(new BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Order.Update { Action = OperationActions.Update, Data = new[] { Report("PartiallyFilled", 4, null) } });
		connector.Answer(new BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Order.Update { Action = OperationActions.Update, Data = new[] { Report("Filled", 0, 10000.5m) } });

		WaitUntil(() => connector.MyTrades.Count(t => t.Id.StartsWith("6ad0f1c2-0003@")) == 2);
		// Both fills get 10000.5, including the 6 filled while the price was unknown. Ordering by
		// Id puts @0 before @4.
		Assert.Equal(new[] { ("6ad0f1c2-0003@0", 4m, 10000.5m), ("6ad0f1c2-0003@4", 6m, 10000.5m) },
			connector.MyTrades.Where(t => t.Id.StartsWith("6ad0f1c2-0003@")).OrderBy(t => t.Id).Select(t => (t.Id, t.Volume, t.Price)));
		connector.Disconnect();
	}

	[Fact]
	public void Register_and_cancel_fail_where_the_order_request_cannot_be_sent()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server, new LogItems());
		WaitUntil(() => connector.Orders.Count() == 2);
		var failures = new BlockingCollection<string>();
		// Failures arrive through these events with the exception text as the message, not as
		// exceptions thrown from the calls.
		connector.OrdersRegisterFailed += (m, o) => failures.Add($"register {o.ExtId} {m}");
		connector.OrdersCancelFailed += (m, o) => failures.Add($"cancel {o.ExtId} {m}");
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "XBTUSD"),
			Portfolio = connector.Portfolios.Single(),
			Direction = OrderDirections.Buy,
			Type = OrderTypes.Limit,
			QuantityToFill = 100,
			Price = 9000,
		};

		connector.RegisterOrder(order);
		Assert.True(failures.TryTake(out var registerFailure, Wait));
		connector.CancelOrder(order);
		Assert.True(failures.TryTake(out var cancelFailure, Wait));

		// Registration fails on the REST request and leaves the order Failed. Cancelling it still
		// attempts a request and reports its own failure.
		Assert.StartsWith($"register {order.ExtId} System.UriFormatException: Invalid URI", registerFailure);
		Assert.Equal(OrderStates.Failed, order.State);
		Assert.StartsWith($"cancel {order.ExtId} System.UriFormatException: Invalid URI", cancelFailure);
		connector.Disconnect();
	}

	[Fact]
	public void An_error_on_the_stream_ends_the_session()
	{
		using var server = new StandIn(Folder);
		// With this key the server answers authKey with an error message.
		var connector = Create(Settings(server, "refused-key"), new LogItems());
		var errors = new ConcurrentQueue<Exception>();
		var disconnected = new ManualResetEventSlim();
		connector.Error += errors.Enqueue;
		connector.Disconnected += disconnected.Set;

		connector.Connect();

		Assert.True(disconnected.Wait(Wait));
		// The error arrives once on Error with the server's text, typed
		// FatalConnectionErrorEcxeption and checked by name.
		Assert.Equal("Invalid API Key.", Assert.Single(errors).Message);
		Assert.Equal("FatalConnectionErrorEcxeption", errors.Single().GetType().Name);
		// The server logs (closed) for the WebSocket, showing the connector closed the connection
		// and did not only raise Disconnected.
		WaitUntil(() => server.Received.Contains("(closed)"));
		Assert.False(connector.IsConnected);
	}

	/// <summary>
	/// Polls every 50 ms until the condition holds or Wait passes, then asserts it once more so a
	/// timeout fails the test instead of returning quietly.
	/// </summary>
	private static void WaitUntil(Func<bool> condition)
	{
		var until = DateTime.UtcNow + Wait;
		while (!condition() && DateTime.UtcNow < until)
			Thread.Sleep(50);
		Assert.True(condition());
	}

	/// <summary>
	/// Builds a SecureString one character at a time for the settings; null stays null so a test
	/// can leave the key out.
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

	/// <summary>The connector's log, as the platform's logger receives it.</summary>
	private sealed class LogItems : ILoggerListener
	{
		public LogItems()
		{
			// The logger writes to a file in the temp folder; registering this object as its
			// listener collects every item in Items for assertions.
			Logger = new Logger(Path.Combine(Path.GetTempPath(), "Program.Tests.Bitmex.log"), 1);
			Logger.AddListener(this);
		}

		public Logger Logger { get; }

		public ConcurrentQueue<LoggerItem> Items { get; } = new ConcurrentQueue<LoggerItem>();

		public void Add(LoggerItem item) => Items.Enqueue(item);
	}

	/// <summary>The connector, with a way to hand it an answer of its REST client.</summary>
	private sealed class ConnectorWithAnswers : BitmexConnector
	{
		/// <summary>
		/// Enqueue puts the message on the connector's own incoming queue, so it is handled like
		/// one of the connector's replies.
		/// </summary>
		public void Answer(BaseResponse message) => Enqueue(message);
	}
}
