/*
 * Converts DateTime values to and from Unix milliseconds in JSON. A null token reads as DateTime's
 * default value.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.SignalR.Model;

/// <summary>
/// Reads the hub's times, milliseconds since 1970 (UTC); a null leaves the default time.
/// </summary>
internal class TimestampConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType == typeof(DateTime);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return default(DateTime);
        }

        // Convert.ToInt64 accepts an integer or a numeric string token; for example, 1500 becomes
        // one and a half seconds after the epoch, as a UTC time.
        return DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(reader.Value)).UtcDateTime;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // A DateTime of local or unspecified kind is taken as local time here, so only UTC values
        // round-trip unchanged.
        writer.WriteValue(new DateTimeOffset((DateTime)value).ToUnixTimeMilliseconds());
    }
}
