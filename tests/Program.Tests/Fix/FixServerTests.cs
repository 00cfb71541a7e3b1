/*
 * Runs the FIX server on its own loopback port for each test and records every username and
 * password its Login event raises. The server is driven in one of three ways: a QuickFIXn
 * SocketInitiator, a raw TCP socket writing hand-built FIX 4.4 messages, or the FixConnector
 * client. The constructor subscribes the recorder and starts the server. Start configures and
 * launches the initiator, whose Client application writes the credentials into the outgoing Logon.
 * Dispose stops the initiator before the server. Each test waits on blocking collections with a
 * timeout, so a missing event fails a TryTake instead of hanging.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using OBVENO.DataFeedsCore;
using OBVENO.FixServer;
using QuickFix;
using QuickFix.Logger;
using QuickFix.Store;
using QuickFix.Transport;
using Xunit;

namespace Program.Tests.Fix;

/// <summary>
/// The platform's FIX server on loopback, started as its own code starts it (Address, Port, Start), with QuickFIXn's
/// initiator or 027's FixConnector in its OBVENO mode as its client. The server's logon answer holds neither
/// EncryptMethod nor HeartBtInt, which FIX 4.4 requires of a Logon, so QuickFIXn's session refuses it: with QuickFIXn
/// what is checked is what the server makes of the client's logon.
/// </summary>
public sealed class FixServerTests : IDisposable
{
    /// <summary>
    /// Shared by every instance. Each instance takes the next value through Interlocked.Increment,
    /// so tests in parallel or in sequence get distinct ports, the first being 19931.
    /// </summary>
    private static int _port = 19930;
    /// <summary>
    /// Upper bound for waiting on an expected event; the negative checks use a shorter three-second
    /// window.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private readonly FixServer _server;
    private readonly Client _client = new();
    /// <summary>
    /// Field initialisers run before the constructor body, so the port is set when the server is
    /// configured.
    /// </summary>
    private readonly int _port1 = Interlocked.Increment(ref _port);
    /// <summary>
    /// Stays null unless Start runs, which is why Dispose calls it null-conditionally; the
    /// raw-socket and connector tests never set it.
    /// </summary>
    private SocketInitiator _initiator;

    public FixServerTests()
    {
        _server = new FixServer { Address = "127.0.0.1", Port = _port1 };
        // Subscribed before Start so that a logon arriving as soon as the listener opens is not
        // missed. This handler only records the arguments.
        _server.Login += (client, username, password) => _logins.Add((client, username, password));
        _server.Start();
    }

    /// <summary>
    /// Although declared after the constructor, it is initialised with the other field
    /// initialisers, before the constructor body. It therefore exists before the handler above can
    /// run.
    /// </summary>
    private readonly BlockingCollection<(ClientId Client, string Username, string Password)> _logins = new();

    public void Dispose()
    {
        // The client side is stopped before the server.
        _initiator?.Stop(true);
        _server.Stop();
    }

    /// <summary>
    /// Builds a one-session QuickFIXn initiator config aimed at this test's port and starts it. The
    /// username goes to the Client application, which writes it into the Logon QuickFIXn sends.
    /// </summary>
    private void Start(string username)
    {
        _client.Username = username;
        // Equal StartTime and EndTime keep the session schedule open around the clock. The data
        // dictionary is the FIX44.xml beside the test binaries, with validation loosened for
        // user-defined, unknown and out-of-order fields.
        var config = $"""
            [DEFAULT]
            ConnectionType=initiator
            SocketConnectHost=127.0.0.1
            SocketConnectPort={_port1}
            StartTime=00:00:00
            EndTime=00:00:00
            HeartBtInt=30
            ReconnectInterval=60
            UseDataDictionary=Y
            DataDictionary={Path.Combine(AppContext.BaseDirectory, "FIX44.xml")}
            ValidateUserDefinedFields=N
            AllowUnknownMsgFields=Y
            ValidateFieldsOutOfOrder=N
            [SESSION]
            BeginString=FIX.4.4
            SenderCompID=fund1
            TargetCompID=SERVER
            """;
        // The in-memory store and null log write nothing to disk, and sequence numbers start fresh
        // on each run.
        _initiator = new SocketInitiator(_client, new MemoryStoreFactory(), new SessionSettings(new StringReader(config)), new NullLogFactory());
        _initiator.Start();
    }

    [Fact]
    public void Logon_HandsTheClientsIdAndCredentialsToTheLoginHandler()
    {
        // SenderCompID and username agree, so the server is expected to accept the logon and raise
        // Login.
        Start("fund1");
        Assert.True(_logins.TryTake(out var login, Wait));
        // The ClientId carries SenderCompID fund1 and TargetCompID SERVER from the session
        // settings, next to the credentials Client.ToAdmin put into the Logon.
        Assert.Equal(("fund1", "SERVER", "fund1", "run-pass"), (login.Client.SenderId, login.Client.TargetId, login.Username, login.Password));
    }

    [Fact]
    public void Logon_WithAnotherUsernameThanTheSender_ReachesNoLoginHandler()
    {
        // The username differs from SenderCompID fund1, and Login must not be raised within three
        // seconds.
        Start("fund2");
        Assert.False(_logins.TryTake(out _, TimeSpan.FromSeconds(3)));
    }

    [Fact]
    public void AnOrderBeforeTheLogon_ReachesNoOrderHandler_AndOneAfterItCarriesTheClient()
    {
        var orders = new BlockingCollection<OrderRegisterReq>();
        _server.OrderRegisterRequest += orders.Add;
        // A raw socket bypasses QuickFIXn's session, so an application message can go out before
        // any Logon.
        using var tcp = new System.Net.Sockets.TcpClient("127.0.0.1", _port1);
        // Sequence numbers run 1, 2, 3 across the three sends, so the order after the logon goes
        // out as MsgSeqNum 3.
        var seq = 0UL;
        void Send(Message message)
        {
            // The header is overwritten on every send, which lets the same order object be sent
            // twice with a new sequence number.
            message.Header.SetField(new QuickFix.Fields.SenderCompID("fund1"));
            message.Header.SetField(new QuickFix.Fields.TargetCompID("SERVER"));
            message.Header.SetField(new QuickFix.Fields.MsgSeqNum(++seq));
            message.Header.SetField(new QuickFix.Fields.SendingTime(DateTime.UtcNow));
            tcp.GetStream().Write(System.Text.Encoding.ASCII.GetBytes(message.ConstructString()));
        }
        // ClOrdID 7 is the value the final assertion expects as the request's UserExtId.
        var order = new QuickFix.FIX44.NewOrderSingle(new("7"), new("AAPL"), new(QuickFix.Fields.Side.BUY), new(DateTime.UtcNow), new(QuickFix.Fields.OrdType.LIMIT))
        {
            Account = new("fund1"), SecurityExchange = new("NASDAQ"), Price = new(150m), OrderQty = new(1m),
        };

        // Sent before any Logon, so the server must raise no order event for it.
        Send(order);
        Assert.False(orders.TryTake(out _, TimeSpan.FromSeconds(3)));

        // EncryptMethod 0 and HeartBtInt 30, with the credentials the Login recorder receives.
        Send(new QuickFix.FIX44.Logon(new(0), new(30)) { Username = new("fund1"), Password = new("run-pass") });
        // Waiting for Login before the resend ensures the connection is tied to a client when the
        // order arrives.
        Assert.True(_logins.TryTake(out _, Wait));
        Send(order);
        Assert.True(orders.TryTake(out var request, Wait));
        // The event's Client must come from the logged-on connection, and ClOrdID 7 must be parsed
        // as the long 7.
        Assert.Equal(("fund1", 7L), (request.Client?.SenderId, request.Order.UserExtId));
    }

    [Fact]
    public void TheFixConnectorInObvenoMode_LogsOnAndGetsTheSecurityListAndItsTrades()
    {
        var security = new Security { Code = "AAPL", Exchange = "NASDAQ", Type = SecType.Stock, TickSize = 0.01m, LotSize = 1 };
        var time = new DateTime(2026, 12, 11, 19, 57, 17, 660, DateTimeKind.Utc);
        // These handlers answer the requests: a logon reply, a one-item security list, and one
        // trade for any market-data request. Login now has two handlers, the recorder and this
        // one.
        _server.Login += (client, _, _) => _server.SendLogon(client);
        _server.SecurityListRequest += request => _server.Send(request.Client, request.Id, [security]);
        _server.MarketDataRequest += request => _server.Send(request.Client, new Trade { Security = security, Id = 7, Time = time, Price = 150.5m, Volume = 10 });
        // The connector gets the server's loopback port and the credentials the server is given in
        // the other tests.
        var connector = new BRARIVIA.Fix.FixConnector { Address = "127.0.0.1", Port = _port1, Login = "fund1", Password = "run-pass", HeartbeatTimeout = TimeSpan.FromSeconds(30) };
        var results = new BlockingCollection<Security[]>();
        var trades = new BlockingCollection<Trade>();
        var connected = new ManualResetEventSlim();
        connector.Connected += connected.Set;
        connector.SearchSecuritiesResult += (_, _, found) => results.Add(found.ToArray());
        connector.NewTrades += ts => { foreach (var t in ts) trades.Add(t); };
        try
        {
            connector.Connect();
            // Each step waits for its event before the next request, because the subscription
            // needs the security the search returns.
            Assert.True(connected.Wait(Wait));
            connector.SearchSecurities(new SecurityFilter { Code = "AAPL" });
            Assert.True(results.TryTake(out var found, Wait));
            Assert.Equal(("AAPL", "NASDAQ", 0.01m), (found.Single().Code, found.Single().Exchange, found.Single().TickSize));
            connector.SubscribeToMarketData(found.Single(), SubscriptionType.TimeAndSales);
            Assert.True(trades.TryTake(out var trade, Wait));
            // Time, price and volume must come through the server's encoding and the connector's
            // parsing unchanged, milliseconds included.
            Assert.Equal((time, 150.5m, 10m), (trade.Time, trade.Price, trade.Volume));
        }
        finally
        {
            // In finally, so the connector closes its connection even when an assertion fails;
            // Dispose stops the server.
            connector.Disconnect();
        }
    }

    /// <summary>
    /// QuickFIXn application callbacks; only ToAdmin does anything, and the rest are empty.
    /// </summary>
    private sealed class Client : IApplication
    {
        public string Username;

        /// <summary>
        /// QuickFIXn calls this for each admin message it is about to send; only a FIX 4.4 Logon
        /// gets the credentials.
        /// </summary>
        public void ToAdmin(Message message, SessionID sessionId)
        {
            if (message is QuickFix.FIX44.Logon logon)
            {
                logon.Username = new QuickFix.Fields.Username(Username);
                logon.Password = new QuickFix.Fields.Password("run-pass");
            }
        }

        public void FromAdmin(Message message, SessionID sessionId) { }
        public void ToApp(Message message, SessionID sessionId) { }
        public void FromApp(Message message, SessionID sessionId) { }
        public void OnCreate(SessionID sessionId) { }
        public void OnLogout(SessionID sessionId) { }
        public void OnLogon(SessionID sessionId) { }
    }
}
