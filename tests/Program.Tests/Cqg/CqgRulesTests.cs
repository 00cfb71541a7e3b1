/*
 * Checks the CQG adapter's pure conversions without a server: wire decimals, contract titles and
 * search filters, currencies, order statuses, outgoing orders, subscription levels, depth updates
 * and position sums. Each test builds its inputs inline and compares the converted values
 * directly. The depth helper and the position manager are driven through several calls in a row,
 * so their tests also check what carries over between calls and what a reset clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Cqg;
using BRARIVIA.Cqg.Extensions;
using MarketData2;
using OBVENO.DataFeedsCore;
using TradeRouting2;
using Xunit;

namespace Program.Tests.Cqg;

/// <summary>
/// The rules the CQG connector's jobs rest on: its messages into the platform's entities (numbers, contract titles,
/// orders), the subscription levels, the order-state mapping, the depth book's updates and the position's values.
/// </summary>
public sealed class CqgRulesTests
{
	/// <summary>
	/// Value equals significand times ten to the exponent: 449925 × 10^-2 gives 4499.25, -5 × 10^-1
	/// gives -0.5.
	/// </summary>
	[Theory]
	[InlineData("4499.25", 449925, -2)]
	[InlineData("-0.5", -5, -1)]
	[InlineData("2", 2, 0)]
	public void A_decimal_goes_to_the_wire_as_significand_and_exponent_and_comes_back(string text, long significand, int exponent)
	{
		var value = decimal.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

		var wire = value.ToCqgDecimal();

		Assert.Equal((significand, exponent), (wire.Significand, wire.Exponent));
		Assert.Equal(value, Adapter.ToDecimal(wire));
		// A missing wire decimal reads as zero.
		Assert.Equal(0m, Adapter.ToDecimal(null));
	}

	[Fact]
	public void A_contract_title_gives_code_exchange_and_kind_and_a_code_is_searched_by_its_title()
	{
		// A known title gives the short code with a one-digit year ("Z26" becomes "Z6") and the
		// exchange; an unknown title comes back as its own code with an empty exchange.
		Assert.Equal(Tuple.Create("ESZ6", "LME", SecType.Futures), "E-Mini S&P500Z26".DeconstructTitle());
		Assert.Equal(Tuple.Create("CLF7", "LME", SecType.Futures), "Crude OilF27".DeconstructTitle());
		Assert.Equal(Tuple.Create("XYZ", "", SecType.Futures), "XYZ".DeconstructTitle());

		// The reverse direction: a known code becomes the title that is searched, "6E" maps to a
		// currency pair, and an unknown code passes unchanged.
		Assert.Equal("E-Mini S&P500Z6", new SecurityFilter { Code = "ESZ6" }.DecomposeFilter());
		Assert.Equal("EUR/USD", new SecurityFilter { Code = "6E" }.DecomposeFilter());
		Assert.Equal("ZZZZ9", new SecurityFilter { Code = "ZZZZ9" }.DecomposeFilter());
	}

	[Fact]
	public void A_currency_the_platform_knows_gives_its_portfolio_and_another_none()
	{
		Assert.Equal(Currencies.USD, "USD".DeconstructCurrency());
		// A currency the platform doesn't know gives null, so it gets no portfolio of its own.
		Assert.Null("XXX".DeconstructCurrency());
	}

	[Theory]
	[InlineData(Shared1.OrderStatus.Status.InTransit, OrderStates.Pending)]
	[InlineData(Shared1.OrderStatus.Status.InCancel, OrderStates.Pending)]
	[InlineData(Shared1.OrderStatus.Status.Working, OrderStates.Active)]
	[InlineData(Shared1.OrderStatus.Status.Activeat, OrderStates.Active)]
	[InlineData(Shared1.OrderStatus.Status.Filled, OrderStates.Done)]
	[InlineData(Shared1.OrderStatus.Status.Cancelled, OrderStates.Done)]
	[InlineData(Shared1.OrderStatus.Status.Expired, OrderStates.Done)]
	[InlineData(Shared1.OrderStatus.Status.Rejected, OrderStates.Failed)]
	[InlineData(Shared1.OrderStatus.Status.Disconnected, OrderStates.Failed)]
	public void An_order_status_maps_to_the_platforms_order_state(Shared1.OrderStatus.Status status, OrderStates state)
	{
		// Pending covers the in-transit and in-cancel states, Done the ended ones, and Failed both
		// rejected and disconnected.
		Assert.Equal(state, new Order2.OrderStatus { Status = (uint)status }.TransactionToOrderStates());
	}

	[Fact]
	public void An_order_goes_to_the_server_with_scaled_prices_and_its_type_side_and_duration()
	{
		var order = new Order
		{
			ExtId = 63932756764032,
			Security = new Security { PriceMultiplier = 0.25m },
			Direction = OrderDirections.Sell,
			Type = OrderTypes.StopLimit,
			QuantityToFill = 3,
			Price = 4499,
			TriggerPrice = 4500.25m,
		};

		// Prices are divided by the PriceMultiplier: 4499 / 0.25 gives 17996 and 4500.25 / 0.25
		// gives 18001; the client order id is ExtId as a decimal string.
		var placed = order.Record(101, 7);

		Assert.Equal((101, 7u, "63932756764032"), (placed.AccountId, placed.ContractId, placed.ClOrderId));
		Assert.Equal((17996L, 18001L, 3m), (placed.ScaledLimitPrice, placed.ScaledStopPrice, Adapter.ToDecimal(placed.Qty)));
		Assert.Equal((OrderTypes.StopLimit, OrderDirections.Sell), (placed.Type(), placed.Direction()));
		// No expiry gives GTC, today gives Day, and a later date gives GTD with GoodThruDate
		// carrying that date's ticks.
		Assert.Equal(Order2.Order.Duration.DurationGtc, (Order2.Order.Duration)placed.duration);
		order.ExpiryDate = DateTime.Today;
		Assert.Equal(Order2.Order.Duration.DurationDay, order.ToCompDuration());
		order.ExpiryDate = new DateTime(2027, 1, 15);
		Assert.Equal(Order2.Order.Duration.DurationGtd, order.ToCompDuration());
		Assert.Equal(new DateTime(2027, 1, 15), new DateTime(order.Record(101, 7).GoodThruDate));
	}

	[Fact]
	public void The_platforms_subscription_gives_the_level_asked_and_a_level_the_data_it_brings()
	{
		// Time and sales with depth asks for trades, best bid/ask and DOM; the reverse mapping
		// gives Trades | Bba | Dom, and end-of-day data maps to no subscription.
		Assert.Equal(MarketDataSubscription.Level.LevelTradesBbaDom, (SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth).DecomonsateLevel());
		Assert.Equal(MarketDataSubscription.Level.LevelTradesBba, (SubscriptionType.Trades | SubscriptionType.Bba).DecomonsateLevel());
		Assert.Equal(MarketDataSubscription.Level.LevelTrades, SubscriptionType.Trades.DecomonsateLevel());
		Assert.Equal(MarketDataSubscription.Level.LevelNone, SubscriptionType.None.DecomonsateLevel());

		Assert.Equal(SubscriptionType.Trades | SubscriptionType.Bba | SubscriptionType.Dom, MarketDataSubscription.Level.LevelTradesBbaDom.DeconstructLevel());
		Assert.Equal(SubscriptionType.None, MarketDataSubscription.Level.LevelEndOfDay.DeconstructLevel());
	}

	[Fact]
	public void The_depth_book_gives_the_levels_of_one_message_a_deleted_level_at_zero_and_a_side_change_as_two()
	{
		// The helper gathers the levels set since the last Reset; right after a Reset,
		// GetMarketDepth is null.
		var helper = new InvalidQuoteHelper();
		var security = new Security { Code = "ESZ6" };
		var time = new DateTime(2026, 12, 13, 10, 0, 0);
		(MarketDataType, decimal, decimal)[] Levels() => helper.GetMarketDepth().Select(d => (d.Type, d.Volume, d.Price)).ToArray();

		helper.Reset();
		Assert.Null(helper.GetMarketDepth());

		helper.SetPriceLevel(security, time, MarketDataType.Bid, 100m, 5m);
		helper.SetPriceLevel(security, time, MarketDataType.Ask, 101m, 7m);
		Assert.Equal(new[] { (MarketDataType.Bid, 5m, 100m), (MarketDataType.Ask, 7m, 101m) }, Levels());

		helper.Reset();
		// After the Reset, ask 101 at zero is reported as deleted, the ask at 100 first zeroes the
		// earlier bid at 100, and the zero bid at 99, never set, adds nothing.
		helper.SetPriceLevel(security, time, MarketDataType.Ask, 101m, 0m);
		helper.SetPriceLevel(security, time, MarketDataType.Ask, 100m, 2m);
		helper.SetPriceLevel(security, time, MarketDataType.Bid, 99m, 0m);
		Assert.Equal(new[] { (MarketDataType.Ask, 0m, 101m), (MarketDataType.Bid, 0m, 100m), (MarketDataType.Ask, 2m, 100m) }, Levels());
		// A level for a different security code throws.
		Assert.Throws<Exception>(() => helper.SetPriceLevel(new Security { Code = "NQH7" }, time, MarketDataType.Bid, 1m, 1m));
	}

	[Fact]
	public void The_position_is_the_signed_sum_of_open_lots_at_their_weighted_price_with_each_closed_group_once()
	{
		var position = new Position { Security = new Security { Code = "ESZ6" } };
		// Lots and closed groups are kept by their Id, so sending the same Id again replaces the
		// earlier entry instead of adding to it.
		var manager = new CqgPositionManager(new CqgConnector(), position);
		var groups = new List<PurchaseAndSalesGroup> { new PurchaseAndSalesGroup { Id = 1, RealizedProfitLoss = 50 } };

		manager.Process(new OpenPosition { Id = 1, Qty = 2m.ToCqgDecimal(), PriceCorrect = 100 });
		manager.Process(new OpenPosition { Id = 2, Qty = 1m.ToCqgDecimal(), PriceCorrect = 103 });
		manager.Process(groups);
		// Volume 2 + 1 = 3, average (2 × 100 + 1 × 103) / 3 = 101, realized 50.
		Assert.Equal((3m, 101m, 50m), (position.Volume, position.AveragePrice, position.RealizedPnL));

		// lot 1 closed, a short lot opened, the same group again and a new one
		manager.Process(new OpenPosition { Id = 1, Qty = 0m.ToCqgDecimal(), PriceCorrect = 100 });
		manager.Process(new OpenPosition { Id = 3, Qty = 4m.ToCqgDecimal(), PriceCorrect = 98, IsShort = true });
		groups.Add(new PurchaseAndSalesGroup { Id = 2, RealizedProfitLoss = -20 });
		manager.Process(groups);
		// Lot 1 at zero is dropped and short lot 3 counts as -4, so volume is 1 − 4 = -3; group 1
		// counts once, so realized is 50 − 20 = 30.
		Assert.Equal((-3m, 30m), (position.Volume, position.RealizedPnL));
		Assert.Equal((103m * 1 + 98m * 4) / 3, position.AveragePrice);

		// a snapshot clears the lots once per trade snapshot
		manager.ResetCanClearCache();
		// ClearCache runs after ResetCanClearCache; with an empty group list processed afterwards,
		// volume, average price and realized PnL all read zero.
		manager.ClearCache();
		manager.Process(new List<PurchaseAndSalesGroup>());
		Assert.Equal((0m, 0m, 0m), (position.Volume, position.AveragePrice, position.RealizedPnL));
	}
}
