/*
 * Feeds sample Phemex stream messages through PhemexJsonConverter and checks which message class
 * each becomes. The class is picked by the keys present (book, trades, accounts, accounts_p,
 * wallets, error/result) or, for the 24h push, by that key's value. A message matching no known
 * shape is checked to throw JsonException. The tests share only the static Read helper.
 */
using BRARIVIA.Phemex;
using BRARIVIA.Phemex.WsMessages;
using BRARIVIA.Phemex.WsMessages.Pushes;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.Phemex;

/// <summary>
/// The rules the Phemex connector's stream handling rests on: its converter turns each stream message into the
/// message class the connector's handler switches on, by the fields it finds.
/// </summary>
public sealed class PhemexMessageRulesTests
{
	/// <summary>
	/// Each call deserializes to the IConvertibleData interface with a new converter, which chooses
	/// the concrete class to build.
	/// </summary>
	private static IConvertibleData Read(string json) => JsonConvert.DeserializeObject<IConvertibleData>(json, new PhemexJsonConverter());

	[Fact]
	public void Book_push_becomes_a_depth_push_with_its_levels()
	{
		var push = Assert.IsType<WsDepthPush>(Read("""
			{"book":{"asks":[[87705000,1000000]],"bids":[[87700000,2000000]]},"depth":30,"sequence":79,"symbol":"sBTCUSDT","timestamp":1700000000000000000,"type":"incremental"}
			"""));

		Assert.Equal("sBTCUSDT", push.Symbol);
		Assert.Equal("incremental", push.Type);
		// Each level is [price, size]: Bids[0][0] is the first bid's price, Asks[0][1] the first
		// ask's size.
		Assert.Equal(87700000, push.Book.Bids[0][0]);
		Assert.Equal(1000000, push.Book.Asks[0][1]);
	}

	[Fact]
	public void Trades_push_is_told_from_the_account_pushes_by_its_key()
	{
		var push = Assert.IsType<WsTickPush>(Read("""{"sequence":1,"symbol":"BTCUSD","trades":[[1700000000000000000,"Buy",87700000,10]],"type":"incremental"}"""));

		Assert.Equal("BTCUSD", push.Symbol);
		// Account pushes differ by key suffix: accounts gives the plain contract push, accounts_p
		// the hedged one, and wallets the spot push.
		Assert.IsType<WsContractPush>(Read("""{"accounts":[],"orders":[],"positions":[],"sequence":1,"type":"snapshot"}"""));
		Assert.IsType<WsHedgedContractPush>(Read("""{"accounts_p":[],"orders_p":[],"positions_p":[],"sequence":1,"type":"snapshot"}"""));
		Assert.IsType<WsSpotPush>(Read("""{"wallets":[],"orders":{"open":[],"closed":[],"fills":[]},"sequence":1,"type":"snapshot"}"""));
	}

	[Fact]
	public void Contract_order_values_beyond_the_int_range_are_read()
	{
		// 25 BTC filled and 30 BTC left, in the push's 1e-8 units
		var push = Assert.IsType<WsContractPush>(Read("""{"accounts":[],"orders":[{"orderID":"ord-1","symbol":"BTCUSD","side":"Buy","execValueEv":2500000000,"leavesValueEv":3000000000}],"positions":[],"sequence":1,"type":"incremental"}"""));

		// Both values exceed int.MaxValue (2147483647), so they are read only if the fields are
		// long.
		Assert.Equal((2500000000L, 3000000000L), (push.Orders[0].ExecValueEv, push.Orders[0].LeavesValueEv));
	}

	[Fact]
	public void Answer_with_no_error_is_a_subscription_result()
	{
		var answer = Assert.IsType<WsResponse<SubscriptionResult>>(Read("""{"error":null,"id":1000,"result":{"status":"success"}}"""));

		Assert.Equal((1000L, "success"), (answer.Id, answer.Result.Status));
	}

	[Fact]
	public void Hedged_24h_push_is_told_from_the_plain_one_by_its_value()
	{
		Assert.IsType<WsMarket24HedgedPush>(Read("""{"spot_p_market24h":"spot_p_market24h.hedged.update","timestamp":1}"""));
		// The key alone is not enough: a value other than the hedged update is refused.
		Assert.Throws<JsonException>(() => Read("""{"spot_p_market24h":"spot_p_market24h.other","timestamp":1}"""));
	}

	[Fact]
	public void Message_of_no_known_shape_is_refused()
	{
		// An id without error or result fits no shape.
		Assert.Throws<JsonException>(() => Read("""{"id":1}"""));
	}
}
