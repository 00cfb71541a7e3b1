/*
 * Runs the SBE connector against a local server on the loopback address and checks what the
 * platform sees: the account, the position, searched securities, book and trade updates, order
 * states and fills, refusals reported as errors, and the portfolio reset. The server's Received
 * log records the requests the connector sent. xUnit makes a new instance of the class for each
 * test, so each test gets its own server. Dispose disconnects every connector built by Create and
 * then stops the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using BRARIVIA.Sbe;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.Sbe;

/// <summary>
/// The SBE connector's jobs as the platform drives them (ConnectorRun's steps), against the simulation server's
/// stand-in answering from the tests' input (Sbe/stand-in/sbe-input.json): connect and the account with its position,
/// a security's search, its book and trades, an order registered, followed and cancelled, and the errors the
/// connector reports.
/// </summary>
public sealed class SbeConnectorTests : IDisposable
{
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
	/// <summary>
	/// Made with each test instance and listening on its own Port. Create points every connector at
	/// this port.
	/// </summary>
	private readonly SbeStandIn _server = new SbeStandIn();
	/// <summary>
	/// Create records every connector here so that Dispose can disconnect all of them, including
	/// those whose test failed part way.
	/// </summary>
	private readonly List<SbeConnector> _connectors = new List<SbeConnector>();

	/// <summary>
	/// All connectors share the system temporary folder as their data path. The cast fails if the
	/// settings ever create a different connector type.
	/// </summary>
	private SbeConnector Create(string password)
	{
		var secure = new SecureString();
		foreach (var c in password)
			secure.AppendChar(c);
		var settings = new SbeConnectorSettings
		{
			EndPoint = new IPEndPoint(IPAddress.Loopback, _server.Port),
			Login = "test-login",
			Password = secure,
			IsMarketDataEnabled = true,
		};
		var connector = (SbeConnector)settings.CreateConnector(System.IO.Path.GetTempPath());
		settings.ApplySettings(connector);
		_connectors.Add(connector);
		return connector;
	}

	/// <summary>
	/// Both handlers are added before Connect. Waiting for the first PortfoliosChanged as well as
	/// Connected means the account is listed before the test reads Portfolios.
	/// </summary>
	private static void Connect(SbeConnector connector)
	{
		var connected = new ManualResetEventSlim();
		var portfolio = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.PortfoliosChanged += _ => portfolio.Set();
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		Assert.True(portfolio.Wait(Wait));
	}

	/// <summary>
	/// The event only says that a search ended. The security is then taken from Securities, and
	/// Single fails if that code is missing or appears more than once.
	/// </summary>
	private static Security Find(SbeConnector connector, string code)
	{
		var found = new ManualResetEventSlim();
		connector.SearchSecuritiesResult += (_, _, _) => found.Set();
		connector.SearchSecurities(new SecurityFilter { Code = code, Exchange = "CME" });
		Assert.True(found.Wait(Wait));
		return connector.Securities.Single(s => s.Code == code);
	}

	[Fact]
	public void Connects_with_its_account_and_position_finds_a_security_and_streams_its_book_and_trades()
	{
		var connector = Create("test-pass");
		var depths = new List<MarketDepth>();
		var trades = new List<Trade>();
		var traded = new ManualResetEventSlim();
		// The events come on the connector's threads, so the lists are locked both when they are
		// filled and when they are read.
		connector.MarketDepthsUpdate += d => { lock (depths) depths.AddRange(d); };
		connector.NewTrades += t => { lock (trades) trades.AddRange(t); traded.Set(); };

		Connect(connector);
		var security = Find(connector, "ES");
		connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		Assert.True(traded.Wait(Wait));
		var portfolio = connector.Portfolios.Single();
		Assert.Equal(("test-login", 1L, 80000m, 1000m), (portfolio.AccountID, portfolio.ObvenoId, portfolio.Balance, portfolio.OpenPnL));
		var position = connector.Positions.Single();
		// The position refers to the same security object the search returned and to the account's
		// portfolio.
		Assert.Equal((security, portfolio, 2m, 4990m, 1000m), (position.Security, position.Portfolio, position.Volume, position.AveragePrice, position.UnrealizedPnL));
		// The security id joins code and exchange with a hyphen, and the tick cost 12.5 comes from
		// the server's reference data.
		Assert.Equal(("ES-CME", "CME", 0.25m, 12.5m), (security.SecurityId, security.Exchange, security.TickSize, security.TickCost));
		lock (depths)
			Assert.Equal(new[] { "Bid 7@4999.75", "Ask 5@5000.25" }, depths.Select(d => $"{d.Type} {d.Volume}@{d.Price}"));
		lock (trades)
			Assert.Equal("Buy 3@5000", trades.Select(t => $"{t.OrderDirection} {t.Volume}@{t.Price}").Single());
		// Each logged request starts with "<-". The subscription carries the server's numeric
		// security id, not the code.
		Assert.Contains(_server.Received, r => r.StartsWith("<- MarketDataRequest security=1 subscribe=TRUE"));
	}

	[Fact]
	public void An_order_is_registered_followed_and_cancelled_and_a_market_order_filled()
	{
		var connector = Create("test-pass");
		Connect(connector);
		var security = Find(connector, "NQ");
		var changes = new List<string>();
		// Counts down once for each order that reaches Done, the cancelled limit and the filled
		// market order. Its Wait only returns true once both have finished.
		var done = new CountdownEvent(2);
		var filled = new ManualResetEventSlim();
		connector.OrderChanged += o =>
		{
			lock (changes)
				changes.Add($"{o.Type} {o.State} {o.Unfilled}");
			if (o.State == OrderStates.Done)
				done.Signal();
		};
		connector.NewMyTrades += _ => filled.Set();

		// Builds identical buy orders of 2 at 99.5 that differ only in type. OCOGroup and Comment
		// are set to non-null texts.
		Order Order(OrderTypes type) => new Order
		{
			Security = security, Portfolio = connector.Portfolios.Single(), Direction = OrderDirections.Buy, Type = type,
			QuantityToFill = 2, Price = 99.5m, OCOGroup = string.Empty, Comment = "test",
		};
		var limit = Order(OrderTypes.Limit);
		connector.RegisterOrder(limit);
		// SpinUntil's result is not checked here. The assert that follows reports the state if the
		// order never became active.
		SpinWait.SpinUntil(() => limit.State == OrderStates.Active, Wait);
		Assert.Equal((OrderStates.Active, "1", "test"), (limit.State, limit.Id, limit.Comment));
		connector.CancelOrder(limit);
		var market = Order(OrderTypes.Market);
		connector.RegisterOrder(market);

		Assert.True(done.Wait(Wait));
		Assert.True(filled.Wait(Wait));
		// A cancelled order keeps what it had left unfilled.
		Assert.Equal((OrderStates.Done, 2m), (limit.State, limit.Unfilled));
		Assert.Equal((OrderStates.Done, 0m), (market.State, market.Unfilled));
		var trade = connector.MyTrades.Single();
		// The market order fills at the book's best ask.
		Assert.Equal((market.Id, 2m, 18000.25m), (trade.Order.Id, trade.Volume, trade.Price));
		// The cancel request carries both the platform's ExtId and the server's order id 1.
		Assert.Contains(_server.Received, r => r.StartsWith($"<- OrderCancelRequest ext={limit.ExtId} order=1"));
	}

	[Fact]
	public void The_server_refusals_reach_the_platform_as_errors()
	{
		// An empty password is refused by the server, not by the connector. The refusal comes back
		// as exactly one Error, followed by Disconnected.
		var refused = Create(string.Empty);
		var errors = new List<Exception>();
		var disconnected = new ManualResetEventSlim();
		refused.Error += errors.Add;
		refused.Disconnected += disconnected.Set;
		refused.Connect();
		Assert.True(disconnected.Wait(Wait));
		Assert.Equal("Empty password", Assert.Single(errors).Message);
		Assert.False(refused.IsConnected);

		var connector = Create("test-pass");
		Connect(connector);
		var security = Find(connector, "CL");
		var failed = new ManualResetEventSlim();
		string reason = null;
		connector.OrdersRegisterFailed += (m, _) => { reason = m; failed.Set(); };
		// A quantity of 0 is sent to the server and rejected there. The rejection reaches
		// OrdersRegisterFailed with the server's reason, and the order's state becomes Failed.
		var order = new Order { Security = security, Portfolio = connector.Portfolios.Single(), Type = OrderTypes.Limit, Price = 70, QuantityToFill = 0, OCOGroup = "", Comment = "" };
		connector.RegisterOrder(order);
		Assert.True(failed.Wait(Wait));
		Assert.Equal(("Quantity 0 is not positive", OrderStates.Failed), (reason, order.State));
	}

	[Fact]
	public void A_portfolio_reset_ends_when_the_server_has_reset_it_and_forgets_its_orders()
	{
		var connector = Create("test-pass");
		Connect(connector);
		var portfolio = connector.Portfolios.Single();
		var security = Find(connector, "GC");
		var order = new Order { Security = security, Portfolio = portfolio, Type = OrderTypes.Limit, Price = 1900, QuantityToFill = 1, OCOGroup = "", Comment = "" };
		connector.RegisterOrder(order);
		Assert.True(SpinWait.SpinUntil(() => order.State == OrderStates.Active, Wait));
		Portfolio reset = null;
		// The handler records the portfolio it is given, so the test can check that the same
		// object is reported as reset.
		connector.PortfolioReseted += p => reset = p;

		// ResetPortfolio returns a task that completes only once the server has confirmed the
		// reset. Wait returns false if that takes longer than the timeout.
		Assert.True(connector.ResetPortfolio(portfolio).Wait(Wait));

		Assert.Same(portfolio, reset);
		Assert.Empty(connector.Orders);
		// The logged reset request ends with the account id and the balance it was reset to.
		Assert.Contains(_server.Received, r => r.StartsWith("<- ResetAccountRequest") && r.EndsWith("account=1 balance=100000"));
	}

	/// <summary>
	/// Disconnects every connector before disposing the server, so none of them is still using the
	/// port when the server stops.
	/// </summary>
	public void Dispose()
	{
		foreach (var connector in _connectors)
			connector.Disconnect();
		_server.Dispose();
	}
}
