/*
 * Bitfinex frames are written as JSON text and read with each channel's own serializer and
 * factories, as the connector's router would read them: Public for market channels, Private for
 * authenticated ones. The resulting messages then go through BitfinexExtensions' mappings and the
 * connector's UpdateOrder, which is reached by reflection. The Bitfinex assembly is referenced
 * through the bitfinex extern alias, and the using aliases name its types.
 */
extern alias bitfinex;

using System;
using System.Linq;
using System.Reflection;
using bitfinex::BRARIVIA.Bitfinex;
using bitfinex::BRARIVIA.Bitfinex.SystemMessages;
using bitfinex::BRARIVIA.Bitfinex.WebSocket.Common;
using Newtonsoft.Json.Linq;
using OBVENO.DataFeedsCore;
using Xunit;
using BitfinexExtensions = bitfinex::BitfinexExtensions;
using ChannelHandlerBase = bitfinex::ChannelHandlerBase;
using ChannelHandlerBase2 = bitfinex::ChannelHandlerBase2;
using Book = bitfinex::BRARIVIA.Bitfinex.WebSocket.V2.Book;
using Orders = bitfinex::BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders;
using Positions = bitfinex::BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Positions;
using Trade = bitfinex::BRARIVIA.Bitfinex.WebSocket.V2.Trade;

namespace Program.Tests.Bitfinex;

/// <summary>
/// The rules the Bitfinex connector's jobs rest on: its channels' messages into the platform's depth, trades and
/// orders, the order-state mapping, and the error paths of its record readers. The connector itself cannot be made
/// here (its constructor reads hidden strings, whose resource the first commit does not hold), so these go through
/// the channels and mappings it uses.
/// </summary>
public sealed class BitfinexRulesTests
{
	/// <summary>
	/// ToMarketDepth stamps this security on every level built below.
	/// </summary>
	private static readonly Security Btc = new Security { SecurityId = "tBTCUSD", Code = "tBTCUSD" };

	// A channel's array frame as the connector's router hands it on: the payload read with the channel's own
	// serializer, wrapped by its snapshot (nested array) or update factory.
	private static BaseResponse Public(ChannelHandlerBase2 channel, bitfinex::BRARIVIA.Bitfinex.WebSocket.Common.Raw.BaseResponseRaw subscribed, string payload)
	{
		var token = JToken.Parse(payload);
		// A first element that is itself an array marks a snapshot ("[[...],[...]]") and is read
		// into an array of the channel's data type. A flat array is read as a single update.
		return token.First.Type == JTokenType.Array
			? channel.GetArrayResponseFactory()(subscribed, token.ToObject(channel.GetDataType().MakeArrayType(), channel.GetSerializer()))
			: channel.GetResponseFactory()(subscribed, token.ToObject(channel.GetDataType(), channel.GetSerializer()));
	}

	// An authenticated frame [0, key, payload]: the channel's own key takes the snapshot, the others the update.
	private static BaseResponse Private(ChannelHandlerBase channel, string key, string payload)
	{
		var token = JToken.Parse(payload);
		// A key equal to the channel's name is read with the raw model type and the main factory.
		// Any other key is read with the model type and the alternative factory.
		return key == channel.GetChannelName()
			? channel.GetMessageFactory()(key, token.ToObject(channel.GetRawModelType(), channel.GetSerializer()))
			: channel.GetAltMessageFactory()(key, token.ToObject(channel.GetModelType(), channel.GetSerializer()));
	}

	/// <summary>
	/// Fields by position: id 5001, client id 77, the symbol, two timestamps, the chosen amount,
	/// original amount 2, the type and the chosen status, and price 9000 in the seventeenth place.
	/// </summary>
	private static string OrderFrame(string status, string amount) =>
		"[5001,null,77,\"tBTCUSD\",1765620000000,1765620005000," + amount + ",2,\"EXCHANGE LIMIT\",null,null,null,0,\"" + status +
		"\",null,null,9000,0,0,0,null,null,null,0,0,null]";

