// Stand-in for the CGate router and the exchange behind it, in-process: the replication streams are the run's input,
// a JSON file named by the CGATE_INPUT environment variable (see examples/ConnectorRun/runs/plaza2/cgate-input.json):
//   { "lifenum": N, "onlineIntervalMs": MS,
//     "streams": { "<stream>": { "rows": [ { "table": "<table>", "<field>": value, … } ], "online": [ … ] } } }
// "rows" are the stream's records (its snapshot); "online" are records that come one transaction each, every
// onlineIntervalMs, to a listener opened with an online mode. A record's replID, replRev and replAct may be given;
// else replRev counts the table's records, replID is replRev and replAct 0. The exchange takes the orders posted
// (OrdPub, OrdCancelPub, OrdChgPub): it answers each with a reply carrying the poster's user id and an error code
// (0: done) and its text, and puts each order's change as a record of the fut_orders table on the fut_trade stream.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using ru.micexrts.cgate.message;

namespace ru.micexrts.cgate
{
	internal static class Router
	{
		private const string OrdersStream = "fut_trade";
		private const string OrdersTable = "fut_orders";
		private const string InstrumentsTable = "fut_sess_contents";

		private static readonly object Sync = new object();
		private static readonly List<Subscription> Subscriptions = new List<Subscription>();
		private static Input _input;
		private static readonly Dictionary<long, Dictionary<string, object>> Orders = new Dictionary<long, Dictionary<string, object>>();
		private static long _lastOrderId;

		private static Input Current
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("CGATE_INPUT");
				// The input is read again whenever CGATE_INPUT names another file, which also
				// forgets posted orders and restarts order ids at 1; no router process is reached.
				if (_input == null || _input.Path != path)
				{
					if (string.IsNullOrEmpty(path) || !File.Exists(path))
						throw new CGateException(ErrorCode.Unreachable, $"router unreachable: no input (CGATE_INPUT='{path}')");

					_input = Input.Load(path);
					Orders.Clear();
					_lastOrderId = 0;
				}

