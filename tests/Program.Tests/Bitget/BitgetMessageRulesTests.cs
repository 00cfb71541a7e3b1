/*
 * Checks the Bitget connector's stream and REST message rules. BitgetJsonConverter picks the
 * message type of a stream frame from its channel or event, and throws on frames it does not map.
 * REST positions and orders convert into the stream's position and order forms.
 */
using System;
using BRARIVIA.Bitget;
using BRARIVIA.Bitget.RestMessages;
using BRARIVIA.Bitget.WsMessages;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.Bitget;

/// <summary>The rules the connector's stream and REST replies rest on: which message a frame is, and the REST forms in the stream's.</summary>
public sealed class BitgetMessageRulesTests
{
	/// <summary>
	/// Deserializes to object so that the converter alone chooses the concrete type, which each
	/// test then pins down with Assert.IsType.
	/// </summary>
	private static object Read(string frame) => JsonConvert.DeserializeObject<object>(frame, new BitgetJsonConverter());

	[Fact]
	public void A_frame_is_read_as_the_message_of_its_channel_and_an_unknown_one_is_refused()
	{
		var trades = Assert.IsType<WsSubTradesResponse>(Read("{\"op\":\"push\",\"arg\":{\"channel\":\"trade\",\"instId\":\"BTCUSDT\"},\"data\":[[\"1765600000000\",\"90000.5\",\"0.2\",\"sell\"]]}"));
		Assert.Equal(("BTCUSDT", "sell"), (trades.Channel.InstId, trades.Data[0][3]));
		Assert.IsType<WsSubDomResponse>(Read("{\"op\":\"push\",\"arg\":{\"channel\":\"books\"},\"data\":[]}"));
		Assert.IsType<WsSubPositionResponse>(Read("{\"op\":\"push\",\"arg\":{\"channel\":\"positions\"},\"data\":[]}"));
		Assert.Equal("error", Assert.IsType<WsResponseResult>(Read("{\"event\":\"error\",\"code\":\"30005\"}")).Event);
		// A push on a channel the converter does not map (candle1m), and an event other than error
		// (login), both raise JsonException rather than giving null.
		Assert.Throws<JsonException>(() => Read("{\"op\":\"push\",\"arg\":{\"channel\":\"candle1m\"}}"));
		Assert.Throws<JsonException>(() => Read("{\"event\":\"login\",\"code\":\"0\"}"));
	}

	[Fact]
	public void Rest_positions_and_orders_take_the_streams_form()
	{
		// ToWsPosition keeps the REST symbol as InstId and gives InstName without its suffix:
		// BTCUSDT_UMCBL becomes BTCUSDT.
		var position = new SymbolPosition { Symbol = "BTCUSDT_UMCBL", HoldSide = "short", Total = "2", MarginCoin = "USDT" }.ToWsPosition();
		Assert.Equal(("BTCUSDT", "BTCUSDT_UMCBL", "short", "2"), (position.InstName, position.InstId, position.HoldSide, position.Total));

		var order = new BitgetOrdersResponse.BitgetOrder { Symbol = "BTCUSDT", ClientId = "a#7", Size = 0.5m, Price = 89000.5m, Fee = -0.01m, MarginCoin = "USDT", CTime = "1765600000300", UTime = "bad" }.ToWsOrder();
		// Decimals become plain strings (0.5, 89000.5). A numeric CTime parses to its
		// milliseconds, while an unparsable UTime gives 0 instead of throwing.
		Assert.Equal(("0.5", "89000.5", 1765600000300L, 0L), (order.Size, order.OrderPrice, order.Time, order.UpdTime));
		// The fee travels as an OrderFee entry whose currency is the order's margin coin.
		Assert.Equal(("USDT", "-0.01"), (order.OrderFee[0].FeeCurrency, order.OrderFee[0].Fee));
	}
}
