namespace Utils.Common.Serialization
{
	using System;
	using System.Globalization;
	using Newtonsoft.Json;

	/// <summary>
	/// A UTC time as the number of milliseconds since 1970-01-01, in JSON a number or a string of
	/// one.
	/// </summary>
	public class EpochTimeConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) => objectType == typeof(DateTime) || objectType == typeof(DateTime?);

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return objectType == typeof(DateTime) ? default(DateTime) : null;

			var milliseconds = Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
			return DateTime.UnixEpoch.AddMilliseconds(milliseconds);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}

			writer.WriteValue(((DateTime)value).ToUnixTimestampMs());
		}
	}
}
