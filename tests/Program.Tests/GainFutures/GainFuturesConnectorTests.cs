/*
 * Runs the Gain Futures connector against a GFServer that each test starts on a loopback port the
 * system chooses, reading its input from a folder beside the test binaries. The constructor starts
 * the server and Dispose stops it. Create builds the connector through its settings object, and
 * Connect waits for the Connected event. Search, Order and Take wrap the event-to-collection
 * pattern the tests share. The tests follow a contract from lookup through market data to orders,
 * fills and cancels. They also cover the failure paths: a refused login, a closed port and a
 * contract that was never looked up.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading;
using BRARIVIA.GainFutures;
using GFServer;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.GainFutures;

// 021 shows its own global LoginRequest to the tests; this one is the GF API's
using LoginRequest = GF.Api.Impl.LoginRequest;

/// <summary>
/// The Gain Futures connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and
/// apply themselves (127.0.0.1), then Connect, through the GF API stand-in to the GFServer stand-in started in the
/// test on the run's input (examples/ConnectorRun/runs/gainfutures).
/// </summary>
public sealed class GainFuturesConnectorTests : IDisposable
{
	/// <summary>
	/// Timeout for every awaited event in this class.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
	/// <summary>
	/// The server reads its input from a folder under GainFutures in the test output.
	/// </summary>
	private readonly Server _server = new Server(Path.Combine(AppContext.BaseDirectory, "GainFutures", "stand-in"));
	private readonly int _port;

	/// <summary>
	/// Start(0) lets the system pick a free port and returns it, so separate instances do not
	/// collide.
	/// </summary>
	public GainFuturesConnectorTests() => _port = _server.Start(0);

	public void Dispose() => _server.Stop();

	/// <summary>
	/// The port can be overridden so the connect-failure test can aim at a port with no listener.
	/// </summary>
	private IDataFeedConnector Create(string password, int? port = null)
	{
		// The settings take the password as a SecureString, filled one character at a time.
		var secure = new SecureString();
		foreach (var c in password)
			secure.AppendChar(c);
		var settings = new GainFuturesConnectorSettings
		{
			IsMarketDataEnabled = true,
			EndPoint = new IPEndPoint(IPAddress.Loopback, port ?? _port),
			Login = "run-user",
			Password = secure,
		};
		// CreateConnector followed by ApplySettings, with the temp folder as the path
		// CreateConnector takes.
		var connector = settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		return connector;
	}

	/// <summary>
	/// Fails the test unless Connected is raised within Wait.
	/// </summary>
	private IDataFeedConnector Connect()
	{
		var connector = Create("run-pass");
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	/// <summary>
	/// Returns the first result raised after the request: the error and the found securities arrive
	/// together.
	/// </summary>
	private static (Exception Error, Security[] Found) Search(IDataFeedConnector connector, string code)
	{
		var results = new BlockingCollection<(Exception, Security[])>();
		connector.SearchSecuritiesResult += (_, e, s) => results.Add((e, s.ToArray()));
		connector.SearchSecurities(new SecurityFilter { Code = code });
		Assert.True(results.TryTake(out var result, Wait));
		return result;
	}

	/// <summary>
	/// Builds a buy limit order on account RUN-GF-1, which must be among the portfolios made at
	/// connect. Callers change the type or price where needed.
	/// </summary>
	private static Order Order(IDataFeedConnector connector, Security security, decimal quantity, decimal price) => new Order
	{
		Security = security,
		Portfolio = connector.Portfolios.Single(p => p.AccountID == "RUN-GF-1"),
		Direction = OrderDirections.Buy,
		Type = OrderTypes.Limit,
		QuantityToFill = quantity,
		Price = price,
	};

	/// <summary>
	/// Fails the test instead of returning default when nothing arrives in time.
	/// </summary>
	private static T Take<T>(BlockingCollection<T> items)
	{
		Assert.True(items.TryTake(out var item, Wait));
		return item;
	}

	[Fact]
	public void Connect_logs_in_with_the_settings_and_the_users_accounts_become_portfolios()
	{
		var connector = Connect();

		// Each account of the logged-in user becomes a portfolio keyed by AccountID. The GF
		// account object is kept in Data, where its numeric Id is checked.
		Assert.Equal(new[] { "RUN-GF-1", "RUN-GF-2" }, connector.Portfolios.Select(p => p.AccountID).OrderBy(a => a));
		Assert.Equal(1001, ((GF.Api.IAccount)connector.Portfolios.Single(p => p.AccountID == "RUN-GF-1").Data).Id);

		// Disconnect must raise Disconnected and leave IsConnected false.
		var disconnected = new ManualResetEventSlim();
		connector.Disconnected += disconnected.Set;
		connector.Disconnect();
		Assert.True(disconnected.Wait(Wait));
		Assert.False(connector.IsConnected);
	}

	[Fact]
	public void A_refused_login_and_a_server_not_listening_end_the_connection_with_their_reason()
	{
		// Binding port 0 and stopping at once yields a port that was just free and now has no
		// listener, so a connect there is refused.
		using var closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		var closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();

		// Two cases share one check: a wrong password against the live server, and the right
		// password against the closed port. In each case the error message must start with the
		// reason, Disconnected must follow, and no portfolio may remain.
		foreach (var (connector, expected) in new[] { (Create("wrong"), "Invalid user name or password"), (Create("run-pass", closedPort), "Connection refused") })
		{
			var errors = new BlockingCollection<Exception>();
			var disconnected = new ManualResetEventSlim();
			connector.Error += errors.Add;
			connector.Disconnected += disconnected.Set;

			connector.Connect();

			Assert.StartsWith(expected, Take(errors).Message);
			Assert.True(disconnected.Wait(Wait));
			Assert.False(connector.IsConnected);
			Assert.Empty(connector.Portfolios);
		}
	}

	[Fact]
	public void A_search_looks_the_contract_up_on_the_server_and_it_becomes_a_security()
	{
		var connector = Connect();

		var (error, found) = Search(connector, "ESZ6");

		Assert.Null(error);
		var security = Assert.Single(found);
		// The server's contract becomes a security whose Code and SecurityId both take the symbol.
		// Exchange, tick size, tick cost and expiry date come from the contract.
		Assert.Equal(("ESZ6", "ESZ6", "CME", 0.25m, 12.5m, new DateTime(2026, 12, 18)), (security.Code, security.SecurityId, security.Exchange, security.TickSize, security.TickCost, security.Expiration.Date));
		// The returned security is the same instance the connector keeps in Securities.
		Assert.Same(security, Assert.Single(connector.Securities));
	}

	[Fact]
	public void An_unknown_contract_ends_the_search_with_an_error()
	{
		var connector = Connect();

		var (error, found) = Search(connector, "CLF7");

		// A missing contract reports its error through the same result event, with no securities
		// and nothing added to Securities.
		Assert.Equal("Contract not found: CLF7", error?.Message);
		Assert.Empty(found);
		Assert.Empty(connector.Securities);
	}

	[Fact]
	public void A_subscription_streams_the_contracts_trades_and_its_book()
	{
		var connector = Connect();
		// Subscribing needs a looked-up security, so the search comes first.
		var security = Search(connector, "ESZ6").Found.Single();
		var trades = new BlockingCollection<Trade>();
		var depths = new BlockingCollection<MarketDepth[]>();
		connector.NewTrades += ts => ts.ToList().ForEach(trades.Add);
		connector.MarketDepthsUpdate += ds => depths.Add(ds.ToArray());

		connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// The is var pattern takes the item once and compares three of its fields in a single
		// expression.
		Assert.Equal((new DateTime(2026, 12, 13, 12, 0, 1, DateTimeKind.Utc), 6001m, 2m), Take(trades) is var t ? (t.Time, t.Price, t.Volume) : default);
		Assert.Equal((6001.25m, 1m), Take(trades) is var u ? (u.Price, u.Volume) : default);
		var book = Take(depths);
		// The book arrives as one update: bids best first, then asks best first, each level tied
		// to the subscribed security.
		Assert.Equal(new[] { (MarketDataType.Bid, 6001m, 12m), (MarketDataType.Bid, 6000.75m, 20m), (MarketDataType.Ask, 6001.25m, 3m), (MarketDataType.Ask, 6001.5m, 9m) }, book.Select(d => (d.Type, d.Price, d.Volume)));
		Assert.All(book, d => Assert.Same(security, d.Security));
	}

	[Fact]
	public void An_order_that_crosses_the_book_is_followed_through_its_fills_to_done()
	{
		var connector = Connect();
		var security = Search(connector, "ESZ6").Found.Single();
		var changes = new BlockingCollection<(OrderStates, decimal)>();
		var trades = new BlockingCollection<MyTrade>();
		connector.OrderChanged += o => changes.Add((o.State, o.Unfilled));
		connector.NewMyTrades += ts => ts.ToList().ForEach(trades.Add);
		// A buy of 5 at 6001.5 crosses both ask levels, 6001.25 and 6001.5.
		var order = Order(connector, security, 5, 6001.5m);

		connector.RegisterOrder(order);

		// Placed (reported as None), partly filled 3 of 5 at the best ask, filled.
		Assert.Equal(new[] { (OrderStates.None, 0m), (OrderStates.Active, 2m), (OrderStates.Done, 0m) }, new[] { Take(changes), Take(changes), Take(changes) });
		// 3 fill at the best ask of 6001.25, leaving Unfilled 2 in state Active. The remaining 2
		// fill at 6001.5 and the order becomes Done.
		Assert.Equal(new[] { (6001.25m, 3m), (6001.5m, 2m) }, new[] { Take(trades), Take(trades) }.Select(t => (t.Price, t.Volume)));
		Assert.All(connector.MyTrades, t => Assert.Same(order, t.Order));
		// The server's first order id is 1, and it becomes order.Id.
		Assert.Equal("1", order.Id);
	}

	[Fact]
	public void A_market_order_larger_than_the_book_is_rejected_and_fails()
	{
		var connector = Connect();
		var security = Search(connector, "ESZ6").Found.Single();
		var changes = new BlockingCollection<OrderStates>();
		connector.OrderChanged += o => changes.Add(o.State);
		// The price of 0 does not matter once the type is Market. 20 lots exceed the 12 on the ask
		// side (3 + 9).
		var order = Order(connector, security, 20, 0m);
		order.Type = OrderTypes.Market;

		connector.RegisterOrder(order);

		// Placed (reported as None), then rejected: the asks hold 12.
		Assert.Equal(new[] { OrderStates.None, OrderStates.Failed }, new[] { Take(changes), Take(changes) });
	}

	[Fact]
	public void A_resting_order_shows_in_the_book_and_a_cancel_takes_it_out()
	{
		var connector = Connect();
		var security = Search(connector, "ESZ6").Found.Single();
		var depths = new BlockingCollection<MarketDepth[]>();
		var changes = new BlockingCollection<OrderStates>();
		connector.MarketDepthsUpdate += ds => depths.Add(ds.ToArray());
		connector.OrderChanged += o => changes.Add(o.State);
		connector.SubscribeToMarketData(security, SubscriptionType.MarketDepth);
		// The first depth update is the initial book. Taking it leaves the next update as the
		// change the order causes.
		Take(depths);
		// A buy of 2 at 6000.5 is below the best ask, so it rests and adds a bid level.
		var order = Order(connector, security, 2, 6000.5m);

		connector.RegisterOrder(order);
		Assert.Equal(OrderStates.None, Take(changes));
		// Only the changed level is pushed: a bid of 2 at 6000.5.
		Assert.Equal((MarketDataType.Bid, 6000.5m, 2m), Assert.Single(Take(depths)) is var d ? (d.Type, d.Price, d.Volume) : default);

		connector.CancelOrder(order);
		Assert.Equal(OrderStates.Cancelled, Take(changes));
		// The cancel pushes the same level with volume 0.
		Assert.Equal((6000.5m, 0m), Assert.Single(Take(depths)) is var z ? (z.Price, z.Volume) : default);
	}

	[Fact]
	public void An_order_of_a_security_not_looked_up_fails_and_so_does_cancelling_it()
	{
		var connector = Connect();
		var registerFailed = new BlockingCollection<string>();
		var cancelFailed = new BlockingCollection<string>();
		connector.OrdersRegisterFailed += (m, _) => registerFailed.Add(m);
		connector.OrdersCancelFailed += (m, _) => cancelFailed.Add(m);
		// This security was never returned by a search, so the connector has no contract for it.
		var order = Order(connector, new Security { Code = "CLF7" }, 1, 70m);

		connector.RegisterOrder(order);
		Assert.Equal("Contract of CLF7 was not looked up", Take(registerFailed));
		Assert.Equal(OrderStates.Failed, order.State);

		connector.CancelOrder(order);
		// The order never reached the server, so cancelling it fails with its ExtId in the
		// message.
		Assert.Equal($"Order {order.ExtId} was not sent", Take(cancelFailed));
	}
}
