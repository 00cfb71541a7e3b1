/*
 * Tests the GainFutures helpers without a server: the DepthCache diff kept per security, the
 * OrderDraftBuilder and order extension conversions, and ProtoSocket framing and encryption over a
 * loopback TCP pair. Three private records implement the GF.Api interfaces IDom, IFills and IOrder
 * as input. Fills lists no fills and reports only TotalQuantity, and GfOrder fixes ID 1 and the
 * Buy side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using BRARIVIA.GainFutures.Network;
using GF.Api.Orders;
using GF.Api.Orders.Drafts;
using GF.Api.Subscriptions.Doms;
using GF.Api.Values.Orders;
using GF.Net;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.GainFutures;

/// <summary>The rules the connector's jobs rest on: the book kept per security, order conversions, the packets' encryption.</summary>
public sealed class GainFuturesRulesTests
{
	/// <summary>
	/// Each side has parallel lists: a level's price and its size share the same index.
	/// </summary>
	private sealed record Dom(DateTime LastUpdate, IReadOnlyList<float> BidLevels, IReadOnlyList<uint> BidSizes, IReadOnlyList<float> AskLevels, IReadOnlyList<uint> AskSizes) : IDom;

	/// <summary>
	/// Only TotalQuantity carries data. Enumeration yields nothing, so the state test sets the
	/// filled amount here alone.
	/// </summary>
	private sealed record Fills(int TotalQuantity) : IFills
	{
		public IEnumerator<IFill> GetEnumerator() => Enumerable.Empty<IFill>().GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	private sealed record GfOrder(OrderType Type, double? Price, double? Price2, OrderState CurrentState, int Quantity, IFills Fills) : IOrder
	{
		public int ID => 1;

		public OrderSide Side => OrderSide.Buy;
	}

	[Fact]
	public void The_book_sends_new_and_changed_levels_and_zeroes_the_ones_gone()
	{
		// DepthCache keeps the last levels per security. Each GetDepth returns only what differs
		// from the previous call for that security.
		var cache = new DepthCache();
		var security = new Security { Code = "ESZ6" };
		var time = new DateTime(2026, 12, 13, 11, 0, 0);

		var first = cache.GetDepth(security, new Dom(time, new[] { 6001f, 6000.75f }, new uint[] { 12, 20 }, new[] { 6001.25f }, new uint[] { 9 }));
		Assert.Equal(new[] { (MarketDataType.Bid, 6001m, 12m), (MarketDataType.Bid, 6000.75m, 20m), (MarketDataType.Ask, 6001.25m, 9m) }, first.Select(d => (d.Type, d.Price, d.Volume)));

		// 6001 unchanged is not sent again; 6000.75 changed; 6001.25 gone (zeroed); 6001.5 new.
		var second = cache.GetDepth(security, new Dom(time, new[] { 6001f, 6000.75f }, new uint[] { 12, 25 }, new[] { 6001.5f }, new uint[] { 4 }));
		// Changed and new levels come first, in book order. Levels that disappeared follow at
		// volume 0, and every entry carries the security passed in.
		Assert.Equal(new[] { (MarketDataType.Bid, 6000.75m, 25m), (MarketDataType.Ask, 6001.5m, 4m), (MarketDataType.Ask, 6001.25m, 0m) }, second.Select(d => (d.Type, d.Price, d.Volume)));
		Assert.All(second, d => Assert.Same(security, d.Security));
	}

	[Fact]
	public void A_level_that_changes_side_is_zeroed_on_its_old_side()
	{
		var cache = new DepthCache();
		var security = new Security { Code = "ESZ6" };
		cache.GetDepth(security, new Dom(DateTime.UtcNow, new[] { 6001f }, new uint[] { 12 }, Array.Empty<float>(), Array.Empty<uint>()));

		var depth = cache.GetDepth(security, new Dom(DateTime.UtcNow, Array.Empty<float>(), Array.Empty<uint>(), new[] { 6001f }, new uint[] { 3 }));

		// Price 6001 moves from bid to ask, so the old bid is sent at 0 and the new ask at 3.
		Assert.Equal(new[] { (MarketDataType.Bid, 0m), (MarketDataType.Ask, 3m) }, depth.Select(d => (d.Type, d.Volume)));
	}

	[Theory]
	[InlineData(OrderSide.Buy, OrderDirections.Buy)]
	[InlineData(OrderSide.Long, OrderDirections.Buy)]
	[InlineData(OrderSide.Sell, OrderDirections.Sell)]
	[InlineData(OrderSide.Short, OrderDirections.Sell)]
	public void A_side_maps_to_the_direction(OrderSide side, OrderDirections expected) => Assert.Equal(expected, side.ToDirection());

	[Fact]
	public void A_stop_limit_order_goes_out_with_the_trigger_first_and_comes_back_the_same()
	{
		var order = new Order { Type = OrderTypes.StopLimit, Price = 6001.5m, TriggerPrice = 6001m };

		// In the draft, Price holds the trigger (6001) and Price2 holds the limit (6001.5).
		// ApplyOrderDetails maps them back to TriggerPrice and Price.
		var draft = new OrderDraftBuilder().ApplyOrderType(order);
		Assert.Equal((OrderType.StopLimit, 6001d, 6001.5d), (draft.Type, draft.Price, draft.Price2));

		var back = new Order();
		back.ApplyOrderDetails(new GfOrder(draft.Type, draft.Price, draft.Price2, OrderState.Placed, 3, new Fills(0)));
		Assert.Equal((OrderTypes.StopLimit, 6001.5m, 6001m), (back.Type, back.Price, back.TriggerPrice));
	}

	[Fact]
	public void An_order_without_expiry_is_good_till_cancelled_and_one_for_today_ends_tomorrow_UTC()
	{
		// No expiry means good till cancelled, while an ExpiryDate of DateTime.MinValue means fill
		// or kill.
		Assert.Equal(OrderFlags.GoodTillCanceled, new OrderDraftBuilder().ApplyExpiry(new Order()).Flags);
		Assert.Equal(OrderFlags.FillOrKill, new OrderDraftBuilder().ApplyExpiry(new Order { ExpiryDate = DateTime.MinValue }).Flags);

		var today = new OrderDraftBuilder().ApplyExpiry(new Order { ExpiryDate = DateTime.Today });
		// An ExpiryDate of today gives no flag and an End of the next UTC date.
		Assert.Equal((OrderFlags.None, DateTime.UtcNow.Date.AddDays(1)), (today.Flags, today.End));
	}

	/// <summary>
	/// Quantity is 5 in every row. Placed with 0 filled is not applied, so the state stays None
	/// with 0 unfilled. PartlyFilled with 2 gives Active with 5 − 2 = 3, and Filled with 5 gives
	/// Done with 0.
	/// </summary>
	[Theory]
	[InlineData(OrderState.Placed, 0, false, OrderStates.None, 0)]
	[InlineData(OrderState.PartlyFilled, 2, true, OrderStates.Active, 3)]
	[InlineData(OrderState.Filled, 5, true, OrderStates.Done, 0)]
	public void An_order_state_counts_what_is_left_unfilled(OrderState state, int filled, bool applied, OrderStates expected, decimal unfilled)
	{
		var order = new Order();

		Assert.Equal(applied, order.ApplyOrderState(new GfOrder(OrderType.Limit, 1, null, state, 5, new Fills(filled))));
		Assert.Equal((expected, unfilled), (order.State, order.Unfilled));
	}

	[Fact]
	public void Packets_written_after_the_crypto_switch_are_read_back_decrypted_and_heartbeats_are_no_data()
	{
		// Port 0 lets the system pick a free port, which LocalEndpoint then reports.
		using var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var client = new Socket(SocketType.Stream, ProtocolType.Tcp);
		client.Connect((IPEndPoint)listener.LocalEndpoint);
		using var writer = new ProtoSocket(new PacketSocket(client));
		using var reader = new ProtoSocket(new PacketSocket(listener.AcceptSocket()));
		using var aes = Aes.Create();
		// Both ends use the same Aes instance, so they share its key and IV.
		writer.SetCryptoProvider(aes);
		reader.SetCryptoProvider(aes);

		writer.WriteHeartbeat();
		writer.Write(new byte[] { 1, 2, 3 }, b => b);

		// The heartbeat is read first and yields None. The next read returns the three bytes
		// decrypted.
		Assert.True(reader.Read(b => b).IsNone);
		Assert.Equal(new byte[] { 1, 2, 3 }, reader.Read(b => b).IfNone(Array.Empty<byte>()));
	}
}
