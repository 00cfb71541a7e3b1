/*
 * Read-only base class for Json.NET converters. ReadJson loads the current token as a JObject and
 * returns whatever the subclass's CreateFromJson builds from it, while WriteJson always throws.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal abstract class JObjectConverter : JsonConverter
{
    protected abstract object CreateFromJson(JObject data);

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader == null)
        {
            throw new ArgumentNullException(nameof(reader));
        }

        // JObject.Load throws if the reader is not positioned on a JSON object.
        var jObject = JObject.Load(reader);

        if (jObject == null)
        {
            throw new ArgumentNullException($"{nameof(jObject)} cannot be null.");
        }

        return CreateFromJson(jObject);
    }
}
