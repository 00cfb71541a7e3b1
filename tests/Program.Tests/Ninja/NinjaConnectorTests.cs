using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BRARIVIA.NinjaTrader;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.Ninja;

/// <summary>The connector's TCP server on loopback, with a peer speaking as the host program's side does.</summary>
public sealed class NinjaConnectorTests
{
	[Fact]
	public void The_handshake_brings_the_accounts_and_an_unregistered_instrument_is_refused()
	{
		var connector = new NinjaConnector();
		var portfolios = new List<string>();
		var got = new ManualResetEventSlim();
		connector.NewPortfolios += p => { lock (portfolios) portfolios.AddRange(p.Select(x => x.AccountID)); got.Set(); };
		connector.Connect();
		try
		{
			using var client = new TcpClient();
			client.Connect("127.0.0.1", 61883);
			client.ReceiveTimeout = 5000;
			var stream = client.GetStream();
			var writer = new BinaryWriter(stream);
			writer.Write(4711L);
			writer.Write(12.5d);
			writer.Write(0.25d);
			var accounts = Encoding.UTF8.GetBytes("Sim101;Live7");
			writer.Write(accounts.Length);
			writer.Write(accounts);
			writer.Write(0);
			writer.Flush();

			var reply = new BinaryReader(stream).ReadByte();

			Assert.True(got.Wait(TimeSpan.FromSeconds(5)));
			Assert.Equal(new[] { "Live7", "Sim101" }, portfolios);
			Assert.Equal(1, reply);
		}
		finally
		{
			connector.Disconnect();
		}
	}
}
