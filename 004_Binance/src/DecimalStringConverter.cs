/*
 * Write-only Json.NET converter for decimal and nullable decimal values that writes each one as a
 * JSON string built by ToInvariantString rather than as a JSON number.
 */
using System;

using Newtonsoft.Json;

using Utils.Common;

internal sealed class DecimalStringConverter : JsonConverter
{
    /// <summary>
    /// Returning false keeps Json.NET from calling ReadJson during deserialization.
    /// </summary>
    public override bool CanRead => false;

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        throw new NotSupportedException(ResourceStrings.GetString(-1823747696));
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(decimal) || objectType == typeof(decimal?);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue(((decimal)value).ToInvariantString());
    }
}