				return _input;
			}
		}

		public static void CheckThere()
		{
			lock (Sync)
				_ = Current;
		}

		/// <summary>
		/// Once no listener is left, forgets the streams' records taken from posts; the input is read again when next
		/// asked.
		/// </summary>
		public static void Reset()
		{
			lock (Sync)
			{
				if (Subscriptions.Count != 0)
					return;

				_input = null;
				Orders.Clear();
				_lastOrderId = 0;
			}
		}

		public static Subscription Subscribe(Listener listener, string mode)
		{
			lock (Sync)
			{
				var input = Current;
				var stream = input.GetStream(listener.StreamName);
				var subscription = new Subscription(listener, stream, input, mode);
				listener.Deliver(new P2ReplLifeNumMessage(input.LifeNum));

				if (subscription.Snapshot)
				{
					listener.Deliver(new Message(MessageType.MsgTnBegin));
					foreach (var record in stream.Records.Where(r => r.Rev > subscription.RevisionOf(r.Table)))
						subscription.Deliver(record);
					listener.Deliver(new Message(MessageType.MsgTnCommit));
				}

				listener.Deliver(new Message(MessageType.MsgP2ReplOnline));
				Subscriptions.Add(subscription);
				return subscription;
			}
		}

		/// <summary>Ends a subscription; gives its replication state, to open it again where it stopped.</summary>
		public static string Unsubscribe(Subscription subscription)
		{
			lock (Sync)
			{
				Subscriptions.Remove(subscription);
				return subscription.ReplState;
			}
		}

		/// <summary>The exchange's answer to a posted message; the order's change goes to the orders stream.</summary>
		public static DataMessage Post(DataMessage message)
		{
			lock (Sync)
			{
				var input = Current;
				var reply = new DataMessage(message.MsgName + "Reply") { UserId = message.UserId };
				var (code, text) = message.MsgName switch
				{
					"OrdPub" => AddOrder(input, message, reply),
					"OrdCancelPub" => CancelOrder(input, message),
					"OrdChgPub" => MoveOrder(input, message, reply),
					_ => throw new CGateException(ErrorCode.InvalidArgument, $"unknown message {message.MsgName}"),
				};
				reply["error_code"].set(code);
				reply["error_text"].set(text);
				return reply;
			}
		}

		private static (int, string) AddOrder(Input input, DataMessage message, DataMessage reply)
		{
			var isin = message["isin_id"].asString();
			var instrument = input.Streams.Values.SelectMany(s => s.Records)
				.Where(r => r.Table == InstrumentsTable)
				.Select(r => r.Fields)
				.FirstOrDefault(f => new[] { "isin", "short_isin", "isin_id" }.Any(n => f.TryGetValue(n, out var v) && Convert.ToString(v, CultureInfo.InvariantCulture) == isin));
			// Only the instrument and a positive amount are checked here (codes 1 and 2); a
			// missing or malformed date_exp throws from ParseExact instead of giving a code.
			if (instrument == null)
				return (1, $"instrument '{isin}' not found");

			var amount = message["amount"].asLong();
			if (amount <= 0)
				return (2, $"amount {amount} is not positive");

			var now = DateTime.Now;
			var order = new Dictionary<string, object>
			{
				["isin_id"] = instrument.TryGetValue("isin_id", out var isinId) ? isinId : 0L,
				["id_ord"] = ++_lastOrderId,
				["ext_id"] = message["id_ord"].asLong(),
				["moment"] = now,
				["dir"] = message["dir"].asLong(),
				["price"] = message["price"].asDecimal(),
				["amount"] = amount,
				["amount_rest"] = amount,
				["action"] = 1L,
				["client_code"] = message["client_code"].asString(),
				["comment"] = message["user_id"].asString(),
				["local_time"] = now,
				["expiry_date"] = DateTime.ParseExact(message["date_exp"].asString(), "yyyyMMdd", CultureInfo.InvariantCulture),
			};
			Orders[_lastOrderId] = order;
			reply["order_id"].set(_lastOrderId);
			Publish(input, order);
			return (0, string.Empty);
		}

		private static (int, string) CancelOrder(Input input, DataMessage message)
		{
			var id = message["code_to_del"].asLong();
			if (!Orders.Remove(id, out var order))
				return (3, $"order {id} not found");

			Publish(input, Removal(order));
			return (0, string.Empty);
		}

		private static (int, string) MoveOrder(Input input, DataMessage message, DataMessage reply)
		{
			var id = message["code_to_chg"].asLong();
			if (!Orders.Remove(id, out var order))
				return (3, $"order {id} not found");

			var amount = message["amount"].asLong();
			if (amount <= 0)
				return (2, $"amount {amount} is not positive");

			Publish(input, Removal(order));
			var moved = new Dictionary<string, object>(order)
			{
				["id_ord"] = ++_lastOrderId,
				["moment"] = DateTime.Now,
				["price"] = message["price"].asDecimal(),
				["amount"] = amount,
				["amount_rest"] = amount,
				["action"] = 1L,
			};
			Orders[_lastOrderId] = moved;
			reply["order_id"].set(_lastOrderId);
			Publish(input, moved);
			return (0, string.Empty);
		}

		/// <summary>The record of an order's removal: the amount removed is what was left of it.</summary>
		private static Dictionary<string, object> Removal(Dictionary<string, object> order) => new Dictionary<string, object>(order)
		{
			["moment"] = DateTime.Now,
			["action"] = 0L,
			["amount"] = order["amount_rest"],
			["amount_rest"] = 0L,
		};

		private static void Publish(Input input, Dictionary<string, object> order)
		{
			var stream = input.GetStream(OrdersStream);
			var record = stream.Add(OrdersTable, new Dictionary<string, object>(order) { ["replID"] = order["id_ord"] });
			// The record reaches online listeners during Post, before the reply is returned, each
			// in its own transaction.
			foreach (var subscription in Subscriptions.Where(s => s.Stream == stream && s.Online))
			{
				subscription.Listener.Deliver(new Message(MessageType.MsgTnBegin));
				subscription.Deliver(record);
				subscription.Listener.Deliver(new Message(MessageType.MsgTnCommit));
			}
		}

		internal sealed class Subscription
		{
			private readonly Dictionary<string, long> _revisions = new Dictionary<string, long>();
			private readonly Input _input;
			private int _nextOnline;
			private DateTime _nextOnlineTime;

			public Subscription(Listener listener, StreamData stream, Input input, string mode)
			{
				Listener = listener;
				Stream = stream;
				_input = input;

				var kind = Regex.Match(mode, @"mode=([a-z+]+)").Groups[1].Value;
				Snapshot = kind.Length == 0 || kind.Contains("snapshot");
				Online = kind.Length == 0 || kind.Contains("online");

				// The revisions the listener has: given per table, or inside its saved replication state; those of
				// another life of the stream do not count.
				var lifeNum = Regex.Match(mode, @"lifenum=(\d+)");
				if (!lifeNum.Success || uint.Parse(lifeNum.Groups[1].Value, CultureInfo.InvariantCulture) == input.LifeNum)
				{
					foreach (Match table in Regex.Matches(mode, @"(?:tables=\\?""([^""\\]+)\\?""|rev\.([^=;""]+)=?):?(\d+)"))
						_revisions[table.Groups[1].Success ? table.Groups[1].Value : table.Groups[2].Value] = long.Parse(table.Groups[3].Value, CultureInfo.InvariantCulture);
				}

				_nextOnlineTime = DateTime.UtcNow + input.OnlineInterval;
			}

			public Listener Listener { get; }

			public StreamData Stream { get; }

			public bool Snapshot { get; }

			public bool Online { get; }

			public long RevisionOf(string table) => _revisions.TryGetValue(table, out var rev) ? rev : 0;

			public string ReplState
			{
				get
				{
					var builder = new StringBuilder().Append("lifenum=").Append(_input.LifeNum.ToString(CultureInfo.InvariantCulture));
					foreach (var (table, rev) in _revisions)
						builder.Append(";rev.").Append(table).Append('=').Append(rev.ToString(CultureInfo.InvariantCulture));
					return builder.ToString();
				}
			}

			public void Deliver(Record record)
			{
				_revisions[record.Table] = Math.Max(RevisionOf(record.Table), record.Rev);
				Listener.Deliver(new StreamDataMessage(record.Table, record.Rev, record.Fields));
			}

			/// <summary>The stream's next online record, once its time has come.</summary>
			public void PumpOnline()
			{
				// Gives at most one online record per call, and only once the interval has passed,
				// so records flow only as often as something calls this.
				lock (Sync)
				{
					if (!Online || _nextOnline >= Stream.Online.Count || DateTime.UtcNow < _nextOnlineTime)
						return;

					var record = Stream.Online[_nextOnline++];
					_nextOnlineTime = DateTime.UtcNow + _input.OnlineInterval;
					Listener.Deliver(new Message(MessageType.MsgTnBegin));
					Deliver(record);
					Listener.Deliver(new Message(MessageType.MsgTnCommit));
				}
			}
		}

		internal sealed class Record
		{
			public string Table;
			public long Rev;
			public Dictionary<string, object> Fields;
		}

		internal sealed class StreamData
		{
			private readonly Dictionary<string, long> _lastRev = new Dictionary<string, long>();

			public List<Record> Records { get; } = new List<Record>();

			public List<Record> Online { get; } = new List<Record>();

			public Record Add(string table, Dictionary<string, object> fields)
			{
				var record = Make(table, fields);
				Records.Add(record);
				return record;
			}

			public Record Make(string table, Dictionary<string, object> fields)
			{
				var rev = fields.TryGetValue("replRev", out var given) ? Convert.ToInt64(given, CultureInfo.InvariantCulture) : _lastRev.GetValueOrDefault(table) + 1;
				_lastRev[table] = Math.Max(_lastRev.GetValueOrDefault(table), rev);
				fields["replRev"] = rev;
				fields.TryAdd("replID", rev);
				fields.TryAdd("replAct", 0L);
				return new Record { Table = table, Rev = rev, Fields = fields };
			}
		}

		internal sealed class Input
		{
			public string Path;
			public uint LifeNum;
			public TimeSpan OnlineInterval;
			public readonly Dictionary<string, StreamData> Streams = new Dictionary<string, StreamData>();

			public StreamData GetStream(string name)
			{
				if (!Streams.TryGetValue(name, out var stream))
					Streams[name] = stream = new StreamData();
				return stream;
			}

			public static Input Load(string path)
			{
				using var document = JsonDocument.Parse(File.ReadAllText(path));
				var root = document.RootElement;
				var input = new Input
				{
					Path = path,
					LifeNum = root.TryGetProperty("lifenum", out var lifeNum) ? lifeNum.GetUInt32() : 1,
					OnlineInterval = TimeSpan.FromMilliseconds(root.TryGetProperty("onlineIntervalMs", out var interval) ? interval.GetInt32() : 1000),
				};

				if (root.TryGetProperty("streams", out var streams))
				{
					foreach (var stream in streams.EnumerateObject())
					{
						var data = input.GetStream(stream.Name);
						if (stream.Value.TryGetProperty("rows", out var rows))
							foreach (var row in rows.EnumerateArray())
								data.Add(row.GetProperty("table").GetString(), Fields(row));
						if (stream.Value.TryGetProperty("online", out var online))
							foreach (var row in online.EnumerateArray())
								data.Online.Add(data.Make(row.GetProperty("table").GetString(), Fields(row)));
					}
				}

				return input;
			}

			private static Dictionary<string, object> Fields(JsonElement row)
			{
				var fields = new Dictionary<string, object>();
				foreach (var field in row.EnumerateObject().Where(f => f.Name != "table"))
				{
					fields[field.Name] = field.Value.ValueKind switch
					{
						JsonValueKind.Number => field.Value.TryGetInt64(out var whole) ? whole : field.Value.GetDecimal(),
						JsonValueKind.True => 1L,
						JsonValueKind.False => 0L,
						_ => field.Value.GetString(),
					};
				}

				return fields;
			}
		}
	}
}
