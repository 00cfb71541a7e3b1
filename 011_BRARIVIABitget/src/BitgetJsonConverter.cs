/*
 * Reads incoming websocket JSON into a concrete message type that it chooses from the JSON itself,
 * for targets declared as object. ReadJson loads the whole token, CreateObject inspects its
 * top-level "event" or "op" property to construct an empty instance, and the serializer then fills
 * that instance from the same token. Writing is not supported, and an unrecognised shape raises
 * JsonException.
 */
using System;
using Newtonsoft.Json;
using BRARIVIA.Bitget.WsMessages;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BRARIVIA.Bitget
{
    public class BitgetJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.ReadFrom(reader);
            var target = CreateObject(token);
            // The original reader has already been consumed by ReadFrom, so a new reader over the
            // token is needed to fill the chosen instance.
            serializer.Populate(token.CreateReader(), target);
            return target;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object);
        }

        private object CreateObject(JToken token)
        {
            // Only direct children are scanned, so a top-level event or op property counts and
            // nested ones do not.
            var eventValue = token.Where(x => x.Path is "event" or "op").FirstOrDefault()?.Values<string>().First();
            if (eventValue == null)
                throw new JsonException("Unexpected missing property \"event\"");

            if (token["event"] != null)
            {
                // Acknowledgements: unsubscribe and error map to a plain result, and subscribe
                // maps to one only when it carries an arg; any other value, including subscribe
                // without arg, throws.
                switch (eventValue)
                {
                    case "unsubscribe":
                    case "error":
                        return new WsResponseResult();
                    case "subscribe":
                        if (token["arg"] != null)
                            return new WsResponseResult() { Arg = new ChannelInfo() };
                        break;
                }
                throw new JsonException($"Unsupported event {eventValue}");
            }
            if (token["op"] != null)
            {
                // Pushed data is told apart by arg.channel, matched against the client's
                // channel-name constants, and an unknown or missing channel throws.
                var channelVal = token["arg"]["channel"]?.ToObject<string>();
                switch (channelVal)
                {
                    case BitgetWsSocketClient.WsTrades:
                        return new WsSubTradesResponse();
                    case BitgetWsSocketClient.WsTickers:
                        return new WsSubTickerResponse();
                    case BitgetWsSocketClient.WsDepth:
                        return new WsSubDomResponse();
                    case BitgetWsSocketClient.WsAccount:
                        return new WsAccountResponse();
                    case BitgetWsSocketClient.WsOrders:
                        return new WsSubOrdersResponse();
                    case BitgetWsSocketClient.WsPositions:
                        return new WsSubPositionResponse();
                    case BitgetWsSocketClient.WsStopOrders:
                        return new WsStopOrderResponse();
                    default:
                        throw new JsonException($"Unsupported channel {token["arg"]["channel"]?.ToObject<string>()}");
                }
            }
            throw new JsonException("Unexpected missing property \"event\"");
        }
    }
}
