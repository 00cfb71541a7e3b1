/*
 * Drives the MT5 connector end to end over a loopback socket. Each test instance starts a
 * commander, a session host on a port of its own, and a background loop that steps a terminal fed
 * with fixed account, symbol, book, tick and position input; it then builds the connector from its
 * settings. Tests gather the connector's events into blocking collections and wait on them for up
 * to ten seconds, so a missing event shows as a timeout rather than a hang. Dispose tears
 * everything down in reverse order: connector, terminal loop, host, commander.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BRARIVIA.Crypto.Exchanges;
using BRARIVIA.MT5;
using MT5Terminal;
using OBVENO.DataFeedsCore;
using Utils.Common.Network;
using Xunit;

namespace Program.Tests.Crypto;

/// <summary>
/// The MT5 connector's jobs as ConnectorRun drives them: the connector made by its settings talks through the
/// StockSharp stand-in's FIX adapter to the MetaTrader 5 terminal stand-in (stubs/MT5Terminal), which hosts 030's
/// Commander and answers its commands from the input below.
/// </summary>
public sealed class MT5ConnectorTests : IDisposable
{
    /// <summary>
    /// Static and bumped atomically, so no two instances in this process share a port; the first
    /// instance gets 19951.
    /// </summary>
    private static int _port = 19950;
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Started before the host and stopped last in Dispose, because the host and the terminal both
    /// work through it.
    /// </summary>
    private readonly ICommander _commander = Terminal.CreateCommander();
    private readonly SessionHost _host;
    private readonly Thread _terminalLoop;
    /// <summary>
    /// Read on the terminal loop thread; volatile so that the loop sees the flag Dispose sets.
    /// </summary>
    private volatile bool _stop;
    private readonly MT5Connector _connector;
    private readonly BlockingCollection<string> _events = new();

    /// <summary>
    /// The book holds one level at 1.1002 with a positive volume and one at 1.0999 with a negative
    /// volume. The market-data fact reads the first as an ask of 5 and the second as a bid of 4.
    /// The single tick carries the sell flag.
    /// </summary>
    private static TerminalInput Input() => new()
    {
        Account = new AccountInfo { Login = 7, Server = "Demo", Currency = "USD", Liverage = 50, Balance = 1000, Equity = 1200, TradeAllowed = true },
        Symbols = new[] { new SymbolInfo { Name = "EURUSD", Digits = 5, PriceStep = 0.00001, VolumeStep = 0.01, ContractSize = 100000 } },
        Books = { ["EURUSD"] = new[] { new PriceVolume { Price = 1.1002, Volume = 5 }, new PriceVolume { Price = 1.0999, Volume = -4 } } },
        Ticks = { ["EURUSD"] = new[] { new TradeTick { Time = new DateTime(2026, 12, 1), Price = 1.1, Volume = 2, Flags = TradeTick.TICK_FLAG_SELL } } },
        Positions = { new PositionInfo { Symbol = "EURUSD", Volume = 1, PriceOpen = 1.095, Profit = 5 } },
    };

    public MT5ConnectorTests()
    {
        var port = Interlocked.Increment(ref _port);
        _commander.Start();
        _host = new SessionHost(_commander, port);
        _host.Start();
        var terminal = new Terminal(_commander, Input(), _ => { });
        // Steps the terminal every 5 ms until _stop is set. It is a background thread, so a hung
        // test does not keep the process alive.
        _terminalLoop = new Thread(() => { while (!_stop) { terminal.Step(); Thread.Sleep(5); } }) { IsBackground = true };
        _terminalLoop.Start();

        var settings = new MT5ConnectorSettings { IsMarketDataEnabled = true, EndPoint = $"127.0.0.1:{port}".ToEndPoint(), ConnectionType = MT5ConnectionTypes.AMP };
        // Each instance gets a fresh temporary data folder.
        _connector = (MT5Connector)settings.CreateConnector(Directory.CreateTempSubdirectory().FullName);
        // A test that sets ConnectionType on the connector after this point overrides the AMP
        // chosen in the settings.
        settings.ApplySettings(_connector);
        _connector.Connected += () => _events.Add("connected");
        _connector.Disconnected += () => _events.Add("disconnected");
        // Errors are recorded by exception type name, which the tests compare as strings.
        _connector.Error += e => _events.Add("error " + e.GetType().Name);
    }

    public void Dispose()
    {
        // Disconnects first, so the connector stops talking before the terminal loop and the host
        // go away.
        _connector.Disconnect();
        _stop = true;
        _terminalLoop.Join();
        _host.Stop();
        _commander.Stop();
    }

    /// <summary>
    /// Returns "timeout" instead of throwing, so an assertion shows a missing event as a mismatched
    /// string.
    /// </summary>
    private string Next() => _events.TryTake(out var e, Wait) ? e : "timeout";

    /// <summary>
    /// Throws with the item type's name, so a timeout says which collection was being waited on.
    /// </summary>
    private static T Take<T>(BlockingCollection<T> items) => items.TryTake(out var item, Wait) ? item : throw new TimeoutException(typeof(T).Name);

    private void Connect()
    {
        _connector.Connect();
        Assert.Equal("connected", Next());
    }

    private (Exception Error, Security[] Found) Search(string code)
    {
        // The handler is attached before the search is sent, so the result cannot arrive unseen;
        // the method then blocks until the result comes.
        var results = new BlockingCollection<(Exception, Security[])>();
        _connector.SearchSecuritiesResult += (_, e, s) => results.Add((e, s.ToArray()));
        _connector.SearchSecurities(new SecurityFilter { Code = code });
        return Take(results);
    }

    private Order Register(decimal quantity, decimal price, BlockingCollection<Order> changes, OrderTypes type = OrderTypes.Limit, decimal triggerPrice = 0)
    {
        var portfolios = new BlockingCollection<Portfolio>();
        _connector.NewPortfolios += ps => { foreach (var p in ps) portfolios.Add(p); };
        var security = Search("EURUSD").Found.Single();
        // Uses a portfolio that is already known, or else waits for NewPortfolios. That handler
        // was attached before Search, so a portfolio raised in the meantime is not missed.
        var portfolio = _connector.Portfolios.FirstOrDefault() ?? Take(portfolios);
        // Attached only after the portfolio is found, so changes collects the order updates from
        // here on.
        _connector.OrderChanged += o => changes.Add(o);
        var order = new Order { Security = security, Portfolio = portfolio, Direction = OrderDirections.Buy, Type = type, QuantityToFill = quantity, Price = price, TriggerPrice = triggerPrice };
        _connector.RegisterOrder(order);
        return order;
    }

    [Fact]
    public void Connect_OpensTheSessionAndIsConnected()
    {
        Connect();
        Assert.True(_connector.IsConnected);
    }

    [Fact]
    public void Connect_WithAConnectionTypeNotListed_RaisesTheError()
    {
        // 7 is not a listed connection type. Connect does not throw; the failure arrives through
        // the Error event.
        _connector.ConnectionType = (MT5ConnectionTypes)7;
        _connector.Connect();
        Assert.Equal("error ArgumentOutOfRangeException", Next());
    }

    [Fact]
    public void Securities_TheTerminalsSymbolsWithTheirSteps()
    {
        Connect();
        var (error, found) = Search("EURUSD");
        Assert.Null(error);
        var security = Assert.Single(found);
        // TickSize and LotSize carry the symbol's price step of 0.00001 and volume step of 0.01.
        Assert.Equal(0.00001m, security.TickSize);
        Assert.Equal(0.01m, security.LotSize);
    }

    [Fact]
    public void Securities_AnUnknownCode_IsReportedNotFound()
    {
        Connect();
        var (error, found) = Search("XAUUSD");
        // An unknown code comes back as an error message with an empty list, not as an exception.
        Assert.Equal("Str2967", error?.Message);
        Assert.Empty(found);
    }

    [Fact]
    public void MarketData_TradesAndDepthOfTheSecurity()
    {
        Connect();
        var trades = new BlockingCollection<Trade>();
        var depths = new BlockingCollection<MarketDepth[]>();
        _connector.NewTrades += ts => { foreach (var t in ts) trades.Add(t); };
        _connector.MarketDepthsUpdate += ds => depths.Add(ds.ToArray());
        // Both subscription kinds are requested at once by combining the flags.
        _connector.SubscribeToMarketData(Search("EURUSD").Found.Single(), SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

        var trade = Take(trades);
        Assert.Equal((TradeDirection.Sell, 1.1m, 2m), (trade.OrderDirection, trade.Price, trade.Volume));
        var depth = Take(depths);
        // The bid comes first, with the sign dropped from its volume (-4 becomes 4).
        Assert.Equal(new[] { (MarketDataType.Bid, 1.0999m, 4m), (MarketDataType.Ask, 1.1002m, 5m) }, depth.Select(d => (d.Type, d.Price, d.Volume)));
    }

    [Fact]
    public void MarketData_ForBcs_TheServerTimeIsThreeHoursOn()
    {
        // Set before Connect so the BCS time rule applies: the tick stamped midnight in the input
        // arrives as 03:00 on the same day.
        _connector.ConnectionType = MT5ConnectionTypes.BCS;
        Connect();
        var trades = new BlockingCollection<Trade>();
        _connector.NewTrades += ts => { foreach (var t in ts) trades.Add(t); };
        _connector.SubscribeToMarketData(Search("EURUSD").Found.Single(), SubscriptionType.TimeAndSales);
        Assert.Equal(new DateTime(2026, 12, 1, 3, 0, 0), Take(trades).Time);
    }

    [Fact]
    public void PortfolioAndPositions_FromTheAccountAndTheTerminalsPositions()
    {
        var positions = new BlockingCollection<Position>();
        // Subscribed before Connect, so positions raised while connecting are caught.
        _connector.NewPositions += ps => { foreach (var p in ps) positions.Add(p); };
        Connect();
        var position = Take(positions);
        Assert.Equal(("EURUSD", 1m, 1.095m), (position.Security.Code, position.Volume, position.AveragePrice));
        var portfolio = Assert.Single(_connector.Portfolios);
        // The account id is the login and the server joined by @: 7 and Demo give 7@Demo.
        Assert.Equal("7@Demo", portfolio.AccountID);
        // Balance fills in after the portfolio appears, so the test waits for it. It reads as the
        // input's equity of 1200, not its balance of 1000.
        SpinWait.SpinUntil(() => portfolio.Balance != 0, Wait);
        Assert.Equal(1200m, portfolio.Balance);
    }

    [Fact]
    public void Order_RestsActiveWithTheTerminalsId_AndIsCancelled()
    {
        Connect();
        var changes = new BlockingCollection<Order>();
        // A buy at 1.0995 sits below the 1.1002 ask, so it does not cross and rests.
        var order = Register(0.5m, 1.0995m, changes);
        Assert.Equal(OrderStates.Active, Take(changes).State);
        // The order's Id is the id the terminal assigned, read back into the order.
        Assert.Equal("1001", order.Id);

        _connector.CancelOrder(order);
        Assert.Equal(OrderStates.Done, Take(changes).State);
        // Cancelled with nothing filled, the whole 0.5 stays unfilled while the state is Done.
        Assert.Equal(0.5m, order.Unfilled);
    }

    [Fact]
    public void Order_CrossingTheBook_FillsAsMyTrade()
    {
        Connect();
        var myTrades = new BlockingCollection<MyTrade>();
        _connector.NewMyTrades += ts => { foreach (var t in ts) myTrades.Add(t); };
        // A buy at 1.1005 crosses the 1.1002 ask and fills at the book price, not at the order's
        // limit.
        var order = Register(0.5m, 1.1005m, new BlockingCollection<Order>());
        var trade = Take(myTrades);
        Assert.Equal((0.5m, 1.1002m), (trade.Volume, trade.Price));
        SpinWait.SpinUntil(() => order.State == OrderStates.Done, Wait);
        Assert.Equal((OrderStates.Done, 0m), (order.State, order.Unfilled));
    }

    [Fact]
    public void Order_AStopLimit_IsPlacedAtItsTriggerPrice()
    {
        Connect();
        var stops = new BlockingCollection<decimal?>();
        // Watches the commander's own messages for the FIX order condition, so the test checks the
        // price actually sent rather than the order object.
        _commander.NewMessage += m => { if (m is StockSharp.Messages.ExecutionMessage { Condition: StockSharp.Fix.FixOrderCondition c }) stops.Add(c.StopPrice); };
        Register(0.5m, 1.1012m, new BlockingCollection<Order>(), OrderTypes.StopLimit, 1.101m);
        // The stop price sent is the trigger of 1.101, not the limit of 1.1012.
        Assert.Equal(1.101m, Take(stops));
    }

    [Fact]
    public void Order_AVolumeOffTheStep_IsRefusedWithTheTerminalsText()
    {
        Connect();
        var failures = new BlockingCollection<string>();
        _connector.OrdersRegisterFailed += (m, _) => failures.Add(m);
        // 0.005 is below the symbol's 0.01 volume step. The failure message is the terminal's text
        // for code 10014.
        var order = Register(0.005m, 1.0995m, new BlockingCollection<Order>());
        Assert.Equal("Invalid volume in the request", Take(failures));
        Assert.Equal(OrderStates.Failed, order.State);
    }
}
