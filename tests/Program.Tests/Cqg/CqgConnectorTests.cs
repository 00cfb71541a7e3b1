/*
 * Runs the CQG connector against a local TLS StandIn server that answers with the rules CqgFrames
 * writes, and checks what reaches the platform: logon, the contract from the position snapshot,
 * searches, market data, portfolios, an order's life and demo credentials. The constructor writes
 * the rules file, starts the server and builds the connector through its settings. Connected,
 * Disconnected and Error feed shared fields that the tests wait on. xUnit builds a new instance
 * for each test, and Dispose disconnects a connected connector, stops the server and deletes the
 * folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BRARIVIA.Cqg;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Cqg;

/// <summary>
/// The CQG connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect, against the loopback stand-in over TLS (the connector's scheme is wss://), which answers
/// with the frames of <see cref="CqgFrames"/>.
/// </summary>
public sealed class CqgConnectorTests : IDisposable
{
	/// <summary>
	/// The upper bound on every wait in these tests, so a missing answer fails the test instead of
	/// hanging it.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	private readonly string _folder;
	private readonly StandIn _server;
	private readonly CqgConnector _connector;
	/// <summary>
	/// Collects every error the connector raises; a test that expects a clean run asserts it is
	/// empty.
	/// </summary>
	private readonly ConcurrentQueue<Exception> _errors = new ConcurrentQueue<Exception>();
	private readonly ManualResetEventSlim _connected = new ManualResetEventSlim();
	private readonly ManualResetEventSlim _disconnected = new ManualResetEventSlim();

	public CqgConnectorTests()
	{
		// The server is given this folder and its ws/rules.txt, so the rules are written before
		// the server starts.
		_folder = Directory.CreateTempSubdirectory("cqg-stand-in").FullName;
		Directory.CreateDirectory(Path.Combine(_folder, "ws"));
		File.WriteAllText(Path.Combine(_folder, "ws", "rules.txt"), CqgFrames.Rules());
		_server = new StandIn(_folder, "--tls");
		// The shared connector uses the login the rules accept; the refusal test creates its own.
		_connector = Create(CqgFrames.Login);
	}

	/// <summary>As ConnectorManager does after its licence check: create through the settings, apply them.</summary>
	private CqgConnector Create(string login)
	{
		var password = new SecureString();
		foreach (var c in "run-pass")
			password.AppendChar(c);
		var settings = new CqgConnectorSettings { IsMarketDataEnabled = true, EndPoint = $"127.0.0.1:{_server.Port}", Login = login, Password = password };
		// The connector is built and configured only through its settings, with the temporary path
		// as its folder.
		var connector = (CqgConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		// Handlers are attached before any Connect, so no event from the logon is missed.
		connector.Error += _errors.Enqueue;
		connector.Connected += _connected.Set;
		connector.Disconnected += _disconnected.Set;
		return connector;
	}

	/// <summary>
	/// Polls the condition every 20 ms and fails the test with "timed out" once Wait has passed.
	/// </summary>
	private static void WaitFor(Func<bool> condition)
	{
		var end = DateTime.UtcNow + Wait;
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			Thread.Sleep(20);
		}
	}

	/// <summary>Connects and waits for the position snapshot, which brings the contract.</summary>
	private Security ConnectAndGetContract()
	{
		_connector.Connect();
		Assert.True(_connected.Wait(Wait));
		// The contract arrives with the position snapshot, so waiting for a position guarantees
		// the security exists, and Single demands exactly one.
		WaitFor(() => _connector.Positions.Any());
		return _connector.Securities.Single();
	}

	public void Dispose()
	{
		// Disconnects only a connected connector and waits for Disconnected without asserting it.
		if (_connector.IsConnected)
		{
			_connector.Disconnect();
			_disconnected.Wait(Wait);
		}

		_server.Dispose();
		Directory.Delete(_folder, true);
	}

	[Fact]
	public void Connect_logs_on_with_the_settings_login_and_asks_for_accounts_balances_and_trades()
	{
		_connector.Connect();

		Assert.True(_connected.Wait(Wait));
		Assert.True(_connector.IsConnected);
		// The first received message is skipped; each later one loses its four-character prefix
		// and is base64-decoded, and the first decoded request must carry the login.
		WaitFor(() => _server.Received.Length >= 4);
		var received = _server.Received.Skip(1).Select(m => Convert.FromBase64String(m.Substring(4))).ToArray();
		Assert.Contains(CqgFrames.Login, System.Text.Encoding.Latin1.GetString(received[0]));
		Assert.Empty(_errors);
	}

	[Fact]
	public void Connect_with_a_refused_login_reports_the_servers_text_and_disconnects()
	{
		// This connector has its own error queue and Disconnected event, and the shared connector
		// is never connected here, so Dispose leaves it alone.
		var refused = Create(CqgFrames.RefusedLogin);
		var errors = new ConcurrentQueue<Exception>();
		refused.Error += errors.Enqueue;
		var disconnected = new ManualResetEventSlim();
		refused.Disconnected += disconnected.Set;

		refused.Connect();

		Assert.True(disconnected.Wait(Wait));
		Assert.False(refused.IsConnected);
		// The message joins the logon result code's name and the server's text.
		Assert.Equal("Connection error: ResultCodeFailure. Invalid user name or password", errors.Single().Message);
	}

	[Fact]
	public void The_contract_of_the_position_snapshot_becomes_a_security()
	{
		var security = ConnectAndGetContract();

		Assert.Equal("ESZ6", security.Code);
		// The SecurityId is the code and the exchange that the contract title yields, joined by
		// "@".
		Assert.Equal("ESZ6@LME", security.SecurityId);
		Assert.Equal(SecType.Futures, security.Type);
		Assert.Equal(0.25m, security.TickSize);
		// The tick cost is the contract's TickValue of 12.5.
		Assert.Equal(12.5m, security.TickCost);
		Assert.Equal(new DateTime(2026, 12, 18), security.Expiration);
	}

	[Fact]
	public void A_search_resolves_a_known_symbol_and_reports_an_unknown_one_as_not_found()
	{
		_connector.Connect();
		Assert.True(_connected.Wait(Wait));
		var results = new ConcurrentQueue<(string Code, Exception Error, string[] Found)>();
		_connector.SearchSecuritiesResult += (f, e, s) => results.Enqueue((f.Code, e, s.Select(x => x.Code).ToArray()));

		// The next search starts only after this one is answered, so the result queue keeps
		// request order; ESZ6 is sent as its title, which the rules resolve, while NQH7 falls to
		// the not-found rule.
		_connector.SearchSecurities(new SecurityFilter { Code = "ESZ6" });
		WaitFor(() => results.Count == 1);
		_connector.SearchSecurities(new SecurityFilter { Code = "NQH7" });
		WaitFor(() => results.Count == 2);

		var found = results.ToArray();
		Assert.Equal("ESZ6", found[0].Code);
		Assert.Null(found[0].Error);
		Assert.Equal(new[] { "ESZ6" }, found[0].Found);
		Assert.Equal("NQH7", found[1].Code);
		Assert.Equal("Security not found", found[1].Error.Message);
		Assert.Empty(found[1].Found);
	}

	[Fact]
	public void A_subscription_brings_trades_with_their_side_and_the_depth_book_with_its_updates()
	{
		var security = ConnectAndGetContract();
		var trades = new ConcurrentQueue<Trade>();
		// the levels as each update gives them (the depth helper keeps the level objects and zeroes them later)
		var depths = new ConcurrentQueue<(MarketDataType, decimal, decimal)[]>();
		_connector.NewTrades += ts => { foreach (var t in ts) trades.Enqueue(t); };
		// Each update's levels are copied to tuples at once, because the helper reuses the level
		// objects.
		_connector.MarketDepthsUpdate += ds => depths.Enqueue(ds.Select(d => (d.Type, d.Volume, d.Price)).ToArray());

		_connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// Two depth events are expected: the initial book, then the update.
		WaitFor(() => trades.Count == 2 && depths.Count == 2);
		// Scaled prices times the 0.25 tick: 17996 gives 4499 and 17995 gives 4498.75; the first
		// trade's 36,000,500 ms is 10 hours and 500 ms past the base time.
		Assert.Equal(new[] { (TradeDirection.Buy, 3m, 4499m), (TradeDirection.Sell, 1m, 4498.75m) },
			trades.Select(t => (t.OrderDirection, t.Volume, t.Price)));
		Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0, 500), trades.First().Time);
		var book = depths.ToArray();
		// The first event holds only the book quotes: bids 17995 and 17994 (4498.75 and 4498.5),
		// asks 17996 and 17997 (4499 and 4499.25).
		Assert.Equal(new[] { (MarketDataType.Bid, 12m, 4498.75m), (MarketDataType.Bid, 30m, 4498.5m), (MarketDataType.Ask, 7m, 4499m), (MarketDataType.Ask, 25m, 4499.25m) },
			book[0]);
		// the ask at 4499 is gone, and 4498.75 turns from bid to ask: its bid goes first
		Assert.Equal(new[] { (MarketDataType.Ask, 0m, 4499m), (MarketDataType.Bid, 0m, 4498.75m), (MarketDataType.Ask, 4m, 4498.75m) },
			book[1]);
	}

	[Fact]
	public void The_account_gives_a_portfolio_per_currency_with_its_balance_and_the_positions_pnl()
	{
		ConnectAndGetContract();

		var position = _connector.Positions.Single();
		// The snapshot's open lot of 2 at 4490.25 and its closed group's 125.5 give volume,
		// average price and realized PnL.
		Assert.Equal((2m, 4490.25m, 125.5m), (position.Volume, position.AveragePrice, position.RealizedPnL));
		// One portfolio per account plus one per account and currency, both named from the account
		// name, brokerage id and "CQG".
		Assert.Equal(new[] { "Run account@B101@CQG", "Run account@B101@CQG@USD" }, _connector.Portfolios.Select(p => p.AccountID).OrderBy(x => x));
		var usd = _connector.Portfolios.Single(p => p.Currency == Currencies.USD);
		Assert.Equal(position.AccountID, usd.AccountID);
		Assert.Equal(125.5m, usd.ClosedPnL);
		// The statement balance of 10000 plus the closed PnL of 125.5 gives 10125.5.
		Assert.Equal(10125.5m, usd.Balance);
	}

	[Fact]
	public void The_positions_open_pnl_is_the_ticks_from_its_price_to_the_best_bid_at_the_tick_cost()
	{
		var security = ConnectAndGetContract();
		var depths = 0;
		_connector.MarketDepthsUpdate += _ => Interlocked.Increment(ref depths);

		_connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);
		WaitFor(() => depths == 2);

		// 2 long at 4490.25, valued at the bid 4498.75: 34 ticks of 0.25 at 12.5 each, twice
		var position = _connector.Positions.Single();
		Assert.Equal((4498.75m, 850m), (security.BestBidPrice, position.UnrealizedPnL));
	}

	[Fact]
	public void An_order_is_registered_followed_through_its_fill_and_cancelled()
	{
		var security = ConnectAndGetContract();
		var states = new ConcurrentQueue<(OrderStates State, decimal Unfilled, string Id)>();
		var myTrades = new ConcurrentQueue<MyTrade>();
		_connector.OrderChanged += o => states.Enqueue((o.State, o.Unfilled, o.Id));
		_connector.NewMyTrades += ts => { foreach (var t in ts) myTrades.Enqueue(t); };
		// The portfolio without a currency is chosen on purpose; the assertion below shows the
		// connector moving the order to the USD one.
		var order = new Order
		{
			Security = security,
			Portfolio = _connector.Portfolios.First(p => p.Currency == null),
			Direction = OrderDirections.Buy,
			Type = OrderTypes.Limit,
			QuantityToFill = 2,
			Price = 4499,
		};

		_connector.RegisterOrder(order);
		// At least two states and one trade mean both the working answer and the partial fill have
		// arrived.
		WaitFor(() => states.Count >= 2 && myTrades.Count == 1);
		_connector.CancelOrder(order);
		WaitFor(() => states.Any(s => s.State == OrderStates.Done));

		// States without an Id come before the server's answer and are filtered out; unfilled goes
		// 2, then 1 after the fill of 1, and stays 1 when cancelled.
		Assert.Equal(new[] { (OrderStates.Active, 2m, "ORD-1"), (OrderStates.Active, 1m, "ORD-1"), (OrderStates.Done, 1m, "ORD-1") }, states.Where(s => s.Id != null));
		var trade = myTrades.Single();
		Assert.Equal(("T-1", 1m, 4499m), (trade.Id, trade.Volume, trade.Price));
		// the order went out on the portfolio of the contract's currency
		Assert.Equal(Currencies.USD, order.Portfolio.Currency);
		// The last encoded request is the cancel, and it must carry the order's ExtId as text, the
		// ten digits the cancel rule matches.
		var cancel = _server.Received.Last(m => m.StartsWith("b64:")).Substring(4);
		Assert.Contains(order.ExtId.ToString(), System.Text.Encoding.Latin1.GetString(Convert.FromBase64String(cancel)));
	}

	[Fact]
	public void Demo_credentials_come_on_a_socket_of_their_own_and_a_refusal_or_a_missing_name_fails_the_request()
	{
		// Demo credentials go over a socket of their own, so the main connector stays disconnected
		// throughout.
		var obtained = _connector.ObtainDemoCredentials(new DemoCredentials { FirstName = "Ann", LastName = "Lee", Email = "ann@example.org" });
		Assert.True(obtained.Wait(Wait));
		Assert.Equal(("demo-user", "demo-pass", "Ann"), (obtained.Result.Login, obtained.Result.Password, obtained.Result.FirstName));

		var refused = _connector.ObtainDemoCredentials(new DemoCredentials { FirstName = "Bob", LastName = "Roe", Email = CqgFrames.TakenEmail });
		// A refused request faults the task, and Wait wraps the server's text in an
		// AggregateException.
		var error = Assert.Throws<AggregateException>(() => refused.Wait(Wait));
		Assert.Equal("E-mail already used", error.InnerException.Message);

		Task<DemoCredentials> unnamed = null;
		// A missing first name throws before any task is returned, so unnamed stays null.
		var missing = Record.Exception(() => { unnamed = _connector.ObtainDemoCredentials(new DemoCredentials { LastName = "Roe", Email = "bob@example.org" }); });
		Assert.Equal("First name is empty (Parameter 'FirstName')", Assert.IsType<ArgumentNullException>(missing).Message);
		Assert.Null(unnamed);
		Assert.False(_connector.IsConnected);
	}
}
