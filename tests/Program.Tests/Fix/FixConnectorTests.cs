/*
 * Runs the FixConnector against a Counterparty listening on loopback, and builds the connector
 * from QuikFixConnectorSettings. Each test instance gets its own port. The constructor feeds the
 * Connected, Disconnected and Error events into one blocking queue of strings, so Next reads them
 * in the order they arrived. Assertions read Counterparty.Received under a lock on that
 * collection. The Exante tests build a second connector on the same port through
 * ExanteFixConnectorSettings, with separate comp IDs for orders and prices. Dispose disconnects
 * the shared connector before it stops the counterparty.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using BRARIVIA.Fix;
using FixCounterparty;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Utils.Common.Network;
using Xunit;

namespace Program.Tests.Fix;

/// <summary>
/// The FIX connector's jobs against the FIX 4.4 counterparty stand-in (stubs/FixCounterparty) on loopback and the run's
/// input (examples/ConnectorRun/runs/fix/fix-input.json), the connector made by the QUIK settings as the platform makes
/// it; Exante's portfolio through the Exante settings.
/// </summary>
public sealed class FixConnectorTests : IDisposable
{
    /// <summary>
    /// Shared by every instance. Interlocked.Increment returns the new value, so the first instance
    /// listens on 19891, the next on 19892, and no two instances share a port.
    /// </summary>
    private static int _port = 19890;
    /// <summary>
    /// One timeout used by Next, Find, ConnectExante and WaitUntil.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private readonly int _sessionPort;
    private readonly Counterparty _counterparty;
    private readonly FixConnector _connector;
    /// <summary>
    /// The connector's handlers add to this queue from whatever thread raises the event. The test
    /// thread blocks on it through Next.
    /// </summary>
    private readonly BlockingCollection<string> _events = new();

    public FixConnectorTests()
    {
        var port = _sessionPort = Interlocked.Increment(ref _port);
        // Each tuple pairs a target comp ID with the sender the connector uses. "run-login" is the
        // QUIK Login, and "run-orders" and "run-prices" are the Exante sender comp IDs set in
        // ConnectExante. The counterparty's log goes to TextWriter.Null, and its input file is
        // read from the test output folder.
        _counterparty = Counterparty.Start(port, new[] { ("INET", "run-login"), ("EXANTE", "run-orders"), ("EXANTE_QUOTES", "run-prices") }, TextWriter.Null,
            Path.Combine(AppContext.BaseDirectory, "Fix", "stand-in", "fix-input.json"));
        // The endpoint uses this instance's port. The login and password set here are the values
        // the logon test expects in the Logon message.
        var settings = new QuikFixConnectorSettings { EndPoint = $"127.0.0.1:{port}".ToEndPoint(), Login = "run-login", Password = "run-pass".ToSecureString(), IsMarketDataEnabled = true };
        // CreateConnector takes the temp directory as its folder argument. The cast is needed
        // because the tests reach FixConnector members such as Login.
        _connector = (FixConnector)settings.CreateConnector(Path.GetTempPath());
        _connector.Connected += () => _events.Add("connected");
        _connector.Disconnected += () => _events.Add("disconnected");
        // An error becomes "error " plus its message, so tests compare the exact text, for example
        // "error Login is invalid".
        _connector.Error += e => _events.Add("error " + e.Message);
    }

    public void Dispose()
    {
        // The connector disconnects first, so its session ends while the counterparty is still
        // running.
        _connector.Disconnect();
        _counterparty.Dispose();
    }

    /// <summary>
    /// On timeout this returns the string "timeout" instead of throwing. A failed Assert.Equal then
    /// shows "timeout" as the actual value.
    /// </summary>
    private string Next() => _events.TryTake(out var e, Wait) ? e : "timeout";

    private void Connect()
    {
        // The first event must be "connected". An error or a disconnect arriving first fails the
        // test here.
        _connector.Connect();
        Assert.Equal("connected", Next());
    }

    [Fact]
    public void Connect_LogsOnWithItsLogin_AndAsksHeartbeatsEvery30Seconds()
    {
        Connect();
        Assert.True(_connector.IsConnected);
        // The pause gives the connector time to send anything extra. With a 30-second heartbeat
        // interval, no Heartbeat or TestRequest should go out within one second.
        Thread.Sleep(TimeSpan.FromSeconds(1));
        QuickFix.FIX44.Logon logon;
        lock (_counterparty.Received)
        {
            // Single also proves the connector logged on exactly once.
            logon = _counterparty.Received.OfType<QuickFix.FIX44.Logon>().Single();
            Assert.DoesNotContain(_counterparty.Received, m => m is QuickFix.FIX44.Heartbeat or QuickFix.FIX44.TestRequest);
        }
        Assert.Equal(("run-login", "run-pass", 30), (logon.Username.Obj, logon.Password.Obj, logon.HeartBtInt.Obj));
    }

    [Fact]
    public void Connect_WithoutLogin_IsRefusedBeforeAnyMessage()
    {
        // An empty login must be rejected before anything is sent. The test checks for the Error
        // event and for an empty Received list.
        _connector.Login = "";
        _connector.Connect();
        Assert.Equal("error Login is invalid", Next());
        lock (_counterparty.Received)
            Assert.Empty(_counterparty.Received);
    }

    /// <summary>
    /// Attaches a SearchSecuritiesResult handler that is never detached, then waits for one result
    /// and requires exactly one security in it. With no result, or with zero or several securities,
    /// the test fails.
    /// </summary>
    private Security Find(string code, FixConnector connector = null)
    {
        connector ??= _connector;
        var found = new BlockingCollection<Security[]>();
        // Each result is copied to an array, so later changes to the source cannot alter what the
        // test reads.
        connector.SearchSecuritiesResult += (_, _, s) => found.Add(s.ToArray());
        connector.SearchSecurities(new SecurityFilter { Code = code });
        Assert.True(found.TryTake(out var securities, Wait));
        return Assert.Single(securities);
    }

    private Security FindSber() => Find("SBER");

    [Fact]
    public void SearchSecurities_TakesTheListedSecurityWithItsExchangeAndCfiType()
    {
        Connect();
        var security = FindSber();
        Assert.Equal(("SBER", "MOEX", SecType.Stock), (security.Code, security.Exchange, security.Type));
        Assert.Equal(0.01m, security.TickSize);
    }

    [Fact]
    public void Connect_BringsTheAccountsMoneyAndItsPosition_BeforeItsSecurityIsLookedUp()
    {
        // the position report comes before any search: the security it makes counts in lots of one
        Connect();

        // The position report can arrive after Connected, so the test polls instead of asserting
        // right away.
        WaitUntil(() => _connector.Positions.Any());
        var portfolio = Assert.Single(_connector.Portfolios);
        // BlockedMargin is nullable, so the expected value is cast to decimal? for the tuple
        // comparison to match.
        Assert.Equal(("run-account", 150000m, (decimal?)12000m, 250m, 46.5m), (portfolio.AccountID, portfolio.Balance, portfolio.BlockedMargin, portfolio.ClosedPnL, portfolio.OpenPnL));
        var position = Assert.Single(_connector.Positions);
        Assert.Equal(("run-account", "SBER", 10m), (position.AccountID, position.Security.Code, position.Volume));
    }

    /// <summary>
    /// Both endpoints point at this instance's counterparty port. ApplySettings runs on the new
    /// connector before Connect. The connector waits on its own ManualResetEventSlim, because
    /// _events is fed only by _connector. The caller must Disconnect the returned connector, since
    /// Dispose handles only _connector.
    /// </summary>
    private FixConnector ConnectExante()
    {
        var settings = new ExanteFixConnectorSettings
        {
            AccountType = ExanteAccountTypes.Live,
            OrdersEndPoint = $"127.0.0.1:{_sessionPort}".ToEndPoint(), OrdersSenderCompID = "run-orders", OrdersTargetCompID = "EXANTE",
            PriceEndPoint = $"127.0.0.1:{_sessionPort}".ToEndPoint(), PriceSenderCompID = "run-prices", PriceTargetCompID = "EXANTE_QUOTES",
            Password = "run-pass".ToSecureString(),
        };
        var connector = (FixConnector)settings.CreateConnector(Path.GetTempPath());
        settings.ApplySettings(connector);
        var connected = new ManualResetEventSlim();
        connector.Connected += connected.Set;
        connector.Connect();
        Assert.True(connected.Wait(Wait));
        return connector;
    }

    [Fact]
    public void Exante_SearchFindsTheSecurityItsListGives()
    {
        var connector = ConnectExante();
        var security = Find("SBER", connector);
        Assert.Equal(("SBER", "MOEX", 0.01m), (security.Code, security.Exchange, security.TickSize));
        connector.Disconnect();
    }

    [Fact]
    public void Exante_PortfolioRowsGiveTheAccountWhichAnOrderGoesOutWith()
    {
        var connector = ConnectExante();
        // The test waits for the portfolio row carrying OpenPnL 46.5 and for a position, so both
        // reports have been applied before the single-item asserts.
        WaitUntil(() => connector.Portfolios.Any(p => p.OpenPnL == 46.5m) && connector.Positions.Any());
        var portfolio = Assert.Single(connector.Portfolios);
        Assert.Equal(("run-account", 150000m, (decimal?)12000m), (portfolio.AccountID, portfolio.Balance, portfolio.BlockedMargin));
        var position = Assert.Single(connector.Positions);
        Assert.Equal(("SBER", 10m, 295.5m, 46.5m), (position.SecurityId, position.Volume, position.AveragePrice, position.UnrealizedPnL));

        // The search's list gives the security its Exante symbol, which the order names.
        var searched = new ManualResetEventSlim();
        connector.SearchSecuritiesResult += (_, _, _) => searched.Set();
        connector.SearchSecurities(new SecurityFilter { Code = "SBER" });
        Assert.True(searched.Wait(Wait));

        // The order carries a Portfolio, not an AccountID. The NewOrderSingle's Account must
        // therefore come from that portfolio's "run-account".
        var order = new Order { Security = position.Security, Portfolio = portfolio, Direction = OrderDirections.Sell, Type = OrderTypes.Limit, QuantityToFill = 2, Price = 301 };
        connector.RegisterOrder(order);
        WaitUntil(() => order.State == OrderStates.Active);
        QuickFix.FIX44.NewOrderSingle sent;
        lock (_counterparty.Received)
            sent = _counterparty.Received.OfType<QuickFix.FIX44.NewOrderSingle>().Single();
        Assert.Equal(("run-account", "SBER", 2m), (sent.Account.Obj, sent.SecurityID.Obj, sent.OrderQty.Obj));
        connector.Disconnect();
    }

    /// <summary>
    /// The condition is checked before the deadline, so one that is already true returns at once.
    /// Otherwise it is polled every 10 ms until ten seconds pass, and then the test fails with
    /// "timed out".
    /// </summary>
    private static void WaitUntil(Func<bool> condition)
    {
        var end = DateTime.UtcNow + Wait;
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void SubscribeToMarketData_GivesTheSnapshotsTradeAndBook()
    {
        Connect();
        var security = FindSber();
        var trades = new BlockingCollection<Trade>();
        var depths = new BlockingCollection<MarketDepth[]>();
        _connector.NewTrades += ts => { foreach (var t in ts) trades.Add(t); };
        _connector.MarketDepthsUpdate += ds => depths.Add(ds.ToArray());

        // The flags are combined, so one call asks for both trades and the book.
        _connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

        Assert.True(trades.TryTake(out var trade, Wait));
        Assert.Equal((2m, 300.15m), (trade.Volume, trade.Price));
        Assert.True(depths.TryTake(out var book, Wait));
        // The book is compared as a sequence, so the bid level must come before the ask level.
        Assert.Equal(new[] { (MarketDataType.Bid, 5m, 300.10m), (MarketDataType.Ask, 7m, 300.20m) },
            book.Select(d => (d.Type, d.Volume, d.Price)));
    }

    [Fact]
    public void RegisterThenCancel_FollowsTheOrderFromActiveToDone()
    {
        Connect();
        var security = FindSber();
        var states = new BlockingCollection<(OrderStates, decimal)>();
        // Each OrderChanged call records the state and the unfilled quantity. The test then takes
        // them in order: first Active with 1 unfilled, then Done with 0.
        _connector.OrderChanged += o => states.Add((o.State, o.Unfilled));
        var order = new Order { Security = security, AccountID = "run-account", Direction = OrderDirections.Buy, Type = OrderTypes.Limit, QuantityToFill = 1, Price = 300 };

        _connector.RegisterOrder(order);
        Assert.True(states.TryTake(out var active, Wait));
        Assert.Equal((OrderStates.Active, 1m), active);
        QuickFix.FIX44.NewOrderSingle sent;
        lock (_counterparty.Received)
            sent = _counterparty.Received.OfType<QuickFix.FIX44.NewOrderSingle>().Single();
        Assert.Equal((QuickFix.Fields.Side.BUY, QuickFix.Fields.OrdType.LIMIT, 300m, 1m), (sent.Side.Obj, sent.OrdType.Obj, sent.Price.Obj, sent.OrderQty.Obj));

        _connector.CancelOrder(order);
        Assert.True(states.TryTake(out var done, Wait));
        Assert.Equal((OrderStates.Done, 0m), done);
        // The Id given back to the order is "ord-" followed by the ClOrdID the connector sent.
        Assert.Equal("ord-" + sent.ClOrdID.Obj, order.Id);
    }
}
