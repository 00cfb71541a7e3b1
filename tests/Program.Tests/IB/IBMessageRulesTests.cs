/*
 * Checks the conversions under the IB connector without any connection. These are broker status
 * strings to order states and order types to broker names and back. They also cover the per-symbol
 * depth cache, which turns row-based book updates into price-level changes, and the trimming of
 * contracts before a request. Each test builds its input directly and asserts on returned values.
 */
using System.Linq;
using BRARIVIA.InteractiveBrokers2;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.IB;

/// <summary>The rules the connector's jobs rest on: order states and types, the depth book, the request contract.</summary>
public sealed class IBMessageRulesTests
{
	/// <summary>
	/// Matching is case-sensitive: lowercase "cancelled" maps to None like an unknown status, and
	/// PendingCancel already counts as Done.
	/// </summary>
	[Theory]
	[InlineData("PreSubmitted", OrderStates.None)]
	[InlineData("Submitted", OrderStates.Active)]
	[InlineData("PartialFilled", OrderStates.Active)]
	[InlineData("Filled", OrderStates.Done)]
	[InlineData("PendingCancel", OrderStates.Done)]
	[InlineData("Cancelled", OrderStates.Done)]
	[InlineData("Inactive", OrderStates.Failed)]
	[InlineData("cancelled", OrderStates.None)]
	public void Broker_status_maps_to_the_platforms_order_state(string status, OrderStates state)
		=> Assert.Equal(state, ApiDataConverters.GetState(status));

	/// <summary>
	/// Each type goes out as a broker name and is read back through the overload taking that name;
	/// the round trip must give the same type.
	/// </summary>
	[Theory]
	[InlineData(OrderTypes.Market)]
	[InlineData(OrderTypes.Limit)]
	[InlineData(OrderTypes.Stop)]
	[InlineData(OrderTypes.StopLimit)]
	public void Order_types_go_out_by_name_and_come_back(OrderTypes type)
		=> Assert.Equal(type, ApiDataConverters.GetOrderType(ApiDataConverters.GetOrderType(type)));

	[Fact]
	public void An_order_type_the_broker_has_no_name_for_goes_out_as_none_and_comes_back_unknown()
		=> Assert.Equal(OrderTypes.Unknown, ApiDataConverters.GetOrderType(ApiDataConverters.GetOrderType(OrderTypes.TrailingStop)));

	[Fact]
	public void A_level_that_changes_price_clears_the_old_price_and_a_deleted_level_has_no_volume()
	{
		var cache = new MarketDepthCache();
		// Arguments follow the IB depth callback: request id, row, operation (0 insert, 1 update,
		// 2 delete), side (1 is bid, as the asserts show), price, size and market maker; this
		// inserts a bid of 5 at 100.25 in row 0.
		cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 0, 0, 1, 100.25, 5, ""));

		// Moving row 0 to 100.5 emits two changes: the old price 100.25 at volume 0, then 100.5 at
		// 3.
		var changed = cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 0, 1, 1, 100.5, 3, "")).ToArray();
		Assert.Equal(new[] { (100.25m, 0m), (100.5m, 3m) }, changed.Select(d => (d.Price, d.Volume)));
		Assert.All(changed, d => Assert.Equal(MarketDataType.Bid, d.Type));

		var deleted = Assert.Single(cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 0, 2, 1, 0, 0, "")));
		Assert.Equal((100.5m, 0m), (deleted.Price, deleted.Volume));
		// Deleting the now empty row 0 again emits nothing.
		Assert.Empty(cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 0, 2, 1, 0, 0, "")));
	}

	[Fact]
	public void A_bid_that_rises_keeps_the_lower_bid_below_it_and_one_that_falls_under_it_drops_it()
	{
		var cache = new MarketDepthCache();
		cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 0, 0, 1, 100.25, 5, ""));
		// Row 0 bids 100.25 and row 1 bids 100.
		cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 1, 0, 1, 100, 4, ""));

		cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 0, 1, 1, 100.5, 5, ""));
		// After row 0 rises to 100.5 the bid at 100 is still in the book, so deleting row 1
		// reports it at volume 0.
		var kept = Assert.Single(cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 1, 2, 1, 0, 0, "")));
		Assert.Equal((100m, 0m), (kept.Price, kept.Volume));

		cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 1, 0, 1, 100, 4, ""));
		cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 0, 1, 1, 99.75, 5, ""));
		// Row 0 falling to 99.75, under row 1's 100, has already removed the level at 100, so
		// deleting row 1 emits nothing.
		Assert.Empty(cache.ApplyUpdate("ES", new MarketDepthUpdateMessage(1, 1, 2, 1, 0, 0, "")));
	}

	[Fact]
	public void The_request_contract_keeps_only_what_a_request_needs_and_crypto_goes_without_exchange()
	{
		var stock = new IBApi.Contract { LocalSymbol = "AAPL", Symbol = "AAPL", SecType = "STK", Currency = "USD", Exchange = "SMART", ConId = 9, Multiplier = "1" }.ContractForRequest();
		// Symbol and exchange stay, ConId goes back to 0 and Multiplier to null.
		Assert.Equal(("AAPL", "SMART", 0, null), (stock.LocalSymbol, stock.Exchange, stock.ConId, stock.Multiplier));

		var crypto = new SecurityFilter { Code = "BTC", Type = SecType.Crypto, Exchange = "PAXOS" }.GetContract();
		// The exchange is set explicitly so the null that follows comes from ContractForRequest's
		// handling of the crypto type.
		crypto.Exchange = "PAXOS";
		Assert.Null(crypto.ContractForRequest().Exchange);
	}
}
