/*
 * Picks the concrete WebSocket message type from the fields a JSON object carries, then lets the
 * serializer fill it in. ReadJson buffers the whole token, CreateConvertedObject checks which
 * fields are present, and Populate copies the token into the new object. The converter only claims
 * IConvertibleData, and writing is not supported.
 */
namespace BRARIVIA.Phemex;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARIVIA.Phemex.WsMessages;
using BRARIVIA.Phemex.WsMessages.Pushes;
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;

public class PhemexJsonConverter : JsonConverter
{
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		var token = JToken.ReadFrom(reader);
		var result = CreateConvertedObject(token);
		// A fresh reader over the buffered token is needed because the original reader has already
		// been consumed.
		serializer.Populate(token.CreateReader(), result);
		return result;
	}

	public override bool CanConvert(Type objectType) => objectType == typeof(IConvertibleData);

	private object CreateConvertedObject(JToken token)
	{
		// WS response objects have an "error" field

		var error = token.Children().FirstOrDefault(tk => tk.Path == "error");
		// Null when there is no error field; an error field that is not an object with a code
		// gives 0.
		long? errorCode = error == null ? null : ((token["error"] as JObject)?["code"]?.Value<long>() ?? 0);

			if(errorCode != null)
			{
				// Code 9999 gives a string result. Every other code, 0 included, gives a
				// SubscriptionResult.
				if((int)errorCode.Value == 9999)
				{
					return new WsResponse<string>();
				}
				else
				{
					return new WsResponse<SubscriptionResult>();
				}
			}
			else
			{
				// tick push
				if (token["last"] != null || token["close"] != null || token["trades"] != null || token["trades_p"] != null)
				{
					return new WsTickPush();
				}
				else if (token["aggSellEv"] != null || token["book"] != null)
				{
					// The checks run in order, so a message that carries both a tick field and
					// "book" becomes a tick push.
					return new WsDepthPush();
				}
				else if (token["wallets"] != null)
				{
					return new WsSpotPush();
				}
				else if (token["accounts"] != null)
				{
					return new WsContractPush();
				}
				else if (token["accounts_p"] != null)
				{
					return new WsHedgedContractPush();
				}
				else if (token["priceEp"] != null)
				{
					return new WsIndexTickPush();
				}
				else if (token["type"] != null)
				{
					// A message with both "type" and "spot_market24h" is read as WsMarketPush,
					// because this test comes first.
					return new WsMarketPush();
				}
				else if (token["spot_market24h"] != null)
				{
					return new WsMarket24Push();
				}
				else if (token["spot_p_market24h"] != null)
				{
					// The field's value picks the variant, and any other value throws.
					string pushType = token["spot_p_market24h"]?.ToObject<string>();
					if (pushType == "spot_p_market24h.hedged.update")
					{
						return new WsMarket24HedgedPush();
					}
					else if (pushType == "spot_p_market24h.update")
					{
						return new WsMarket24Push();
					}
					else
					{
						throw new JsonException("Unknown WebSocket response: " + token["spot_p_market24h"]?.ToObject<string>() + " received");
					}
				}
				else
				{
					throw new JsonException("Unknown WebSocket response received");
				}
			}
	}
}
