/*
 * Drives PlazaConnector end to end against the local input file that the static constructor names
 * through the CGATE_INPUT environment variable. Create builds the settings without running their
 * constructor, fills in the values a run needs, gives the connector its own temporary data folder
 * and lets the settings apply themselves. Connected adds the connect and waits until the connector
 * is online with its two futures listed. Each test then subscribes to connector events, makes a
 * call, waits with a ten-second limit through WaitUntil or an event, asserts, and disconnects.
 */
extern alias plaza2;

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using plaza2::BRARIVIA.Plaza2;
using plaza2::BRARIVIA.Plaza2.Schemas;
using OBVENO.DataFeedsCore;
using Utils.Common.Network;
using Xunit;

namespace Program.Tests.Plaza2;

/// <summary>
/// The Plaza2 connector's jobs against the CGate stand-in and the run's input (examples/ConnectorRun/runs/plaza2).
/// The platform's way in stops before the connector: the settings' constructor parses its default router address
/// ("EN-US") and throws, and PlazaConnector.Init, which OnCreateConnector calls first, calls kernel32's
/// SetDllDirectory. So the test does the rest of what CreateConnector does: the connector as OnCreateConnector
/// makes it, the settings' values applied by the settings themselves.
/// </summary>
public sealed class PlazaConnectorTests
{
	/// <summary>
	/// This is the upper bound for every wait in the class, both the event waits and WaitUntil's
	/// polling.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// This runs before the first test, so every connector created here reads the same input; the
	/// missing-router test changes the variable and restores it afterwards.
	/// </summary>
	static PlazaConnectorTests()
		=> Environment.SetEnvironmentVariable("CGATE_INPUT", Path.Combine(AppContext.BaseDirectory, "Plaza2", "stand-in", "cgate-input.json"));

	internal static PlazaConnector Create(Action<PlazaConnectorSettings> change = null)
	{
		// The settings' constructor is skipped, so every field it would fill stays at its default
		// unless it is set below; change runs last and can override any of these values.
		var settings = (PlazaConnectorSettings)RuntimeHelpers.GetUninitializedObject(typeof(PlazaConnectorSettings));
		settings.AppName = "run";
		settings.IsMarketDataEnabled = true;
		settings.UseTransactions = true;
		settings.AggrScheme = MarketDepthAggrSchemes.FutAggr5;
		settings.OnlySystemTrades = true;
		settings.UseMicex = true;
		settings.UseTradesSnapshot = true;
		settings.RouterAddress = "127.0.0.1:4001".ToEndPoint();
		settings.Servers = new PlazaConnectorSettings.ServersList { "127.0.0.1:4001" };
		change?.Invoke(settings);

		// Revisions are saved for the three trade streams listed; the resume test depends on the
		// deals revision being kept under DataPath.
		var connector = new PlazaConnector { SaveRevisions = { [SchemeType.FutDeals] = true, [SchemeType.McxCcTrades] = true, [SchemeType.McxTrades] = true } };
		// A new folder for each connector keeps the revisions saved by one test from reaching
		// another.
		connector.DataPath = Directory.CreateTempSubdirectory("plaza2-").FullName;
		settings.ApplySettings(connector);
		return connector;
	}

	internal static PlazaConnector Connected(Action<PlazaConnectorSettings> change = null)
	{
		var connector = Create(change);
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		// The wait continues until the connector is online and lists exactly two securities, so
		// callers can look securities up right away.
		WaitUntil(() => connector.IsOnline && connector.Securities.Count() == 2);
		return connector;
	}

