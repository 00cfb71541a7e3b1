/*
 * Json.NET converter for strings that lowercases on write and uppercases on read, so "BTCUSDT" is
 * written as "btcusdt" and read back as "BTCUSDT".
 */
using System;

using Newtonsoft.Json;

internal sealed class StringCaseConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue(((string)value).ToLowerInvariant());
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.Value is string text)
        {
            return text.ToUpperInvariant();
        }

        // Non-string tokens, such as null or numbers, are read as null.
        return null;
    }

    public override bool CanConvert(Type objectType)
    {
        return typeof(string).IsAssignableFrom(objectType);
    }
}
