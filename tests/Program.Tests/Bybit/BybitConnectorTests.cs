using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BRARIVIA.Bybit;
using Newtonsoft.Json.Linq;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Bybit;

/// <summary>
/// The Bybit connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect, against the loopback stand-in. Its addresses are no setting: the connector builds
/// them from its own parts when it connects, so the test points those parts at the stand-in.
/// </summary>
public sealed class BybitConnectorTests
{
	private const string Folder = "Bybit/stand-in";

	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	private static BybitConnector Create(StandIn server, string key = "run-key")
	{
		BybitConnector.WebsocketProtocol = "ws://";
		BybitConnector.RestProtocol = "http://";
		BybitConnector.MainnetDomain = $"127.0.0.1:{server.Port}";
		var settings = new BybitConnectorSettings { ApiKey = Secure(key), Secret = Secure("run-secret") };
		var connector = (BybitConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		return connector;
	}

	private static BybitConnector Connected(StandIn server)
	{
		var connector = Create(server);
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	[Fact]
	public void Connect_signs_in_on_the_streams_and_lists_the_symbols_and_the_wallet()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server);
		WaitUntil(() => server.Received.Count(m => m.Contains("\"wallet\"")) == 2);

		foreach (var l in server.ReceivedHttp) Console.WriteLine("HTTP " + l);
		foreach (var l in server.Received) Console.WriteLine("WS " + l);
		foreach (var s in connector.Securities) Console.WriteLine($"SEC {s.Code} {s.SecurityId} {s.TickSize} {s.Decimals} {s.Type}");
		foreach (var p in connector.Portfolios) Console.WriteLine($"PF {p.AccountID} {p.Name} {p.Balance}");
		connector.Disconnect();
	}

	private static SecureString Secure(string text)
	{
		if (text == null)
			return null;
		var secure = new SecureString();
		foreach (var c in text)
			secure.AppendChar(c);
		return secure;
	}

	private static void WaitUntil(Func<bool> condition)
	{
		var until = DateTime.UtcNow + Wait;
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < until, "timed out");
			Thread.Sleep(20);
		}
	}
}
