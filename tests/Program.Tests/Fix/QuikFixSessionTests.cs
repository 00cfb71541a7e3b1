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
/// What the QUIK FIX session takes from the connector framework's defaults, against the FIX 4.4 counterparty
/// stand-in on loopback, the connector made by the QUIK settings as the platform makes it.
/// </summary>
public sealed class QuikFixSessionTests : IDisposable
{
    private static int _port = 19960;
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private readonly Counterparty _counterparty;
    private readonly FixConnector _connector;

    public QuikFixSessionTests()
    {
        var port = Interlocked.Increment(ref _port);
        _counterparty = Counterparty.Start(port, new[] { ("INET", "run-login") }, TextWriter.Null,
            Path.Combine(AppContext.BaseDirectory, "Fix", "stand-in", "fix-input.json"));
        var settings = new QuikFixConnectorSettings { EndPoint = $"127.0.0.1:{port}".ToEndPoint(), Login = "run-login", Password = "run-pass".ToSecureString(), IsMarketDataEnabled = true };
        _connector = (FixConnector)settings.CreateConnector(Path.GetTempPath());
        var connected = new ManualResetEventSlim();
        _connector.Connected += connected.Set;
        _connector.Connect();
        Assert.True(connected.Wait(Wait));
    }

    public void Dispose()
    {
        _connector.Disconnect();
        _counterparty.Dispose();
    }

    [Fact]
    public void The_logon_asks_heartbeats_every_30_seconds_and_none_goes_out_sooner()
    {
        Thread.Sleep(TimeSpan.FromSeconds(1));

        lock (_counterparty.Received)
        {
            Assert.Equal(30, _counterparty.Received.OfType<QuickFix.FIX44.Logon>().Single().HeartBtInt.Obj);
            Assert.DoesNotContain(_counterparty.Received, m => m is QuickFix.FIX44.Heartbeat or QuickFix.FIX44.TestRequest);
        }
    }
}
