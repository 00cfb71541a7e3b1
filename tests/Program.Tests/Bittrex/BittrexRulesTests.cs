/*
 * Tests two parts of the Bittrex connector: UseOrderData, a private static method reached by
 * reflection that sets an order's state, time and id from exchange data, and the checks its REST
 * commands make on their parameters. The bittrex extern alias selects that assembly's types,
 * including its global IOrderDetails.
 */
extern alias bittrex;

using System;
using System.Collections.Generic;
using System.Reflection;
using bittrex::BRARIVIA.Bittrex;
using bittrex::BRARIVIA.Bittrex.Rest.V1_1.Commands.Account;
using bittrex::BRARIVIA.Bittrex.Rest.V1_1.Commands.Market;
using bittrex::BRARIVIA.Bittrex.Rest.V1_1.Model;
using OBVENO.DataFeedsCore;
using Xunit;
using IOrderDetails = bittrex::IOrderDetails;

namespace Program.Tests.Bittrex;

/// <summary>
/// The rules the Bittrex connector's jobs rest on: an exchange order's state in the platform's terms, and the
/// checks its REST commands make before anything is sent.
/// </summary>
public sealed class BittrexRulesTests
{
	private static Order Apply(OrderDataResult data)
	{
		var order = new Order();
		// Looked up by name and parameter types. If UseOrderData is renamed or its signature
		// changes, GetMethod returns null and Invoke throws here.
		typeof(BittrexConnector).GetMethod("UseOrderData", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(IOrderDetails), typeof(Order) })
			.Invoke(null, new object[] { data, order });
		return order;
	}

	/// <summary>
	/// An open time at hour 9 and a close time at hour 10 let the assertions tell which time was
	/// used.
	/// </summary>
	private static OrderDataResult Data(decimal remaining, bool? isOpen = null, bool cancelInitiated = false) => new OrderDataResult
	{
		OrderUuid = "order-1",
		QuantityRemaining = remaining,
		IsOpen = isOpen,
		CancelInitiated = cancelInitiated,
		Opened = new DateTime(2026, 12, 13, 9, 0, 0),
		Closed = new DateTime(2026, 12, 13, 10, 0, 0),
	};

	[Fact]
	public void An_order_is_active_while_open_with_a_remainder_and_no_cancel_else_done_at_its_close_time()
	{
		// IsOpen null counts as open: a remainder with no cancel keeps the order Active at its
		// open time.
		Assert.Equal((OrderStates.Active, 9), (Apply(Data(1m)).State, Apply(Data(1m)).Time.Hour));
		Assert.Equal(OrderStates.Active, Apply(Data(1m, true)).State);

		// No remainder, IsOpen false or a started cancel each make the order Done at its close
		// time.
		foreach (var done in new[] { Data(0m), Data(1m, false), Data(1m, null, true) })
		{
			var order = Apply(done);
			Assert.Equal((OrderStates.Done, 10, "order-1"), (order.State, order.Time.Hour, order.Id));
		}
	}

	[Fact]
	public void Commands_refuse_a_missing_market_quantity_rate_or_order_id_before_anything_is_sent()
	{
		// Each command must throw ArgumentException naming the bad property, before it adds any
		// parameter.
		void Check(Action<Dictionary<string, string>> add, string parameter) =>
			Assert.Equal(parameter, Assert.Throws<ArgumentException>(() => add(new Dictionary<string, string>())).ParamName);

		// Zero quantity or rate counts as missing, as do a null market and a null or whitespace
		// uuid.
		Check(new BuyLimitCommand { Market = "BTC-ETH", Quantity = 0m, Rate = 0.03m }.AddAdditionalParameters, "Quantity");
		Check(new SellLimitCommand { Market = "BTC-ETH", Quantity = 1m, Rate = 0m }.AddAdditionalParameters, "Rate");
		Check(new BuyLimitCommand { Quantity = 1m, Rate = 0.03m }.AddAdditionalParameters, "Market");
		Check(new CancelLimitCommand().AddAdditionalParameters, "Uuid");
		Check(new GetOrderCommand { Uuid = " " }.AddAdditionalParameters, "Uuid");

		var sent = new Dictionary<string, string>();
		new SellLimitCommand { Market = "BTC-ETH", Quantity = 1.5m, Rate = 0.0302m }.AddAdditionalParameters(sent);
		// Valid values are added under lower-case keys, with the decimals written as plain text.
		Assert.Equal(new Dictionary<string, string> { ["market"] = "BTC-ETH", ["quantity"] = "1.5", ["rate"] = "0.0302" }, sent);
	}
}
