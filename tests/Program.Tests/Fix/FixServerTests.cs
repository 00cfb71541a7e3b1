using System;
using System.Collections.Concurrent;
using System.IO;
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
/// initiator as its client. The server numbers none of the messages it sends (no MsgSeqNum), so QuickFIXn's session
/// refuses its answers: what is checked is what the server makes of the client's logon.
/// </summary>
public sealed class FixServerTests : IDisposable
{
    private static int _port = 19930;
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private readonly FixServer _server;
    private readonly Client _client = new();
    private readonly int _port1 = Interlocked.Increment(ref _port);
    private SocketInitiator _initiator;

    public FixServerTests()
    {
        _server = new FixServer { Address = "127.0.0.1", Port = _port1 };
        _server.Login += (client, username, password) => _logins.Add((client, username, password));
        _server.Start();
    }

    private readonly BlockingCollection<(ClientId Client, string Username, string Password)> _logins = new();

    public void Dispose()
    {
        _initiator?.Stop(true);
        _server.Stop();
    }

    private void Start(string username)
    {
        _client.Username = username;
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
        _initiator = new SocketInitiator(_client, new MemoryStoreFactory(), new SessionSettings(new StringReader(config)), new NullLogFactory());
        _initiator.Start();
    }

    [Fact]
    public void Logon_HandsTheClientsIdAndCredentialsToTheLoginHandler()
    {
        Start("fund1");
        Assert.True(_logins.TryTake(out var login, Wait));
        Assert.Equal(("fund1", "SERVER", "fund1", "run-pass"), (login.Client.SenderId, login.Client.TargetId, login.Username, login.Password));
    }

    [Fact]
    public void Logon_WithAnotherUsernameThanTheSender_ReachesNoLoginHandler()
    {
        Start("fund2");
        Assert.False(_logins.TryTake(out _, TimeSpan.FromSeconds(3)));
    }

    private sealed class Client : IApplication
    {
        public string Username;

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
