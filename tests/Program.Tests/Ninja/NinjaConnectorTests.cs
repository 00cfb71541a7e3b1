/*
 * Talks to the Ninja connector's TCP server on loopback port 61883 through a TcpClient that writes
 * little-endian binary with BinaryWriter. A peer first sends a handshake: an instrument id, two
 * doubles, a length-prefixed UTF-8 account list and a trailing int. It then reads one reply byte,
 * and after that sends messages whose leading byte gives their kind. Securities are subscribed
 * before the peer connects, so the id the peer sends can match a registered one. Disconnect runs
 * in finally so it happens even when an assert fails.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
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
		// The handler runs on the connector's thread, hence the lock, and signals once the
		// accounts arrive.
		connector.NewPortfolios += p => { lock (portfolios) portfolios.AddRange(p.Select(x => x.AccountID)); got.Set(); };
		connector.Connect();
		try
		{
			using var client = new TcpClient();
			client.Connect("127.0.0.1", 61883);
			client.ReceiveTimeout = 5000;
			var stream = client.GetStream();
			var writer = new BinaryWriter(stream);
			// No security was subscribed under this id, so the connector does not know the
			// instrument.
			writer.Write(4711L);
			writer.Write(12.5d);
			writer.Write(0.25d);
			// The accounts go as one semicolon-separated UTF-8 string, prefixed by its byte length
			// as an Int32.
			var accounts = Encoding.UTF8.GetBytes("Sim101;Live7");
			writer.Write(accounts.Length);
			writer.Write(accounts);
			writer.Write(0);
			writer.Flush();

			// The single reply byte is 1 here, against 0 for the registered ES peer below.
			var reply = new BinaryReader(stream).ReadByte();

			Assert.True(got.Wait(TimeSpan.FromSeconds(5)));
			// The accounts come back as Live7 then Sim101, the reverse of the order sent.
			Assert.Equal(new[] { "Live7", "Sim101" }, portfolios);
			Assert.Equal(1, reply);
		}
		finally
		{
			connector.Disconnect();
		}
	}

	[Fact]
	public void Settings_made_with_market_data_on_let_the_peers_trades_reach_the_platform()
	{
		var settings = new NinjaConnectorSettings { IsMarketDataEnabled = true };
		var connector = (NinjaConnector)settings.CreateConnector(Path.GetTempPath());
		var trades = new BlockingCollection<Trade>();
		connector.NewTrades += ts => { foreach (var t in ts) trades.Add(t); };
		connector.Connect();
		try
		{
			var security = new Security { Code = "ES", Instrument = "ES", SecurityId = "ES" };
			// Subscribing before the peer connects registers ES, so the peer's handshake id is
			// accepted and its trades land on this security.
			connector.SubscribeToMarketData(security, SubscriptionType.Level1s);

			using var client = new TcpClient();
			var writer = ConnectPeerOfES(client);

			// a trade: its time in ticks, price, volume, side (1 a buy)
			writer.Write((byte)20);
			// Time goes as DateTime.Ticks in an Int64, the price as a double, and the volume as an
			// Int32.
			writer.Write(new DateTime(2026, 12, 13, 10, 0, 0).Ticks);
			writer.Write(6001.25d);
			writer.Write(3);
			writer.Write((byte)1);
			writer.Flush();

			Assert.True(trades.TryTake(out var trade, TimeSpan.FromSeconds(5)));
			Assert.Equal((security, TradeDirection.Buy, 3m, 6001.25m), (trade.Security, trade.OrderDirection, trade.Volume, trade.Price));
		}
		finally
		{
			connector.Disconnect();
		}
	}

	[Fact]
	public void A_filled_stop_limit_order_of_the_peer_comes_as_done_and_stop_limit()
	{
		var settings = new NinjaConnectorSettings { IsMarketDataEnabled = true };
		var connector = (NinjaConnector)settings.CreateConnector(Path.GetTempPath());
		var orders = new BlockingCollection<Order>();
		connector.NewOrders += os => { foreach (var o in os) orders.Add(o); };
		connector.Connect();
		try
		{
			connector.SubscribeToMarketData(new Security { Code = "ES", Instrument = "ES", SecurityId = "ES" }, SubscriptionType.Level1s);

			using var client = new TcpClient();
			var writer = ConnectPeerOfES(client);

			// an order record: id, account, instrument, filled, quantity, oco, price, stop price, side, state, type, time, tif, error
			var record = Encoding.UTF8.GetBytes("A1|Sim101|ES|2|2||6001|6000|Buy|Filled|StopLimit|1765620000|Day|NoError");
			writer.Write((byte)3);
			writer.Write(record.Length);
			writer.Write(record);
			writer.Flush();

			Assert.True(orders.TryTake(out var order, TimeSpan.FromSeconds(5)));
			Assert.Equal((OrderStates.Done, OrderTypes.StopLimit, 0m), (order.State, order.Type, order.Unfilled));
		}
		finally
		{
			connector.Disconnect();
		}
	}

	/// <summary>Connects a peer that registers ES (its id the connector's hash of the code) and no accounts.</summary>
	private static BinaryWriter ConnectPeerOfES(TcpClient client)
	{
		client.Connect("127.0.0.1", 61883);
		client.ReceiveTimeout = 5000;
		var writer = new BinaryWriter(client.GetStream());
		// The id is SHA-256 of the code's UTF-16 bytes, folded by XOR of the 64-bit words at byte
		// offsets 0, 8 and 24; it must equal the connector's own id for ES or the handshake is
		// refused.
		var hash = SHA256.HashData(Encoding.Unicode.GetBytes("ES"));
		writer.Write(BitConverter.ToInt64(hash, 0) ^ BitConverter.ToInt64(hash, 8) ^ BitConverter.ToInt64(hash, 24));
		writer.Write(12.5d);
		writer.Write(0.25d);
		// An empty account list is a length of 0 with no bytes, followed by the trailing int.
		writer.Write(0);
		writer.Write(0);
		writer.Flush();
		// A reply of 0 means the instrument was accepted; anything else fails here before any
		// message is sent.
		Assert.Equal(0, new BinaryReader(client.GetStream()).ReadByte());
		return writer;
	}
}