	/// <summary>
	/// UpdateOrder is private, static and generic, so it is closed over OrderResponseBase and
	/// invoked with a null target. Its bool? result is what the order test checks.
	/// </summary>
	private static bool? UpdateOrder(Orders.OrderResponseBase data, bool added, Order order) =>
		(bool?)typeof(BitfinexConnector).GetMethod("UpdateOrder", BindingFlags.NonPublic | BindingFlags.Static)
			.MakeGenericMethod(typeof(Orders.OrderResponseBase)).Invoke(null, new object[] { data, added, order });

	[Fact]
	public void Book_snapshot_and_updates_become_depth_levels_by_side_and_a_zero_count_removes_a_level()
	{
		var channel = new Book.Channel();
		var subscribed = new Book.ResponseRaw { Symbol = "tBTCUSD", ChanId = 17 };

		// A positive amount gives a bid and a negative one an ask, with the volume taken as the
		// absolute value: -0.5 becomes Ask 0.5. The middle field is the order count.
		var snapshot = (DataWebSocketResponse<Book.UpdateRaw[]>)Public(channel, subscribed, "[[9000,2,1.5],[9001,1,-0.5]]");
		var update = (DataWebSocketResponse<Book.UpdateRaw>)Public(channel, subscribed, "[9000,0,1]");

		Assert.Equal((MessageChannelTypes.BookSnapshot, "tBTCUSD"), (snapshot.ChannelType, snapshot.SymbolCode));
		Assert.Equal(new[] { "Bid 1.5@9000 x2", "Ask 0.5@9001 x1" },
			snapshot.Data.Select(l => BitfinexExtensions.ToMarketDepth(l, Btc, DateTime.UtcNow)).Select(d => $"{d.Type} {d.Volume}@{d.Price} x{d.OrdersCount}"));
		Assert.Equal(MessageChannelTypes.BookUpdate, update.ChannelType);
		// An update whose count is 0 gives a level of volume 0, the sign that the level is
		// removed.
		Assert.Equal(0m, BitfinexExtensions.ToMarketDepth(update.Data, Btc, DateTime.UtcNow).Volume);
	}

	[Fact]
	public void A_trade_takes_its_side_from_the_sign_of_its_amount()
	{
		var update = (DataWebSocketResponse<Trade.UpdateRaw>)Public(new Trade.Channel(), new Trade.ResponseRaw { Symbol = "tBTCUSD" }, "[401,1765620000000,-0.25,9000.5]");

		Assert.Equal(MessageChannelTypes.TradeUpdate, update.ChannelType);
		// The amount -0.25 is negative, so the trade is a sell.
		Assert.Equal((401L, 9000.5m, TradeDirection.Sell), (update.Data.Id, update.Data.Price, BitfinexExtensions.ToTradeDirection(update.Data.Amount)));
		Assert.Equal(new DateTime(2025, 12, 13, 10, 0, 0, DateTimeKind.Utc), BitfinexExtensions.FromUnixMilliseconds(update.Data.MillisecondTimeStamp));
	}

	[Fact]
	public void An_order_update_fills_a_new_order_and_later_ones_change_only_its_state_and_remainder()
	{
		var channel = new Orders.Channel();
		var created = (PrivateDataWebSocketResponse<Orders.Update>)Private(channel, "on", OrderFrame("ACTIVE", "-2"));
		var canceled = (PrivateDataWebSocketResponse<Orders.Update>)Private(channel, "oc", OrderFrame("CANCELED", "-1.5"));
		var order = new Order();

		Assert.Equal(MessageChannelTypes.OrderUpdate, created.ChannelType);
		// For a new order, UpdateOrder fills every field and returns true. The amount -2 makes it
		// a sell, and QuantityToFill comes from the original amount 2.
		Assert.True(UpdateOrder(created.Data, true, order));
		Assert.Equal(("5001", 77L, OrderDirections.Sell, OrderTypes.Limit, 2m, OrderStates.Active), (order.Id, order.ExtId, order.Direction, order.Type, order.QuantityToFill, order.State));
		// The cancel report returns false and changes only the state and the remainder: 1.5 is
		// left unfilled and the order is Done. Applying the same report again changes nothing and
		// returns null.
		Assert.False(UpdateOrder(canceled.Data, false, order));
		Assert.Equal((2m, 1.5m, OrderStates.Done), (order.QuantityToFill, order.Unfilled, order.State));
		Assert.Null(UpdateOrder(canceled.Data, false, order));
	}

