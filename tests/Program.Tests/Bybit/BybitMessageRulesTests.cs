/*
 * Checks three rules of the Bybit connector with no network involved. First, how
 * BybitJsonConverter picks a message class from a stream message's op and type. Second, how an
 * exchange order status maps to an OrderStates value. Third, the liquidation price
 * CalcLiquidationPrice gives for a position's entry, size and risk data.
 */
using System;
using BRARIVIA.Bybit;
using BRARIVIA.Bybit.Messages;
using BRARIVIA.Bybit.Models;
using Newtonsoft.Json;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.Bybit;

/// <summary>
/// The rules the Bybit connector's jobs rest on: its reader of stream messages, the platform state of an order's
/// status, and the liquidation price of a position.
/// </summary>
public sealed class BybitMessageRulesTests
{
	/// <summary>
	/// Reading as object leaves the choice of class to the converter alone: orderbook messages give
	/// the delta type when their type is delta, instrument info messages give the plain info type
	/// when it is snapshot.
	/// </summary>
	[Theory]
	[InlineData("{\"success\":true,\"request\":{\"op\":\"auth\"}}", typeof(BybitWsResponse))]
	[InlineData("{\"op\":\"trade.BTCUSD\",\"data\":[]}", typeof(BybitWsMessage<BybitTick[]>))]
	[InlineData("{\"op\":\"orderBookL2_25.BTCUSD\",\"type\":\"delta\",\"data\":{}}", typeof(BybitWsMessage<BybitDelta<BybitDomLevel>>))]
	[InlineData("{\"op\":\"instrument_info.100ms.BTCUSD\",\"type\":\"snapshot\",\"data\":{}}", typeof(BybitWsMessage<BybitInstrumentInfo>))]
	[InlineData("{\"op\":\"execution\",\"data\":[]}", typeof(BybitWsMessage<BybitExecution[]>))]
	public void The_message_class_follows_the_stream_and_its_type(string json, Type expected)
	{
		Assert.IsType(expected, JsonConvert.DeserializeObject<object>(json, new BybitJsonConverter()));
	}

	[Fact]
	public void A_wrapped_book_snapshot_is_read_as_its_levels_and_a_message_of_no_stream_is_refused()
	{
		// A book snapshot whose levels sit under data.order_book is read as an array of levels
		// with its topic kept; side Buy becomes a Bid.
		var snapshot = (BybitWsMessage<BybitDomLevel[]>)JsonConvert.DeserializeObject<object>(
			"{\"op\":\"orderBookL2_25.BTCUSD\",\"topic\":\"orderBookL2_25.BTCUSD\",\"type\":\"snapshot\",\"data\":{\"order_book\":[{\"price\":\"100\",\"side\":\"Buy\",\"size\":3}]}}",
			new BybitJsonConverter());
		Assert.Equal(("orderBookL2_25.BTCUSD", 100m, MarketDataType.Bid, 3m), (snapshot.Topic, snapshot.Data[0].Price, snapshot.Data[0].ToMarketDepth().Type, snapshot.Data[0].Size));

		// An op of "trade" carries no symbol and so names no stream, and the converter throws
		// instead of returning an object.
		Assert.Throws<JsonException>(() => JsonConvert.DeserializeObject<object>("{\"topic\":\"trade.BTCUSD\",\"op\":\"trade\"}", new BybitJsonConverter()));
	}

	[Theory]
	[InlineData("New", OrderStates.Active)]
	[InlineData("Filled", OrderStates.Done)]
	[InlineData("Cancelled", OrderStates.Cancelled)]
	[InlineData("Rejected", OrderStates.Failed)]
	[InlineData("Unheard", OrderStates.Pending)]
	public void An_orders_status_gives_its_state_and_an_unknown_one_keeps_it(string status, OrderStates expected)
	{
		// The second argument is the state returned for a status the method does not know.
		Assert.Equal(expected, BybitConnector.ToOrderState(status, OrderStates.Pending));
	}

	[Fact]
	public void The_liquidation_price_of_a_long_and_a_short_position()
	{
		var connector = new BybitConnector();
		// BybitRiskInfo is built through its non-public constructor, then a with-expression sets
		// the fields the price depends on.
		var risk = (BybitRiskInfo)Activator.CreateInstance(typeof(BybitRiskInfo), true);
		risk = risk with { Leverage = 10m, InitialMargin = 0m, RiskLimit = new BybitRiskLimit { MaintainMargin = 0.005m } };

		var position = new Position { AveragePrice = 100m, Volume = 2m, Risk = risk };
		// The expected values fit entry ± entry × (1/leverage − maintenance margin): 100 − 100 ×
		// (0.1 − 0.005) = 90.5 for the long and 109.5 for the short. Extra margin of 2 over a
		// volume of 2 moves the short up by 1, to 110.5.
		Assert.Equal(90.5m, connector.CalcLiquidationPrice(position, 0m));
		position.Volume = -2m;
		Assert.Equal(109.5m, connector.CalcLiquidationPrice(position, 0m));
		// extra margin moves a short's liquidation price up, away from the entry
		Assert.Equal(110.5m, connector.CalcLiquidationPrice(position, 2m));
		position.Volume = 0m;
		// A flat position has no liquidation price.
		Assert.Null(connector.CalcLiquidationPrice(position, 0m));
	}
}
