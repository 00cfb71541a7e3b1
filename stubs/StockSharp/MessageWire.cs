// Part of the StockSharp stand-in: how the FIX adapter stand-in and its counterparty put messages on the line:
// a session opens with the logon, then one JSON message a line, naming its message class.
namespace StockSharp.Fix
{
	using System;
	using System.IO;

	using Newtonsoft.Json;

	using StockSharp.Messages;

	public static class MessageWire
	{
		private static readonly JsonSerializerSettings _settings = new()
		{
			TypeNameHandling = TypeNameHandling.Auto,
			FloatParseHandling = FloatParseHandling.Decimal,
			Converters = { new ErrorConverter() },
		};

		public static void WriteLogon(TextWriter writer, FixLogon logon) => writer.WriteLine(JsonConvert.SerializeObject(logon));

		public static FixLogon ReadLogon(TextReader reader)
		{
			var line = reader.ReadLine();
			return line == null ? null : JsonConvert.DeserializeObject<FixLogon>(line);
		}

		public static void Write(TextWriter writer, Message message)
			=> writer.WriteLine(JsonConvert.SerializeObject(message, typeof(Message), _settings));

		/// <summary>The next message; null at the end of the session.</summary>
		public static Message Read(TextReader reader)
		{
			var line = reader.ReadLine();
			return line == null ? null : JsonConvert.DeserializeObject<Message>(line, _settings);
		}

		/// <summary>An error goes on the line as its text and comes back as an InvalidOperationException.</summary>
		private sealed class ErrorConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) => typeof(Exception).IsAssignableFrom(objectType);

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((Exception)value).Message);

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
				=> reader.Value is string text ? new InvalidOperationException(text) : null;
		}
	}
}