	/// <summary>
	/// Polls the condition every 10 ms and fails the test with "timed out" once Wait has passed
	/// without the condition turning true.
	/// </summary>
	internal static void WaitUntil(Func<bool> condition)
	{
		var end = DateTime.UtcNow + Wait;
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			Thread.Sleep(10);
		}
	}

	/// <summary>
	/// Returns the one security with that code; when none matches, the exception lists every
	/// security as code/SecurityId/Instrument, so the failure shows what was listed instead.
	/// </summary>
	private static Security Security(IDataFeedConnector connector, string code) => connector.Securities.SingleOrDefault(s => s.Code == code) ?? throw new Exception(string.Join(",", connector.Securities.Select(s => s.Code + "/" + s.SecurityId + "/" + s.Instrument)));

	[Fact]
	public void Connect_lists_the_plain_futures_with_their_limits_and_leaves_out_spreads_and_options()
	{
		var connector = Connected();

		var security = Security(connector, "RIH7");
		// Only RIH7 and SiH7 are listed, so the spreads and options in the input are left out.
		Assert.Equal(new[] { "RIH7", "SiH7" }, connector.Securities.Select(s => s.Code).OrderBy(c => c));
		Assert.Equal((101L, "RTS-3.27", SecType.Fut, 10m, 13.5m, 95000m, 105000m, new DateTime(2027, 3, 18, 18, 50, 0)),
			(security.IsinId, security.Instrument, security.Type, security.TickSize, security.TickCost, security.MinPrice, security.MaxPrice, security.Expiration));
		connector.Disconnect();
	}

	[Fact]
	public void The_deals_come_as_trades_without_the_off_system_ones()
	{
		var connector = Create();
		var trades = new ConcurrentQueue<string>();
		connector.NewTrades += ts => { foreach (var t in ts) trades.Enqueue(FormattableString.Invariant($"{t.Id} {t.Security.Code} {t.OrderDirection} {t.Volume}@{t.Price} oi {t.OpenInterest}")); };

		connector.Connect();

		WaitUntil(() => trades.Count == 2);
		// After the two expected trades the test waits another 300 ms, so a third, off-system
		// trade would have time to arrive and fail the exact comparison below.
		Thread.Sleep(300);
		Assert.Equal(new[] { "9001 RIH7 Sell 2@100495 oi 154000", "9002 RIH7 Buy 1@100500 oi 154001" }, trades);
		connector.Disconnect();
	}

	[Fact]
	public void A_second_connect_on_the_same_data_folder_resumes_from_the_saved_revisions()
	{
		var first = Create();
		var trades = new ConcurrentQueue<long>();
		first.NewTrades += ts => { foreach (var t in ts) trades.Enqueue(t.Id); };
		first.Connect();
		WaitUntil(() => trades.Count == 2);
		var disconnected = new ManualResetEventSlim();
		first.Disconnected += disconnected.Set;
		first.Disconnect();
		// The first connection must be fully down before the second one opens the same data
		// folder.
		Assert.True(disconnected.Wait(Wait));

		var second = Create();
		second.DataPath = first.DataPath;
		var again = new ConcurrentQueue<long>();
		second.NewTrades += ts => { foreach (var t in ts) again.Enqueue(t.Id); };
		var connected = new ManualResetEventSlim();
		second.Connected += connected.Set;
		second.Connect();

		// The deals stream opens at the revision the first connection saved: its deals do not come again.
		Assert.True(connected.Wait(Wait));
		// There is no event to wait for here, so the stream gets half a second after Connected
		// before the test checks that no trade came again.
		Thread.Sleep(500);
		Assert.Empty(again);
		second.Disconnect();
	}

	[Fact]
	public void Subscribing_gives_the_book_then_its_online_changes()
	{
		var connector = Connected();
		var book = new ConcurrentDictionary<string, decimal>();
		var updates = 0;
		connector.MarketDepthsUpdate += depths =>
		{
			foreach (var d in depths)
			{
				// A zero volume removes the level from the local book and any other volume sets
				// it, so book mirrors the depth the connector has sent.
				if (d.Volume == 0)
					book.TryRemove(FormattableString.Invariant($"{d.Type} {d.Price}"), out _);
				else
					book[FormattableString.Invariant($"{d.Type} {d.Price}")] = d.Volume;
			}
			Interlocked.Increment(ref updates);
		};

		connector.SubscribeToMarketData(Security(connector, "RIH7"), SubscriptionType.MarketDepth);

		// The snapshot's four levels, then the stream's online changes: the best bid grows to 8, the best ask goes.
		WaitUntil(() => book.Count == 3 && book.GetValueOrDefault("Bid 100490") == 8);
		Assert.Equal(new[] { "Ask 100510 7", "Bid 100480 10", "Bid 100490 8" }, book.Select(p => FormattableString.Invariant($"{p.Key} {p.Value}")).OrderBy(t => t));
		// The handler counts each event it receives, and at least three are expected across the
		// snapshot and the online changes.
		Assert.True(updates >= 3);
		connector.Disconnect();
	}

	private static string Text(MarketDepth d) => FormattableString.Invariant($"{d.Type} {d.Price} {d.Volume}");

	[Fact]
	public void The_account_comes_with_its_money_variation_margin_and_position()
	{
		var connector = Connected();

		// The test waits for the variation margin to reach 1250.5 and for a position to appear,
		// because both can arrive after the connect.
		WaitUntil(() => connector.Portfolios.Any(p => p.OpenPnL == 1250.5m) && connector.Positions.Any());
		var portfolio = connector.Portfolios.Single();
		Assert.Equal(("AB12001", 1012500m, 2500m), (portfolio.AccountID, portfolio.Balance, portfolio.ClosedPnL));
		var position = connector.Positions.Single();
		Assert.Equal(("AB12001", "RIH7", 2m), (position.AccountID, position.Security.Code, position.Volume));
		connector.Disconnect();
	}

	[Fact]
	public void An_order_is_registered_then_cancelled()
	{
		var connector = Connected();
		WaitUntil(() => connector.Portfolios.Any());
		// The session opens its publisher one reconnect delay (3 s) after its reply listener; a post before is lost.
		Thread.Sleep(3500);
		// This is a limit buy of 2 at 100400 for the listed RIH7, on the account's only portfolio.
		var order = new Order { Security = Security(connector, "RIH7"), Portfolio = connector.Portfolios.Single(), Direction = OrderDirections.Buy, Type = OrderTypes.Limit, QuantityToFill = 2, Price = 100400 };

		connector.RegisterOrder(order);
		WaitUntil(() => order.State == OrderStates.Active);
		Assert.NotNull(order.Id);
		Assert.Equal(2m, order.Unfilled);

		connector.CancelOrder(order);
		WaitUntil(() => order.State == OrderStates.Done);
		// The cancel ends the order with nothing filled, so Unfilled is still the full 2.
		Assert.Equal(2m, order.Unfilled);
		connector.Disconnect();
	}

	[Fact]
	public void An_order_placed_before_fills_in_two_parts()
	{
		var connector = Connected();

		// The order with ExtId 5 comes from the input, not from this test; once it is Done, an
		// Unfilled of 0 shows that its whole quantity of 3 was filled.
		WaitUntil(() => connector.Orders.Any(o => o.ExtId == 5 && o.State == OrderStates.Done));
		var order = connector.Orders.Single(o => o.ExtId == 5);
		Assert.Equal(("500", "SiH7", OrderDirections.Sell, 92010m, 3m, 0m), (order.Id, order.Security.Code, order.Direction, order.Price, order.QuantityToFill, order.Unfilled));
		connector.Disconnect();
	}

	[Fact]
	public void An_order_the_exchange_refuses_fails_with_its_reply()
	{
		var connector = Connected();
		WaitUntil(() => connector.Portfolios.Any());
		// This is the same wait as in the registering test, so the post is not lost before the
		// publisher opens.
		Thread.Sleep(3500);
		var failed = new BlockingCollection<string>();
		connector.OrdersRegisterFailed += (message, _) => failed.Add(message);
		// The connector never listed this security, and the refusal for its instrument has to come
		// back through OrdersRegisterFailed.
		var security = new Security { Code = "XXH7", Instrument = "XX-3.27", Type = SecType.Fut };

		connector.RegisterOrder(new Order { Security = security, Portfolio = connector.Portfolios.Single(), Direction = OrderDirections.Sell, Type = OrderTypes.Limit, QuantityToFill = 1, Price = 10 });

		Assert.True(failed.TryTake(out var text, Wait));
		Assert.Contains("instrument 'XX-3.27' not found", text);
		connector.Disconnect();
	}

	[Fact]
	public void A_search_for_an_unknown_security_ends_with_the_connectors_error()
	{
		var connector = Connected();
		var results = new BlockingCollection<Exception>();
		// The error reaches the handler as the second argument; the other two arguments are
		// ignored.
		connector.SearchSecuritiesResult += (_, error, _) => results.Add(error);

		connector.SearchSecurities(new SecurityFilter { Code = "NOPE" });

		Assert.True(results.TryTake(out var error, Wait));
		// Using error?.Message keeps a null error from throwing here, so a missing error fails on
		// the comparison instead.
		Assert.Equal("609704944", error?.Message);
		connector.Disconnect();
	}

	[Fact]
	public void The_internal_router_wants_a_login()
	{
		var errors = new BlockingCollection<Exception>();
		// Only UseInternalRouter differs from Create's defaults; the connect is then expected to
		// raise Error.
		var connector = Create(s => s.UseInternalRouter = true);
		connector.Error += errors.Add;

		connector.Connect();

		Assert.True(errors.TryTake(out var error, Wait));
		Assert.Equal("609704398", error.Message);
		connector.Disconnect();
	}

	[Fact]
	public void A_router_that_is_not_there_ends_the_connect()
	{
		var input = Environment.GetEnvironmentVariable("CGATE_INPUT");
		// Pointing CGATE_INPUT at a file that does not exist leaves no router to reach; the
		// finally block restores the value for the tests that run later.
		Environment.SetEnvironmentVariable("CGATE_INPUT", input + ".missing");
		try
		{
			var connector = Create();
			var errors = new BlockingCollection<Exception>();
			var disconnected = new ManualResetEventSlim();
			connector.Error += errors.Add;
			connector.Disconnected += disconnected.Set;

			connector.Connect();

			Assert.True(errors.TryTake(out var error, Wait));
			Assert.Contains("Unreachable", error.Message);
			// After the error the connector must also raise Disconnected and report that it is not
			// connected.
			Assert.True(disconnected.Wait(Wait));
			Assert.False(connector.IsConnected);
		}
		finally
		{
			Environment.SetEnvironmentVariable("CGATE_INPUT", input);
		}
	}

	[Fact]
	public void Disconnect_reports_the_connector_out()
	{
		var connector = Connected();
		var disconnected = new ManualResetEventSlim();
		connector.Disconnected += disconnected.Set;

		connector.Disconnect();

		// Disconnect must raise Disconnected within Wait and leave IsConnected false.
		Assert.True(disconnected.Wait(Wait));
		Assert.False(connector.IsConnected);
	}
}
