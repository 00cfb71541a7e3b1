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
/// The FIX connector's jobs against the FIX 4.4 counterparty stand-in (stubs/FixCounterparty) on loopback, the
/// connector made by the QUIK settings as the platform makes it.
/// </summary>
public sealed class FixConnectorTests : IDisposable
{
    private static int _port = 19890;
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private readonly Counterparty _counterparty;
    private readonly FixConnector _connector;
    private readonly BlockingCollection<string> _events = new();

    public FixConnectorTests()
    {
        var port = Interlocked.Increment(ref _port);
        _counterparty = Counterparty.Start(port, new[] { ("INET", "run-login") }, TextWriter.Null);
        var settings = new QuikFixConnectorSettings { EndPoint = $"127.0.0.1:{port}".ToEndPoint(), Login = "run-login", Password = "run-pass".ToSecureString(), IsMarketDataEnabled = true };
        _connector = (FixConnector)settings.CreateConnector(Path.GetTempPath());
        _connector.Connected += () => _events.Add("connected");
        _connector.Disconnected += () => _events.Add("disconnected");
        _connector.Error += e => _events.Add("error " + e.Message);
    }

    public void Dispose()
    {
        _connector.Disconnect();
        _counterparty.Dispose();
    }

    private string Next() => _events.TryTake(out var e, Wait) ? e : "timeout";

    private void Connect()
    {
        _connector.Connect();
        Assert.Equal("connected", Next());
    }

    [Fact]
    public void Connect_LogsOnWithItsLogin()
    {
        Connect();
        Assert.True(_connector.IsConnected);
        QuickFix.FIX44.Logon logon;
        lock (_counterparty.Received)
            logon = _counterparty.Received.OfType<QuickFix.FIX44.Logon>().Single();
        Assert.Equal("run-login", logon.Username.Obj);
        Assert.Equal("run-pass", logon.Password.Obj);
    }

    [Fact]
    public void Connect_WithoutLogin_IsRefusedBeforeAnyMessage()
    {
        _connector.Login = "";
        _connector.Connect();
        Assert.Equal("error Login is invalid", Next());
        lock (_counterparty.Received)
            Assert.Empty(_counterparty.Received);
    }

    private Security FindSber()
    {
        var found = new BlockingCollection<Security[]>();
        _connector.SearchSecuritiesResult += (_, _, s) => found.Add(s.ToArray());
        _connector.SearchSecurities(new SecurityFilter { Code = Counterparty.Symbol });
        Assert.True(found.TryTake(out var securities, Wait));
        return Assert.Single(securities);
    }

    [Fact]
    public void SearchSecurities_TakesTheListedSecurityWithItsExchangeAndCfiType()
    {
        Connect();
        var security = FindSber();
        Assert.Equal(("SBER", "MOEX", SecType.Stock), (security.Code, security.Exchange, security.Type));
        Assert.Equal(0.01m, security.TickSize);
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

        _connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

        Assert.True(trades.TryTake(out var trade, Wait));
        Assert.Equal((2m, 300.15m), (trade.Volume, trade.Price));
        Assert.True(depths.TryTake(out var book, Wait));
        Assert.Equal(new[] { (MarketDataType.Bid, 5m, 300.10m), (MarketDataType.Ask, 7m, 300.20m) },
            book.Select(d => (d.Type, d.Volume, d.Price)));
    }

    [Fact]
    public void RegisterThenCancel_FollowsTheOrderFromActiveToDone()
    {
        Connect();
        var security = FindSber();
        var states = new BlockingCollection<(OrderStates, decimal)>();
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
        Assert.Equal("ord-" + sent.ClOrdID.Obj, order.Id);
    }
}
