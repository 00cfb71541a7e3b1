/*
 * Checks the mapping extension methods that translate the server library's order states, types,
 * actions and validity to and from the platform's enums, and the depth store's handling of
 * updates. Each test calls the extensions directly with no connection, so these cases fix the
 * translation tables that the connector's jobs depend on.
 */
using System;
using System.Linq;
using OBVENO.DataFeedsCore;
using SmartCOM3Lib;
using Xunit;

namespace Program.Tests.SmartCOM;

/// <summary>The rules the connector's jobs rest on: order states, types, sides and validity; the depth store.</summary>
public sealed class SmartCOMRulesTests
{
	/// <summary>
	/// Submitted and pending orders both map to None, so an order counts as Active only once the
	/// server reports it open or partly filled. A system cancel maps to Done, but both reject
	/// states map to Failed.
	/// </summary>
	[Theory]
	[InlineData(StOrder_State.StOrder_State_Submited, OrderStates.None)]
	[InlineData(StOrder_State.StOrder_State_Pending, OrderStates.None)]
	[InlineData(StOrder_State.StOrder_State_Open, OrderStates.Active)]
	[InlineData(StOrder_State.StOrder_State_Partial, OrderStates.Active)]
	[InlineData(StOrder_State.StOrder_State_Filled, OrderStates.Done)]
	[InlineData(StOrder_State.StOrder_State_Cancel, OrderStates.Done)]
	[InlineData(StOrder_State.StOrder_State_Expired, OrderStates.Done)]
	[InlineData(StOrder_State.StOrder_State_ContragentReject, OrderStates.Failed)]
	[InlineData(StOrder_State.StOrder_State_SystemReject, OrderStates.Failed)]
	[InlineData(StOrder_State.StOrder_State_SystemCancel, OrderStates.Done)]
	public void Server_state_maps_to_the_platforms_order_state(StOrder_State state, OrderStates expected)
		=> Assert.Equal(expected, state.ToOrderState());

	/// <summary>
	/// Each of the four types must come back unchanged after going to the server's type and back,
	/// so no two of them may share one server value.
	/// </summary>
	[Theory]
	[InlineData(OrderTypes.Market)]
	[InlineData(OrderTypes.Limit)]
	[InlineData(OrderTypes.Stop)]
	[InlineData(OrderTypes.StopLimit)]
	public void Order_types_go_out_and_come_back(OrderTypes type)
		=> Assert.Equal(type, type.ToSmartComOrderType().ToOrderType());

	[Fact]
	public void A_type_or_side_the_server_has_no_value_for_is_refused()
	{
		// TrailingStop has no server counterpart, and the conversion throws instead of picking a
		// nearby type.
		Assert.Throws<ArgumentOutOfRangeException>(() => OrderTypes.TrailingStop.ToSmartComOrderType());
		// 99 is outside the enum's defined values, and the test expects the same exception for it.
		Assert.Throws<ArgumentOutOfRangeException>(() => ((OrderDirections)99).ToSmartComAction());
	}

	[Fact]
	public void Cover_is_a_buy_and_short_a_sell()
	{
		// Cover maps to Buy and Short maps to Sell, for both the order direction and the trade
		// direction.
		Assert.Equal((OrderDirections.Buy, TradeDirection.Buy), (StOrder_Action.StOrder_Action_Cover.ToOrderDirection(), StOrder_Action.StOrder_Action_Cover.ToTradeDirection()));
		Assert.Equal((OrderDirections.Sell, TradeDirection.Sell), (StOrder_Action.StOrder_Action_Short.ToOrderDirection(), StOrder_Action.StOrder_Action_Short.ToTradeDirection()));
	}

	[Fact]
	public void Only_today_is_a_day_order_and_any_other_expiry_good_till_cancelled()
	{
		// Only a validity built from today's date reads back as an expiry of today. Tomorrow's
		// date and null both read back as null, which is good till cancelled.
		Assert.Equal(DateTime.Today, ((DateTime?)DateTime.Today).ToSmartComValidity().ToExpirationDate());
		Assert.Null(((DateTime?)DateTime.Today.AddDays(1)).ToSmartComValidity().ToExpirationDate());
		Assert.Null(((DateTime?)null).ToSmartComValidity().ToExpirationDate());
	}

	[Fact]
	public void A_snapshot_clears_the_levels_of_the_previous_one_it_no_longer_holds()
	{
		var store = new MarketDepthStore();
		var time = new DateTime(2026, 12, 13, 10, 0, 0);
		store.Update("RIZ6", time, 100000, 3, MarketDataType.Bid);
		store.Update("RIZ6", time, 100010, 1, MarketDataType.Ask);
		Assert.Equal(2, store.Get("RIZ6").Count);

		// The second update has only the bid. The test expects the ask at 100010 to come back with
		// volume 0, which clears it, while the bid carries its new volume of 2.
		store.Update("RIZ6", time, 100000, 2, MarketDataType.Bid);
		var second = store.Get("RIZ6");

		Assert.Equal(new[] { (MarketDataType.Bid, 100000m, 2m), (MarketDataType.Ask, 100010m, 0m) }, second.Select(d => (d.Type, d.Price, d.Volume)));
		// A symbol that was never updated gives an empty result, not null and not an exception.
		Assert.Empty(store.Get("SBER"));
	}
}
