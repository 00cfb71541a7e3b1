// Stand-in for the CGate .NET API (ru.micexrts.cgate.message): the messages a listener hands its handler and a
// publisher posts, and the field values they carry. A record's field the run's input does not give reads as zero
// (or an empty text), as in a record the gateway fills with zeros.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ru.micexrts.cgate.message
{
	public enum MessageType
	{
		MsgOpen,
		MsgClose,
		MsgData,
		MsgStreamData,
		MsgTnBegin,
		MsgTnCommit,
		MsgP2ReplOnline,
		MsgP2ReplLifeNum,
		MsgP2ReplClearDeleted,
		MsgP2ReplReplState,
	}

	public class Message : IDisposable
	{
		internal Message(MessageType type)
		{
			Type = type;
		}

		public MessageType Type { get; }

		public void Dispose()
		{
		}

		public override string ToString() => Type.ToString();
	}

	/// <summary>One record of a replication stream's table.</summary>
	public sealed class StreamDataMessage : Message
	{
		private readonly IDictionary<string, object> _fields;

		internal StreamDataMessage(string msgName, long rev, IDictionary<string, object> fields)
			: base(MessageType.MsgStreamData)
		{
			MsgName = msgName;
			Rev = rev;
			_fields = fields;
		}

		/// <summary>The table's name.</summary>
		public string MsgName { get; }

		/// <summary>The record's revision.</summary>
		public long Rev { get; }

		public Value this[string name] => new Value(_fields, name);

		public override string ToString() => $"{Type} {MsgName} rev {Rev}";
	}

	/// <summary>A message made by a publisher, or a reply to one.</summary>
	public sealed class DataMessage : Message
	{
		internal DataMessage(string msgName)
			: base(MessageType.MsgData)
		{
			MsgName = msgName;
		}

		public string MsgName { get; }

		public uint UserId { get; set; }

		internal Dictionary<string, object> Fields { get; } = new Dictionary<string, object>();

		public Value this[string name] => new Value(Fields, name);

		public override string ToString() => $"{Type} {MsgName} user {UserId}";
	}

	public sealed class P2ReplLifeNumMessage : Message
	{
		internal P2ReplLifeNumMessage(uint lifeNumber)
			: base(MessageType.MsgP2ReplLifeNum)
		{
			LifeNumber = lifeNumber;
		}

		public uint LifeNumber { get; }
	}

	public sealed class P2ReplClearDeletedMessage : Message
	{
		internal P2ReplClearDeletedMessage(long tableRev)
			: base(MessageType.MsgP2ReplClearDeleted)
		{
			TableRev = tableRev;
		}

		public long TableRev { get; }
	}

	public sealed class P2ReplStateMessage : Message
	{
		internal P2ReplStateMessage(string replState)
			: base(MessageType.MsgP2ReplReplState)
		{
			ReplState = replState;
		}

		public string ReplState { get; }
	}

	/// <summary>A field of a message: read as the type asked, or set.</summary>
	public sealed class Value
	{
		private readonly IDictionary<string, object> _fields;
		private readonly string _name;

		internal Value(IDictionary<string, object> fields, string name)
		{
			_fields = fields;
			_name = name;
		}

		private object Raw => _fields.TryGetValue(_name, out var value) ? value : null;

		private decimal Number => Raw switch
		{
			null => 0m,
			string text when text.Length == 0 => 0m,
			string text => decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture),
			DateTime => throw new CGateException(ErrorCode.InvalidArgument, $"field {_name} is a time"),
			var value => Convert.ToDecimal(value, CultureInfo.InvariantCulture),
		};

		// Whole numbers are cut to the field's width, as the gateway's fixed-size fields hold them.
		public byte asByte() => unchecked((byte)(long)Number);

		public short asShort() => unchecked((short)(long)Number);

		public int asInt() => unchecked((int)(long)Number);

		public long asLong() => (long)Number;

		public decimal asDecimal() => Number;

		public string asString() => Raw switch
		{
			null => string.Empty,
			IFormattable value => value.ToString(null, CultureInfo.InvariantCulture),
			var value => value.ToString(),
		};

		public DateTime asDateTime() => Raw switch
		{
			null => DateTime.MinValue,
			DateTime value => value,
			var value => DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None),
		};

		public void set(string value) => _fields[_name] = value;

		public void set(int value) => _fields[_name] = (long)value;

		public void set(long value) => _fields[_name] = value;

		public void set(decimal value) => _fields[_name] = value;

		public override string ToString() => asString();
	}
}
