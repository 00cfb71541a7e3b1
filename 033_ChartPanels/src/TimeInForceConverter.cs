/*
 * JSON converter for TimeInForce. It writes values as their string form. It reads an enum value
 * directly, a name or short code as a string, or the numbers 0 and 1. Anything unrecognised
 * returns existingValue.
 */
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;

internal sealed class TimeInForceConverter : Newtonsoft.Json.JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
        writer.WriteValue(value?.ToString() ?? null);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.Value is TimeInForce valueConst)
        {
            return valueConst;
        }

       var x = reader.Value;
       // A string is mapped by name first and then by short code, for example "GTC" lowercases to
       // "gtc" and gives GoodTillCancel. A null result falls through to existingValue.
       if (x is string str )
       {
              var t =  TranslateValueToConst(str);
              if (t != null)
              {
                  return t.Value;
              }
       }
       else if (x is long l)
       {
           return TranslateValueToConst(l) ?? existingValue;
       }
       else if (x is int i1)
       {
           // The int widens to the long overload, so 1 maps to GoodTillCancel and 5 falls back to
           // existingValue.
           return TranslateValueToConst(i1) ?? existingValue;
       }

       return  existingValue;
    }

    private object? TranslateValueToConst(long value)
    {
        return value switch
               {
                   0 => TimeInForce.Day,
                   1 => TimeInForce.GoodTillCancel,
                   _ => null
               };
    }

    private TimeInForce? TranslateValueToConst(string value)
    {
        value = value.ToLower();

        if (Enum.TryParse<TimeInForce>(value, true, out var result))
            return result;

        return value switch
               {
                   "day" => TimeInForce.Day,
                   "gtc" => TimeInForce.GoodTillCancel,
                   "immediatorcancel" => TimeInForce.ImmediateOrCancel,
                   "fillorkill" => TimeInForce.FillOrKill,
                   _ => null
               };
    }

    /// <summary>
    /// Also claims plain string and int targets, not only TimeInForce.
    /// </summary>
    public override bool CanConvert(Type objectType) =>
        objectType == typeof(TimeInForce) || objectType == typeof(string) || objectType == typeof(int);
}
