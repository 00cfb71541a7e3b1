/*
 * Base for Json.NET converters that load the current JSON value as an array and pass it to a
 * subclass's ConvertArray, whose result becomes the deserialized object; writing is not supported.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal abstract class JsonArrayConverter<T0> : JsonConverter
	where T0 : class
{
	public abstract object ConvertArray(JArray array);

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		//Пока пишут не нужно
		throw new NotSupportedException();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader == null) throw new ArgumentNullException(nameof(reader));
		if (objectType == null) throw new ArgumentNullException(nameof(objectType));
		if (serializer == null) throw new ArgumentNullException(nameof(serializer));

		JArray array = JArray.Load(reader);
		if (array == null) throw new ArgumentNullException(nameof(array));

		return ConvertArray(array);
	}

	public override bool CanConvert(Type objectType)
	{
		if (objectType == null) throw new ArgumentNullException(nameof(objectType));

		// Accepts T0 itself and any type assignable to it.
		return typeof(T0).IsAssignableFrom(objectType);
	}
}
