/*
 * Checks how the connector's deserializer picks a message type for a raw WebSocket frame, and how
 * a deal is built from a push's array of fields.
 */
using System;
using BRARIVIA.Whitebit;
using BRARIVIA.Whitebit.WsMessages;
using BRARIVIA.Whitebit.WsMessages.Pushes;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.Whitebit;

/// <summary>
/// The rules the WhiteBIT connector's stream rests on: which message a
/// frame is read into, and a deal's fields from the push's array.
/// </summary>
public sealed class WhitebitMessageRulesTests
{
	/// <summary>
	/// The result is returned as object so that each test can assert which concrete type the frame
	/// was read into.
	/// </summary>
	private static object Read(string frame) => WhitebitExtensions.DeserializeMessage(frame, new WhitebitJsonConverter());

	[Fact]
	public void A_reply_is_read_by_its_results_shape_and_a_frame_without_result_or_error_is_refused()
	{
		// An object result is read as WsSubResult<SubResult>, and a string result as
		// WsSubResult<string>. The id and a null error carry over.
		var reply = Assert.IsType<WsSubResult<SubResult>>(Read("{\"id\":10000,\"result\":{\"status\":\"success\"},\"error\":null}"));
		Assert.Equal((10000, null), (reply.Id, reply.Error));
		Assert.Equal("pong", Assert.IsType<WsSubResult<string>>(Read("{\"id\":0,\"result\":\"pong\",\"error\":null}")).Result);
		// Neither this frame, which has a method and an id but no result or error, nor one with an
		// array result matches any known shape, and both throw.
		Assert.Throws<ArgumentOutOfRangeException>(() => Read("{\"id\":1,\"method\":\"depth_update\",\"params\":[]}"));
		Assert.Throws<ArgumentOutOfRangeException>(() => Read("{\"id\":1,\"result\":[1,2]}"));
	}

	[Fact]
	public void A_push_is_read_by_its_method()
	{
		// A frame with a null id and the balance method is read as a balance push, keyed by asset
		// name.
		var push = Assert.IsType<WsBalance<BRARIVIA.Whitebit.RestMessages.BalanceInfo>>(Read("{\"id\":null,\"method\":\"balanceSpot_update\",\"params\":[{\"BTC\":{\"available\":\"0.4\",\"freeze\":\"0.2\"}}]}"));
		Assert.Equal(("0.4", "0.2"), (push.Params[0]["BTC"].Available, push.Params[0]["BTC"].Freeze));
	}

	[Fact]
	public void A_deal_is_taken_from_a_nine_field_array_only()
	{
		// The nine elements map in order onto the asserted fields, and the double time becomes a
		// decimal. The ninth element, a boolean, is not among the asserted fields.
		var deal = new object[] { 7L, 1765600000.5, "BTC_USDT", 99L, "90000.5", "0.01", "0.9", "run-1", true }.ToDeal();
		Assert.Equal((7L, 1765600000.5m, "BTC_USDT", 99L, "90000.5", "0.01", "0.9", "run-1"),
			(deal.Id, deal.Time, deal.Market, deal.OrderId, deal.Price, deal.Amount, deal.Fee, deal.ClientId));
		// An array with fewer than nine elements gives null, not an exception.
		Assert.Null(new object[] { 7L, 1m }.ToDeal());
	}
}
