using System;
using System.Net;
using Newtonsoft.Json;
using Utils.Common.Network;

/// <summary>
/// Stores an end point as its "host:port" text; its address object cannot be written field by
/// field (an IPv4 address throws on its ScopeId).
/// </summary>
internal sealed class EndPointJsonConverter : JsonConverter<EndPoint>
{
	public override void WriteJson(JsonWriter writer, EndPoint? value, JsonSerializer serializer)
	{
		if (value == null)
			writer.WriteNull();
		else
			writer.WriteValue(value.GetAddressWithPort());
	}

	public override EndPoint? ReadJson(JsonReader reader, Type objectType, EndPoint? existingValue, bool hasExistingValue, JsonSerializer serializer)
	{
		return reader.Value is string text ? text.ToEndPoint() : null;
	}
}