	[Fact]
	public void A_new_stop_limit_order_is_read_back_as_a_stop_limit_order()
	{
		// Only the type text changes, from "EXCHANGE LIMIT" to "EXCHANGE STOP LIMIT".
		var created = (PrivateDataWebSocketResponse<Orders.Update>)Private(new Orders.Channel(), "on", OrderFrame("ACTIVE", "-2").Replace("EXCHANGE LIMIT", "EXCHANGE STOP LIMIT"));
		var order = new Order();

		Assert.True(UpdateOrder(created.Data, true, order));
		Assert.Equal((OrderTypes.StopLimit, OrderStates.Active), (order.Type, order.State));
	}

	[Fact]
	public void Order_states_and_types_map_both_ways_and_unknown_ones_are_refused()
	{
		// A status followed by fill details still maps, while "INSUFFICIENT MARGIN" is refused.
		// The lowercase "exchange market" parses. In these two cases, true gives the name without
		// the EXCHANGE prefix and false gives it with the prefix.
		Assert.Equal(OrderStates.Active, BitfinexExtensions.ToOrderState("partially filled @ 9000.0(-0.5)"));
		Assert.Equal(OrderStates.Done, BitfinexExtensions.ToOrderState("CANCELED"));
		Assert.Throws<ArgumentOutOfRangeException>(() => BitfinexExtensions.ToOrderState("INSUFFICIENT MARGIN @ 9000.0(-2)"));
		Assert.Equal(("STOP", "EXCHANGE LIMIT"), (BitfinexExtensions.GetOrderTypeName(OrderTypes.Stop, true), BitfinexExtensions.GetOrderTypeName(OrderTypes.Limit, false)));
		Assert.Equal(OrderTypes.Market, BitfinexExtensions.ParseOrderType("exchange market"));
		Assert.Throws<ArgumentOutOfRangeException>(() => BitfinexExtensions.ParseOrderType("TRAILING STOP"));
	}

	[Fact]
	public void A_failed_order_request_names_the_order_and_a_position_snapshot_keeps_its_fields()
	{
		// The order array's third field (77) becomes OrderExtId, and the "ERROR" status sets
		// HasError.
		var failed = (PrivateDataWebSocketResponse<Orders.Notification>)Private(new Orders.NotificationChannel(), "n",
			"[1765620000000,\"on-req\",null,null,[null,null,77,\"tBTCUSD\"],null,\"ERROR\",\"Invalid price.\"]");
		// The key "ps" reads a snapshot array. Its first record has amount 0.5 and base price
		// 9000.
		var positions = (PrivateDataWebSocketResponse<Positions.Snapshot[]>)Private(new Positions.Channel(), "ps",
			"[[\"tBTCUSD\",\"ACTIVE\",0.5,9000,0,0,12.5,0.3,8000,2]]");

		Assert.Equal((MessageChannelTypes.OrderNotification, true, 77L, "Invalid price."), (failed.ChannelType, failed.Data.HasError, failed.Data.OrderExtId, failed.Data.Message));
		Assert.Equal(MessageChannelTypes.PositionSnapshot, positions.ChannelType);
		Assert.Equal(("tBTCUSD", 0.5m, 9000m), (positions.Data[0].Symbol, positions.Data[0].Amount, positions.Data[0].BasePrice));
	}

	[Fact]
	public void A_record_that_cannot_be_read_is_reported_with_its_text_and_an_empty_one_is_refused()
	{
		var channel = new Book.Channel();

		// "x" where the count should be makes reading throw InvalidCastException, whose message
		// carries the record's text. An empty array throws IndexOutOfRangeException instead.
		var bad = Assert.Throws<InvalidCastException>(() => JToken.Parse("[9000,\"x\",1]").ToObject(channel.GetDataType(), channel.GetSerializer()));
		Assert.Contains("9000", bad.Message);
		Assert.Throws<IndexOutOfRangeException>(() => JToken.Parse("[]").ToObject(channel.GetDataType(), channel.GetSerializer()));
	}
}
