using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using BRARIVIA.Phemex;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Phemex;

/// <summary>
/// The Phemex connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect, against the loopback stand-in with the run's folder (examples/ConnectorRun/runs/phemex).
/// Its addresses are no setting: the test points the connector's own address table at the stand-in.
/// </summary>
public sealed class PhemexConnectorTests
{
	private const string Folder = "Phemex/stand-in";

	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	internal static PhemexConnector Create(StandIn server, string key)
	{
		var secret = new SecureString();
		foreach (var c in "test-secret")
			secret.AppendChar(c);
		var settings = new PhemexConnectorSettings { Key = key, Secret = secret };
		var connector = (PhemexConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		var config = typeof(PhemexConnector).GetField("_config", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connector);
		foreach (var property in config.GetType().GetProperties())
			property.SetValue(config, property.Name.Contains("Api") ? $"http://127.0.0.1:{server.Port}/" : $"ws://127.0.0.1:{server.Port}/ws");
		return connector;
	}

	private static PhemexConnector Connected(StandIn server, string key)
	{
		var connector = Create(server, key);
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		var errors = new ConcurrentQueue<string>();
		connector.Error += e => errors.Enqueue(e.ToString());
		connector.Connect();
		Assert.True(connected.Wait(Wait), string.Join("\n", errors) + "\n" + string.Join("\n", server.Received) + string.Join("\n", server.ReceivedHttp));
		return connector;
	}

	private static void WaitUntil(Func<bool> condition)
	{
		var end = DateTime.UtcNow + Wait;
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			Thread.Sleep(50);
		}
	}

	[Fact]
	public void Connect_loads_the_products_logs_in_and_subscribes_the_account_channels()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server, "test-key");

		Assert.Equal(new[] { "BTCUSD", "BTCUSDT", "sBTCUSDT" }, connector.Securities.Select(s => s.Code).OrderBy(c => c, StringComparer.Ordinal));
		var login = server.Received.Single(m => m.Contains("user.auth"));
		Assert.Contains("\"test-key\"", login);
		Assert.Contains(server.Received, m => m.Contains("aop.subscribe"));
		Assert.Contains(server.HttpRequests, r => r.StartsWith("GET /spot/wallets"));
		connector.Disconnect();
	}
}
