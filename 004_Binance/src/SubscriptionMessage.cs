/*
 * Turns a subclass's appended text into one outgoing message line and parses incoming JSON into a
 * T2 payload placed in a new T1 response. Subclasses fill in only AppendMessage; the type
 * parameters fix the converter, the response wrapper and the payload type.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BRARIVIA.Binance.WebSocket.Common;
using BRARIVIA.Binance.WebSocket.Model;
using BRARIVIA.Binance.SystemMessages;

internal abstract class SubscriptionMessage<T, T1, T2> : StreamRequest where T : JsonConverter, new() where
	T1 : WebSocketResponse, new() where T2 : class, new()
{
	public override string BuildMessage()
	{
		var stringBuilder = new StringBuilder();
		this.AppendMessage(stringBuilder);
		// Strips Environment.NewLine sequences, so text appended across several lines still
		// becomes one line.
		return stringBuilder.ToString().Replace(Environment.NewLine, string.Empty);
	}

	protected virtual void AppendMessage(StringBuilder e)
	{
	}

	protected override BaseResponse ParseResponse(string e)
	{
		// Deserialization depends on this converter, so a missing one stops parsing before any
		// JSON is read.
		if (this.GetConverter() == null)
			throw new ArgumentNullException(ResourceStrings.GetString(-1823747869));
		T2 data = JsonConvert.DeserializeObject<T2>(e, new JsonConverter[]
		{
			this.GetConverter()
		});
		// The new() constraint on T1 allows a fresh instance here, whose Data receives the parsed
		// payload.
		var instance = Activator.CreateInstance<T1>();
		instance.Data = data;
		return instance;
	}
}
