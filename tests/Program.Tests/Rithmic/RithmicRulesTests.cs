/*
 * Checks, with no connection involved, the pure rules the connector uses to read the engine's
 * reports. These rules cover order ids taken from tag or order number, line statuses and order
 * types mapped to platform values, epoch times, unset prices, and symbols and security ids. The
 * last two tests give a ConnectionStateTracker login alerts built by hand and check when it
 * reports that it is ready or offline, and how often ReadyChanged fires.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Rithmic;
using com.omnesys.rapi;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;
using Xunit;

namespace Program.Tests.Rithmic;

/// <summary>The rules the connector's jobs rest on: order ids, states and types, times, symbols, and when its connections count as ready.</summary>
public sealed class RithmicRulesTests
{
	/// <summary>
	/// The tag wins when it parses as a number. Otherwise the order number is used, and when
	/// neither parses the id is 0. For example, ("not a number", "7") gives 7 and (null, "x") gives
	/// 0. Line reports and reject reports follow the same rule.
	/// </summary>
	[Theory]
	[InlineData("123", "7", 123)]
	[InlineData("not a number", "7", 7)]
	[InlineData(null, "7", 7)]
	[InlineData(null, "x", 0)]
	public void An_order_is_known_by_its_numeric_tag_before_its_order_number(string tag, string orderNum, long expected)
	{
		Assert.Equal(expected, new LineInfo { Tag = tag, OrderNum = orderNum }.GetOrderId());
		Assert.Equal(expected, new OrderRejectReport { Tag = tag, OrderNum = orderNum }.GetOrderId());
	}

	/// <summary>
	/// Only open, partial and trigger-pending lines count as Active, and only complete counts as
	/// Done. Any other text, and null, gives None.
	/// </summary>
	[Theory]
	[InlineData(Constants.LINE_STATUS_OPEN, OrderStates.Active)]
	[InlineData(Constants.LINE_STATUS_PARTIAL, OrderStates.Active)]
	[InlineData(Constants.LINE_STATUS_TRIGGER_PENDING, OrderStates.Active)]
	[InlineData(Constants.LINE_STATUS_COMPLETE, OrderStates.Done)]
	[InlineData("cancel pending", OrderStates.None)]
	[InlineData(null, OrderStates.None)]
	public void A_line_status_maps_to_the_order_state(string status, OrderStates expected)
		=> Assert.Equal(expected, RithmicHelpers.GetOrderState(status));

	/// <summary>
	/// Market-if-touched orders are shown as Market. Any type the mapping does not know falls back
	/// to Limit.
	/// </summary>
	[Theory]
	[InlineData(Constants.ORDER_TYPE_MARKET, OrderTypes.Market)]
	[InlineData(Constants.ORDER_TYPE_MKT_IF_TOUCHED, OrderTypes.Market)]
	[InlineData(Constants.ORDER_TYPE_STOP_MARKET, OrderTypes.Stop)]
	[InlineData(Constants.ORDER_TYPE_STOP_LIMIT, OrderTypes.StopLimit)]
	[InlineData(Constants.ORDER_TYPE_LIMIT, OrderTypes.Limit)]
	[InlineData("anything else", OrderTypes.Limit)]
	public void A_line_order_type_maps_to_the_order_type(string type, OrderTypes expected)
		=> Assert.Equal(expected, RithmicHelpers.GetOrderType(type));

	/// <summary>
	/// The second argument is in microseconds, and each microsecond is 10 ticks, so 1500 µs adds
	/// 15000 ticks, which is 1.5 ms.
	/// </summary>
	[Fact]
	public void Seconds_and_microseconds_since_the_epoch_make_the_time()
		=> Assert.Equal(new DateTime(2026, 12, 13, 11, 0, 0).AddTicks(15000), RithmicHelpers.GetTimeFromEpoch(1797159600, 1500));

	[Fact]
	public void Prices_the_engine_leaves_unset_or_not_finite_count_as_zero()
	{
		// A NaN price and a default Ignorable, which holds no value, both come out as 0. A set
		// value passes through unchanged.
		Assert.Equal(0m, RithmicHelpers.CorrectPrice(double.NaN));
		Assert.Equal(0m, RithmicHelpers.CorrectPrice(default(Ignorable<double>)));
		Assert.Equal(6001.25m, RithmicHelpers.CorrectPrice(new Ignorable<double>(6001.25)));
	}

	[Fact]
	public void A_CME_contract_keeps_its_code_as_the_engines_symbol_and_its_id_joins_symbol_and_exchange()
	{
		// The engine's symbol and the contract cache key are the bare code. Only the platform's
		// security id adds "@" and the exchange.
		Assert.Equal("ESZ6", RithmicHelpers.ConvertSymbol(new SecurityFilter { Code = "ESZ6", Exchange = "CME" }));
		Assert.Equal("ESZ6", RithmicHelpers.GetContractCacheKey("ESZ6", "CME"));
		Assert.Equal("ESZ6@CME", RithmicHelpers.GetSecurityCode("ESZ6", "CME"));

		var spec = RithmicHelpers.GetSymbolSpec(new Security { SecurityId = "ESZ6@CME" });
		Assert.Equal(("ESZ6", "CME"), (spec.GetSymbol(), spec.GetExchange()));
		// A SymbolSpec needs the code@exchange form. A code without "@" is refused with
		// ArgumentOutOfRangeException.
		Assert.Throws<ArgumentOutOfRangeException>(() => new SymbolSpec("ESZ6"));
	}

	[Fact]
	public void Connections_are_ready_once_market_data_trading_and_history_are_logged_in_and_a_failed_login_takes_them_offline()
	{
		var tracker = new ConnectionStateTracker(new NullLogger());
		var ready = new List<bool>();
		// Collects every value that ReadyChanged reports, so the test can check that it fires only
		// when readiness changes.
		tracker.SubscribeReadyChanged(ready.Add);

		tracker.HandleAlert(Alert(AlertType.LoginComplete, ConnectionId.MarketData));
		tracker.HandleAlert(Alert(AlertType.LoginComplete, ConnectionId.TradingSystem));
		// Two of the three logins are not enough. Ready turns true only once history has logged in
		// as well.
		Assert.False(tracker.IsReady());
		tracker.HandleAlert(Alert(AlertType.LoginComplete, ConnectionId.History));
		Assert.True(tracker.IsReady());

		tracker.HandleAlert(Alert(AlertType.LoginFailed, ConnectionId.MarketData));
		Assert.Equal((false, true), (tracker.IsReady(), tracker.IsOffline()));
		// A failed login on any connection makes the tracker offline and not ready. ReadyChanged
		// fired once each way: true and then false.
		Assert.Equal(new[] { true, false }, ready);
	}

	[Fact]
	public void Market_data_alone_is_ready_with_its_own_connection()
	{
		var tracker = new ConnectionStateTracker(new NullLogger());
		// With alerts turned off, this test shows that the market data login alone makes the
		// tracker ready.
		tracker.SetAlertsEnabled(false);

		tracker.HandleAlert(Alert(AlertType.LoginComplete, ConnectionId.MarketData));

		Assert.True(tracker.IsReady());
	}

	/// <summary>
	/// The message text is only the connection and the alert type. The tracker's decisions in these
	/// tests rest on the type and the connection id.
	/// </summary>
	private static AlertMessage Alert(AlertType type, ConnectionId connection)
		=> new AlertMessage(new AlertInfo { AlertType = type, ConnectionId = connection, Message = $"{connection} {type}" });

	/// <summary>
	/// Adds nothing to BaseLoggerSource. It only gives the tracker the logger its constructor
	/// needs.
	/// </summary>
	private sealed class NullLogger : BaseLoggerSource
	{
	}
}
