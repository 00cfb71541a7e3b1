/*
 * Checks which message class OkxJsonConverter picks for websocket frames and that it throws on
 * frames it cannot place. Also checks how the login request is signed and serialized, and the
 * largest order size derived from an instrument's limits. Read deserializes to object with only
 * that converter, so the type returned is the one the converter chose.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using BRARIVIA.Okx;
using BRARIVIA.Okx.RestMessages;
using BRARIVIA.Okx.WsMessages;
using BRARIVIA.Okx.WsMessages.Pushes;
using BRARIVIA.Okx.WsMessages.Requests;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.Okx;

/// <summary>
/// The rules the OKX connector's stream handling rests on: its converter turns each message of the stream into
/// the message class the connector's handler switches on, by the message's event or channel. The connector's jobs
/// run in OkxConnectorTests.
/// </summary>
public sealed class OkxMessageRulesTests
{
	private static object Read(string json) => JsonConvert.DeserializeObject<object>(json, new OkxJsonConverter());

	[Fact]
	public void Login_reply_becomes_an_info_response_with_its_code()
	{
		// A login event becomes a WsInfoResponse, with code and msg copied into Code and Message.
		var message = Assert.IsType<WsInfoResponse>(Read("""{"event":"login","code":"60009","msg":"Login failed."}"""));

		Assert.Equal("60009", message.Code);
		Assert.Equal("Login failed.", message.Message);
	}

	[Fact]
	public void Error_about_a_subscription_keeps_the_instrument_it_names()
	{
		// An error event with an arg becomes a WsInfoEventResponse that holds that argument.
		var message = Assert.IsType<WsInfoEventResponse>(Read("""{"event":"error","arg":{"channel":"books-l2-tbt","instId":"NOPE-USDT"}}"""));

		Assert.Equal("NOPE-USDT", message.Arg.InstId);
	}

	[Fact]
	public void Error_without_an_argument_is_refused()
	{
		// Without arg, the same event throws JsonException instead of producing a message.
		Assert.Throws<JsonException>(() => Read("""{"event":"error","code":"60012","msg":"Invalid request"}"""));
	}

	[Fact]
	public void Depth_push_carries_its_instrument_and_levels()
	{
		var push = Assert.IsType<WsDomPush>(Read("""
			{"arg":{"channel":"books-l2-tbt","instId":"BTC-USDT-SWAP"},"action":"update",
			 "data":[{"asks":[["41006.8","0.6","0","1"]],"bids":[["41006.3","0.3","0","2"]],"ts":"1700000000123","checksum":-855196043}]}
			"""));

		// Levels are kept as strings: in each level the first item is the price and the second the
		// size.
		Assert.Equal("BTC-USDT-SWAP", push.Info.InstId);
		Assert.Equal("update", push.Action);
		Assert.Equal("41006.3", push.Dom[0].Bids[0][0]);
		Assert.Equal("0.6", push.Dom[0].Asks[0][1]);
	}

	[Fact]
	public void Channel_the_connector_does_not_know_is_refused()
	{
		// The converter does not know candle1m, so it throws instead of returning an object.
		Assert.Throws<JsonException>(() => Read("""{"arg":{"channel":"candle1m","instId":"BTC-USDT"},"data":[]}"""));
	}

	[Fact]
	public void Login_argument_signs_its_time_with_the_secret()
	{
		var login = OkxLogin.Create("key-1", "secret-1", "pass-1");

		using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("secret-1"));
		// The expected sign is HMAC-SHA256 of the timestamp plus GET/users/self/verify, keyed with
		// the secret, in Base64.
		var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(login.Timestamp + "GET/users/self/verify")));
		Assert.Equal(expected, login.Sign);
		// The serialized request must match exactly: op first, then args as an array holding one
		// object with these four fields in this order.
		Assert.Equal("""{"op":"login","args":[{"apiKey":"key-1","passphrase":"pass-1","timestamp":"%T","sign":"%S"}]}""".Replace("%T", login.Timestamp).Replace("%S", login.Sign),
			JsonConvert.SerializeObject(new OkxWsRequestWrapper<OkxLogin> { Operation = "login", Args = new[] { login } }));
	}
	[Fact]
	public void Largest_order_of_an_instrument_is_its_smallest_given_limit()
	{
		var instrument = JsonConvert.DeserializeObject<InstrumentRestResponse>("""
			{"code":"0","msg":"","data":[
			 {"instType":"SWAP","instId":"BTC-USDT-SWAP","maxLmtSz":"100000000","maxMktSz":"10000","maxTwapSz":"","maxIcebergSz":"1000000","maxTriggerSz":"5000","maxStopSz":"0"},
			 {"instType":"SPOT","instId":"BTC-USDT","maxLmtSz":"","maxMktSz":"","maxTwapSz":"","maxIcebergSz":"","maxTriggerSz":"","maxStopSz":""}]}
			""").Instruments;

		// Of the limits given, 100000000, 10000, 1000000 and 5000 are numbers above zero, and the
		// smallest is 5000. The maxStopSz of 0 is not taken as a limit.
		Assert.Equal(5000m, instrument[0].MaxLotSize());
		// With no limits given, MaxLotSize returns decimal.MaxValue.
		Assert.Equal(decimal.MaxValue, instrument[1].MaxLotSize());
	}
}
