/*
 * Reads Bybit websocket JSON into typed message objects. ReadJson buffers the token, and
 * GetDeserializationType picks an empty message instance from the first property name and the
 * "op", "type" and "data" fields. The serializer then populates that instance, and wrapped order
 * book snapshots are flattened into a level-array message. Writing throws, and CanConvert accepts
 * only object.
 */
using Newtonsoft.Json.Linq;
using BRARIVIA.Bybit.Messages;
using BRARIVIA.Bybit.Models;

namespace BRARIVIA.Bybit;

public class BybitJsonConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        BybitWsMessage<BybitDomWrap>? msgL3 = null;
        // The whole token is buffered so the type choice can inspect several fields before
        // anything is populated.
        var token = JToken.ReadFrom(reader);
        var message = GetDeserializationType(token);
        serializer.Populate(token.CreateReader(), message!);
        if (message is BybitWsMessage<BybitDomWrap> msgL3old)
            msgL3 = msgL3old;

        // A wrapped snapshot comes back as a level-array message with the same Type and Topic,
        // matching the shape of an unwrapped snapshot.
        return msgL3 != null ? new BybitWsMessage<BybitDomLevel[]>
        {
            Type = msgL3.Type,
            Topic = msgL3.Topic,
            Data = msgL3.Data.Levels
        }: message;
    }

    private object GetDeserializationType(JToken jObject)
    {
        // Only the first property picks the family: "success" means a response and "op" means a
        // data message; anything else, including an empty object, throws.
        switch (jObject.First?.Path)
        {
            case "success":
                return new BybitWsResponse();
            case "op":
                break;
            default:
                throw new JsonException($"Unprocessed object type during json deserialization");
        }

        // Topics are matched by prefix, and a missing "op" reaches the default arm and throws. A
        // snapshot whose first data property is "order_book" takes the wrapped form.
        return jObject["op"]?.ToObject<string>() switch
        {
            "position" => new BybitWsMessage<BybitPositionInfo[]>(),
            "order" => new BybitWsMessage<BybitOrder[]>(),
            "stoporder" => new BybitWsMessage<BybitOrder[]>(),
            "execution" => new BybitWsMessage<BybitExecution[]>(),
            "wallet" => new BybitWsMessage<BybitWalletInfo[]>(),
            { } op when op.StartsWith("liquidation") => new BybitWsMessage<BybitLiquidation>(),
            { } op when op.StartsWith("instrument_info") => jObject["type"]?.ToObject<string>() switch
            {
                "snapshot" => new BybitWsMessage<BybitInstrumentInfo>(),
                "delta" => new BybitWsMessage<BybitDelta<BybitInstrumentInfo>>(),
                _ => throw new JsonException($"Unprocessed object type during json deserialization")
            },
            { } op when op.StartsWith("trade") => new BybitWsMessage<BybitTick[]>(),
            { } op when op.StartsWith("orderBookL2") => jObject["type"]?.ToObject<string>() switch
            {
                "snapshot" => jObject["data"]?.First?.Path == "data.order_book" 
                    ? new BybitWsMessage<BybitDomWrap>() 
                    : new BybitWsMessage<BybitDomLevel[]>(),
                "delta" => new BybitWsMessage<BybitDelta<BybitDomLevel>>(),
                _ => throw new JsonException($"Unprocessed object type during json deserialization")
            },
            _ => throw new JsonException($"Unprocessed object type during json deserialization")
        };
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(object);
    }
}
