/*
 * Turns WebSocket JSON into concrete message objects wherever the declared type is
 * IConvertibleData. ReadJson buffers the whole token. ConvertObject then looks at its top-level
 * "result" or "method" field and returns an empty instance of the matching type.
 * serializer.Populate fills that instance from the buffered token. Because "result" is checked
 * first, a message holding both fields is treated as a subscription result. WriteJson always
 * throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
#pragma warning disable 1998

namespace BRARIVIA.Whitebit;

public class WhitebitJsonConverter : JsonConverter
{
    /// <summary>
    /// Returns an unpopulated instance. It throws JsonException when neither key is present or
    /// "method" is null, and ArgumentOutOfRangeException for an unlisted result type or method
    /// name.
    /// </summary>
    private object ConvertObject(JToken jToken)
    {
        var result = string.Empty;

        // Compares the paths of the direct children, so only top-level "result" and "method"
        // properties count here.
        if (jToken.Any(x => x.Path == "result"))
            result = "result";
        else if (jToken.Any(x => x.Path == "method"))
            result = "method";

        if (string.IsNullOrEmpty(result))
            throw new JsonException("Не удалось успешно десериализовать файл");

        object target;

        switch (result)
        {
            case "result":
                if (jToken["result"]?.Type == null)
                    throw new JsonException("Не удалось успешно десериализовать файл");
                // A string result maps to WsSubResult<string>, while an object or JSON null maps
                // to WsSubResult<SubResult>. For example, {"id":1,"result":{"status":"success"}}
                // picks SubResult.
                switch (jToken["result"]?.Type)
                {
                    case JTokenType.String:
                        target = new WsMessages.WsSubResult<string>();
                        break;
                    case JTokenType.Object:
                    case JTokenType.Null:
                        target = new WsMessages.WsSubResult<WsMessages.SubResult>();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;
            case "method":
                // The string in the "method" field chooses the push type here. A non-string value
                // makes ToObject throw before this check.
                string method = jToken["method"]?.ToObject<string>();
                if (method == null)
                    throw new JsonException("Не удалось успешно десериализовать файл");
                switch (method)
                {
                    // These five methods share WsDefaultPush, whose params stay as untyped
                    // objects.
                    case "deals_update":
                    case "orders_executed_update":
                    case "orders_pending_update":
                    case "orders_stop_update":
                    case "balanceFutures_update":
                        target = new WsMessages.Pushes.WsDefaultPush();
                        break;
                    // Spot balances map each key to a BalanceInfo, while margin balances map each
                    // key to a plain string.
                    case "balanceSpot_update":
                        target = new WsMessages.Pushes.WsBalance<RestMessages.BalanceInfo>();
                        break;
                    case "balanceMargin_update":
                        target = new WsMessages.Pushes.WsBalance<string>();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;
            default:
                throw new JsonException("Не удалось успешно десериализовать файл");
        }


        return target;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue,
        JsonSerializer serializer)
    {
        // Reading the full token consumes the reader, so the token is kept both for inspection and
        // for replay.
        var jObject = JToken.ReadFrom(reader);

        var target = ConvertObject(jObject);
        
        // A fresh reader over the buffered token is needed because the original reader has already
        // moved past the value.
        serializer.Populate(jObject.CreateReader(), target);

        return target;
    }

    /// <summary>
    /// Only the exact interface type matches, not its implementations, so a property declared as a
    /// concrete push type is read without this converter.
    /// </summary>
    public override bool CanConvert(Type objectType) =>
        objectType switch
        {
            _ when objectType == typeof(WsMessages.IConvertibleData) => true,
            _ => false
        };
}
