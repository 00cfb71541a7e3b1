/*
 * Turns each incoming websocket JSON object into a response object, choosing the type from the
 * object's first property name. Table data and subscription confirmations are resolved through
 * TableConverterBase entries registered by table name, so RegisterTable must be called before
 * deserializing. Any exception while parsing becomes a WarningMessage that is returned instead of
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARIVIA.Bitmex.SystemMessages;
using BRARIVIA.Bitmex.WebSocket.Common;
using BRARIVIA.Bitmex.WebSocket.V1.Authenticated;

internal sealed class WebSocketMessageConverter : JsonConverter, IEnumerable<TableConverterBase>
{
	private readonly Dictionary<string, TableConverterBase> _collection = new Dictionary<string, TableConverterBase>();

	public WebSocketMessageConverter()
	{
	}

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

		try
		{
			JObject data = JObject.Load(reader);

			return Read(data);
		}
		catch (Exception err)
		{
			// This also catches the out-of-range action from ReadAsStreamData and an empty object,
			// whose missing first property makes Read fail.
			return CreateWarningMessage("Error from parsing, body: ", err);
		}
	}

	public override bool CanConvert(Type objectType)
	{
		return typeof(BaseResponse).IsAssignableFrom(objectType);
	}

	private object Read(JObject data)
	{
		// For a top-level property the path is just its name, so the switch compares the first
		// property's name against the known field names.
		string propName = data.First.Path;
		switch (propName)
		{
			case OperationErrorMessage.Fields.Info:
				return ReadAs<InfoMessage>(data);
			case OperationErrorMessage.Fields.Success:
				return ReadAsSubscribeData(data);
			case ErrorMessage.Fields.Table:
				return ReadAsStreamData(data);
			case OperationErrorMessage.Fields.Error:
				return ReadAs<ErrorMessage>(data);
			case StatusMessage.Fields.Status:
				return ReadAs<StatusMessage>(data);
		}

		return CreateWarningMessage("Unknown response type: " + data.ToString(Formatting.None) + " Name reader is dynamic json object used");
	}

	private object ReadAsStreamData(JObject data)
	{
		string table = data[ErrorMessage.Fields.Table].Value<string>();
		// A table with no registered converter yields null rather than a warning.
		if (!_collection.TryGetValue(table, out var _table))
			return null;

		var action = data[ErrorMessage.Fields.Action].ToObject<OperationActions>();
		switch (action)
		{
			case OperationActions.Partial:
			case OperationActions.Insert:
			case OperationActions.Update:
			case OperationActions.Delete:
				// All four known actions map to the same registered response type; the action does
				// not affect the result beyond being validated.
				return data.ToObject(_table.GetResponseType());
			default: 
				{
					throw new ArgumentOutOfRangeException(ErrorMessage.Fields.Action, action, $"Value {ErrorMessage.Fields.Action} not apply on as_stream");
				}
		}
	}
	private object ReadAs<T>(JObject data)
	{
		return data.ToObject(typeof(T));
	}

	private object ReadAsSubscribeData(JObject data)
	{
		// A false success yields null; a success without a subscribe field is treated as an
		// authentication reply.
		if (!data[OperationErrorMessage.Fields.Success].Value<bool>())
			return null;

		//Если это подтверждение, то вернем его
		//Если нет, значит это данные
		JToken jToken = data[OperationErrorMessage.Fields.Subscribe];
		if (jToken == null)
			return data.ToObject<AuthenticationResponse>();

		// The subscribe value is shortened by TruncateAtMarker and then looked up as a table name;
		// an unregistered name yields null.
		string rawData = BitmexConverters.TruncateAtMarker(jToken.Value<string>());
		if (!_collection.TryGetValue(rawData, out var _table))
			return null;

		return data.ToObject(_table.GetRequestType());
	}

	private static WarningMessage CreateWarningMessage(string message, Exception exception = null)
	{
		return new WarningMessage{Message = message, Exception = exception};
	}

	public void RegisterTable(TableConverterBase table)
	{
		if (table == null)
			throw new ArgumentNullException(nameof(table));

		// Dictionary.Add throws ArgumentException if a table with the same name is already
		// registered.
		_collection.Add(table.TableName, table);
	}

	public IEnumerator<TableConverterBase> GetEnumerator()
	{
		return _collection.Values.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
