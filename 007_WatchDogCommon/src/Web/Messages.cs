/*
 * Defines the JSON shapes written and read with Newtonsoft.Json, using snake_case keys set through
 * JsonProperty. A RequestMessage names a server, a source, a command and its arguments. A
 * ResponseMessage carries an ErrorData, a payload implementing IMessageData, or both. The payloads
 * are a single metric value, a notification, and a ServersDescriptionData tree that runs from
 * servers to sources, and from sources to metrics with their rules and to commands. Each payload
 * exposes a constant Type, written as an enum name, so a reader can tell which kind arrived.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WatchDog.Common.Web
{
	public class ErrorData
	{
		[JsonProperty(PropertyName = "code", NullValueHandling = NullValueHandling.Include)]
		public int Code { get; set; }

		[JsonProperty(PropertyName = "message", NullValueHandling = NullValueHandling.Include)]
		public string Message { get; set; }
	}


	public class MetricValueData : IMessageData
	{
		/// <summary>
		/// Get-only and constant, so Newtonsoft writes it on output but has nothing to set on
		/// input. StringEnumConverter writes the member name rather than its number. The same holds
		/// for the other payloads' Type properties.
		/// </summary>
		[JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Include)]
		[JsonConverter(typeof(StringEnumConverter))]
		public MessageDataTypes Type { get { return MessageDataTypes.MetricValue; } }

		[JsonProperty(PropertyName = "server", NullValueHandling = NullValueHandling.Include)]
		public string Server { get; set; }
    
		[JsonProperty(PropertyName = "source", NullValueHandling = NullValueHandling.Include)]
		public string Source { get; set; }

		[JsonProperty(PropertyName = "metric", NullValueHandling = NullValueHandling.Include)]
		public string Metric { get; set; }

		[JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Include)]
		public string Id { get; set; }
		
		/// <summary>
		/// The value is a string, unlike the typed wrappers of the protobuf MetricValue, so any
		/// reading has to be turned into text to fit here.
		/// </summary>
		[JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Include)]
		public string Value { get; set; }
	}

	public class NotificationMessageData : IMessageData
	{
		[JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Include)]
		[JsonConverter(typeof(StringEnumConverter))]
		public MessageDataTypes Type { get { return MessageDataTypes.NotificationMessage; } }

		/// <summary>
		/// Written in Newtonsoft's default ISO 8601 form unless the serializer settings say
		/// otherwise.
		/// </summary>
		[JsonProperty(PropertyName = "time", NullValueHandling = NullValueHandling.Include)]
		public DateTime Time { get; set; }

		[JsonProperty(PropertyName = "server", NullValueHandling = NullValueHandling.Include)]
		public string Server { get; set; }

		[JsonProperty(PropertyName = "source", NullValueHandling = NullValueHandling.Include)]
		public string Source { get; set; }

		[JsonProperty(PropertyName = "warning_level", NullValueHandling = NullValueHandling.Include)]
		[JsonConverter(typeof(StringEnumConverter))]
		public WarningLevels WarningLevel { get; set; }

		[JsonProperty(PropertyName = "message", NullValueHandling = NullValueHandling.Include)]
		public string Message { get; set; }
	}

	public class RequestMessage
	{
		[JsonProperty(PropertyName = "server_id", NullValueHandling = NullValueHandling.Include)]
		public long ServerId { get; set; }

		/// <summary>
		/// NullValueHandling.Include writes a null SourceId or Command as null rather than omitting
		/// it, and it assigns null when the incoming JSON holds null.
		/// </summary>
		[JsonProperty(PropertyName = "source_id", NullValueHandling = NullValueHandling.Include)]
		public string SourceId { get; set; }

		[JsonProperty(PropertyName = "command", NullValueHandling = NullValueHandling.Include)]
		public string Command { get; set; }

		[JsonProperty(PropertyName = "args", NullValueHandling = NullValueHandling.Include)]
		public IEnumerable<string> Args { get; set; }

		/// <summary>
		/// Args starts empty, so a request built without arguments serializes as "args": [] instead
		/// of null. JSON with no "args" key keeps this default, but an explicit "args": null
		/// replaces it with null because NullValueHandling is Include.
		/// </summary>
		public RequestMessage()
		{
			this.Args = Enumerable.Empty<string>();
		}
	}

	public class ResponseMessage
	{
		/// <summary>
		/// With Ignore, Error and Data are left out of the output when null. A response with only
		/// data therefore has no error key, and the reverse also holds.
		/// </summary>
		[JsonProperty(PropertyName = "error", NullValueHandling = NullValueHandling.Ignore)]
		public ErrorData Error { get; set; }

		/// <summary>
		/// Typed as the interface, so Newtonsoft serializes the runtime object's properties. Those
		/// include its constant type field, which tells the reader what kind of payload this is.
		/// </summary>
		[JsonProperty(PropertyName = "data", NullValueHandling = NullValueHandling.Ignore)]
		public IMessageData Data { get; set; }
	}
    
	public class ServersDescriptionData : IMessageData
	{
		[JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Include)]
		[JsonConverter(typeof(StringEnumConverter))]
		public MessageDataTypes Type { get { return MessageDataTypes.ServersDescription; } }

		/// <summary>
		/// A null list is written as "servers": null, not []. The nested Sources, Metrics, Rules,
		/// Commands and Args lists below behave the same way.
		/// </summary>
		[JsonProperty(PropertyName = "servers", NullValueHandling = NullValueHandling.Include)]
		public List<ServerDescriptionData> Servers { get; set; }
	}

	public class ServerDescriptionData
	{
		[JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Include)]
		public long Id { get; set; }

		[JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Include)]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "is_connected", NullValueHandling = NullValueHandling.Include)]
		public bool IsConnected { get; set; }

		[JsonProperty(PropertyName = "sources", NullValueHandling = NullValueHandling.Include)]
		public List<SourceDescriptionData> Sources { get; set; }
	}

	public class SourceDescriptionData
	{
		[JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Include)]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Include)]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "is_enabled", NullValueHandling = NullValueHandling.Include)]
		public bool IsEnabled { get; set; }

		[JsonProperty(PropertyName = "state", NullValueHandling = NullValueHandling.Include)]
		public string State { get; set; }

		[JsonProperty(PropertyName = "metrics", NullValueHandling = NullValueHandling.Include)]
		public List<MetricDescriptionData> Metrics { get; set; }

		[JsonProperty(PropertyName = "commands", NullValueHandling = NullValueHandling.Include)]
		public List<CommandDescriptionData> Commands { get; set; }
	}

	public class MetricDescriptionData
	{
		[JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Include)]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Include)]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Include)]
		public string Value { get; set; }

		[JsonProperty(PropertyName = "rules", NullValueHandling = NullValueHandling.Include)]
		public List<RuleDescriptionData> Rules { get; set; }
	}

	public class RuleDescriptionData
	{
		[JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Include)]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Include)]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "is_triggered", NullValueHandling = NullValueHandling.Include)]
		public bool IsTriggered { get; set; }

		[JsonProperty(PropertyName = "warning_level", NullValueHandling = NullValueHandling.Include)]
		[JsonConverter(typeof(StringEnumConverter))]
		public WarningLevels WarningLevel { get; set; }
	}

	public class CommandDescriptionData
	{
		[JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Include)]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "args", NullValueHandling = NullValueHandling.Include)]
		public List<string> Args { get; set; }
	}


}
