/*
 * Deserializes FTX websocket messages, requested as object, into concrete message classes chosen
 * from the JSON content. ReadJson loads the whole token, and CreateResponse picks an empty
 * instance from the top-level "type" field and, for data messages, from "channel". The serializer
 * then fills that instance from the same token. Writing is not supported, and an unknown type or
 * channel raises a JsonException.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARIVIA.Ftx.Messages;

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Ftx
{
	public class FtxJsonConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
			JsonSerializer serializer)
		{
			// The token is loaded first so that its type fields can be inspected; Populate later
			// reads the same token again through a fresh reader.
			var jsonObject = JToken.ReadFrom(reader);

			var target = CreateResponse(jsonObject);

			// Populate the object properties
			serializer.Populate(jsonObject.CreateReader(), target);

			return target;
		}

		/// <summary>
		/// The converter only applies when the target type is exactly object, so callers must
		/// deserialize to object to reach the message switch.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(object);
		}

		object CreateResponse(JToken jsonObject)
		{
			// The children of the root object are its properties, so this finds the top-level
			// "type" property and reads its value as a string; when the property is absent, type
			// is null and an exception follows.
			var properties = jsonObject.Where(i => i.Path == "type");
			var type = properties.FirstOrDefault()?.Values<string>().First();
			if (type == null)
				throw new JsonException("Cannot determine message type");


			switch (type)
			{
				case "subscribed":
				case "unsubscribed":
					return new FtxWsResponse();

				case "error":
				case "info":
					return new FtxWsError();

				case "update":
				case "partial":
					// A message without a "channel" yields null here and falls to the default
					// branch, which throws.
					var channel = jsonObject["channel"]?.ToObject<string>();
					switch (channel)
					{
						case "trades":
							return new FtxTradesResponse();

						case "orderbook":
							return new FtxDomResponse();
							
						case "orders":
							return new FtxOrderResponse();
							
						case "fills":
							return new FtxTradeResponse();

						case "ticker":
							return new FtxBidAskResponse();

						default:
							throw new JsonException("Cannot determine message type");
					}

				default:
					throw new JsonException("Cannot determine message type");
			}
		}
	}
}
