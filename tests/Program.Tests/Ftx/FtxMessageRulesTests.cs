/*
 * Feeds raw websocket texts to FtxJsonConverter and checks the class of the object it builds. The
 * class is chosen by "type", and for "partial" and "update" messages also by "channel". A data
 * message on a channel the converter does not handle ("markets") throws JsonException.
 */
using System;
using BRARIVIA.Ftx;
using BRARIVIA.Ftx.Messages;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.Ftx;

/// <summary>
/// The connector's reader of websocket messages: the message class follows the "type", and for data the "channel".
/// </summary>
public sealed class FtxMessageRulesTests
{
	[Theory]
	[InlineData("{\"type\":\"subscribed\",\"channel\":\"trades\",\"market\":\"BTC-PERP\"}", typeof(FtxWsResponse))]
	[InlineData("{\"type\":\"info\",\"code\":20001,\"msg\":\"Server restarting\"}", typeof(FtxWsError))]
	[InlineData("{\"type\":\"partial\",\"channel\":\"orderbook\",\"market\":\"BTC-PERP\",\"data\":{\"bids\":[[1,2]],\"asks\":[]}}", typeof(FtxDomResponse))]
	[InlineData("{\"type\":\"update\",\"channel\":\"ticker\",\"market\":\"BTC-PERP\",\"data\":{\"bid\":1}}", typeof(FtxBidAskResponse))]
	[InlineData("{\"type\":\"update\",\"channel\":\"orders\",\"data\":{\"id\":1,\"status\":\"new\"}}", typeof(FtxOrderResponse))]
	[InlineData("{\"type\":\"update\",\"channel\":\"fills\",\"data\":{\"orderId\":1,\"tradeId\":2}}", typeof(FtxTradeResponse))]
	public void The_message_class_follows_type_and_channel(string json, Type expected)
	{
		// Deserializing to object leaves the choice of class wholly to the converter.
		Assert.IsType(expected, JsonConvert.DeserializeObject<object>(json, new FtxJsonConverter()));
	}

	[Fact]
	public void A_data_message_of_an_unknown_channel_is_refused()
	{
		// The data is an empty object, so the refusal depends only on the channel name.
		var error = Assert.Throws<JsonException>(() => JsonConvert.DeserializeObject<object>("{\"type\":\"update\",\"channel\":\"markets\",\"data\":{}}", new FtxJsonConverter()));
		Assert.Equal("Cannot determine message type", error.Message);
	}
}
