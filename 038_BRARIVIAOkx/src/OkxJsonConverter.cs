/*
 * Chooses which concrete OKX websocket message class a JSON object becomes, then fills that object
 * from the same JSON. ReadJson buffers the whole token first, because Create must look at its
 * "event" or "arg.channel" field before Populate can run on a fresh reader over that token. Only
 * reading is supported, and only for the declared type object.
 */
using BRARIVIA.Okx.WsMessages;
using BRARIVIA.Okx.WsMessages.Pushes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System;

namespace BRARIVIA.Okx
{
   public class OkxJsonConverter : JsonConverter
   {
      public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
      {
        throw new NotSupportedException();
      }

      public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
      {
         var jToken = JToken.ReadFrom(reader);

         // An unrecognised shape throws JsonException here, before any population.
         var target = Create(jToken);

         serializer.Populate(jToken.CreateReader(), target);

         return target;
      }

      public override bool CanConvert(Type objectType)
      {
         return objectType == typeof(object);
      }

      private object Create(JToken source)
      {         
         // On a JObject the children are properties, so this finds the top-level "event" property
         // and takes its string value, or null when there is none.
         var mess = source
            .FirstOrDefault(jt => jt.Path == "event")
            ?.Values<string>().First();

         if (mess != null)
         {
            if (source["event"] == null)
               throw new JsonException("Unknown message format");

            switch (mess)
            {
               case "login":
               case "subscribe":
                  return new WsInfoResponse();
               case "error":
                  // An error that carries "arg" gets Arg preset to a WsInstrumentSubscription so
                  // Populate fills that concrete type. An error without "arg" drops to the throw
                  // below.
                  if (source["arg"] != null)
                  {
                     return new WsInfoEventResponse { Arg = new WsInstrumentSubscription() };
                  }
                  break;
            }

            throw new JsonException("Unknown event type " + mess);
         }
        else
        {
            // Messages with no "event" are data pushes, dispatched by arg.channel. Example:
            // {"arg":{"channel":"books5"}} becomes a WsDomPush. A message with neither "event" nor
            // "arg" reaches the final throw.
            if (source["arg"] != null)
            {
                var chanel = source["arg"]["channel"]?.ToObject<string>();
                switch (chanel)
                {
                    case "trades":
                        return new WsTickPush();
                    case "tickers":
                    case "bbo-tbt":
                        return new WsBestPush();
                    case "books-l2-tbt":
                    case "books5":
                        return new WsDomPush();
                    case "open-interest":
                        return new WsOiPush();
                    case "account":
                        return new WsBalancePush();
                    case "positions":
                        return new WsPositionPush();
                    case "orders":
                        return new WsOrderPush();
                    case "orders-algo":
                        return new WsStopOrderPush();
                    case "mark-price":
                        return new WsMarkPricePush();
                    default:
                        throw new JsonException("Unknown channel: " + source["arg"]["channel"]?.ToObject<string>() + " content: ");
                }                
            }
        }

        throw new JsonException("Unknown message format");
      }
   }
}
