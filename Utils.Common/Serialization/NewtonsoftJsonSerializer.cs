namespace Utils.Common.Serialization
{
	using System;
	using System.Security;
	using System.Text;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Serialization;

	/// <summary>
	/// Objects as UTF-8 JSON.
	/// </summary>
	public class NewtonsoftJsonSerializer : ISerializer
	{
		public bool IncludeNullValues { get; set; } = true;

		/// <summary>Writes the .NET type of each object, so that a field of an interface or base type reads back as what it was.</summary>
		public bool IncludeTypeName { get; set; }

		public bool IndentedOutput { get; set; }

		public ObjectCreationHandling ObjectCreationHandling { get; set; } = ObjectCreationHandling.Auto;

		public ISerializationBinder SerializationBinder { get; set; }

		/// <summary>Passwords (<see cref="SecureString"/>) are written and read as plain strings.</summary>
		public bool SerializePasswordAsSimpleString { get; set; }

		public byte[] Serialize<T>(T value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(T), Settings));

		public T Deserialize<T>(byte[] data) => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data), Settings);

		public byte[] Serialize(object value, Type type) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, type, Settings));

		public object Deserialize(byte[] data, Type type) => JsonConvert.DeserializeObject(Encoding.UTF8.GetString(data), type, Settings);

		private JsonSerializerSettings Settings
		{
			get
			{
				var settings = new JsonSerializerSettings
				{
					NullValueHandling = IncludeNullValues ? NullValueHandling.Include : NullValueHandling.Ignore,
					TypeNameHandling = IncludeTypeName ? TypeNameHandling.Auto : TypeNameHandling.None,
					Formatting = IndentedOutput ? Formatting.Indented : Formatting.None,
					ObjectCreationHandling = ObjectCreationHandling,
				};
				if (SerializationBinder != null)
					settings.SerializationBinder = SerializationBinder;
				if (SerializePasswordAsSimpleString)
					settings.Converters.Add(new SimpleStringPasswordConverter());
				return settings;
			}
		}

		private class SimpleStringPasswordConverter : JsonConverter<SecureString>
		{
			public override void WriteJson(JsonWriter writer, SecureString value, JsonSerializer serializer) => writer.WriteValue(value.ToSimpleString());

			public override SecureString ReadJson(JsonReader reader, Type objectType, SecureString existingValue, bool hasExistingValue, JsonSerializer serializer) =>
				reader.Value is string text ? text.ToSecureString() : null;
		}

		/// <summary>JSON text; with <paramref name="withTypes"/> it carries the .NET type names.</summary>
		public T Deserialize<T>(string json, bool withTypes) => json.Deserialize<T>(withTypes);

		/// <summary>JSON bytes in an encoding (null: UTF-8), with settings (null: the defaults).</summary>
		public T Deserialize<T>(byte[] data, Encoding encoding, JsonSerializerSettings settings) =>
			JsonConvert.DeserializeObject<T>((encoding ?? Encoding.UTF8).GetString(data), settings);
	}
}
