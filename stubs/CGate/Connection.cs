// Stand-in for the CGate .NET API (ru.micexrts.cgate): the connection to the router, the listeners of its replication
// streams and replies, and the publisher of messages to the exchange. As in the library, a listener's handler runs
// only inside Connection.Process (or inside Listener.Close, for its closing messages), on the thread that calls it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using ru.micexrts.cgate.message;

namespace ru.micexrts.cgate
{
	public delegate int ListenerHandler(Connection conn, Listener listener, Message msg);

	public class Connection : IDisposable
	{
		private readonly Queue<(Listener Listener, Message Message)> _pending = new Queue<(Listener, Message)>();
		internal readonly List<Listener> Listeners = new List<Listener>();

		/// <param name="settings">"p2tcp://host:port;app_name=…" and the like.</param>
		public Connection(string settings)
		{
			Settings = settings;
		}

		internal string Settings { get; }

		public State State { get; private set; }

		/// <summary>Connects to the router; the router stands in-process, on the run's input (Router.cs).</summary>
		public void Open(string settings)
		{
			if (State != State.Closed)
				throw new CGateException(ErrorCode.InvalidState, $"connection is {State}");

			Router.CheckThere();
			State = State.Active;
		}

		public void Close()
		{
			State = State.Closed;
			lock (_pending)
				_pending.Clear();
		}

		/// <summary>
		/// Hands the listeners of this connection what came for them, waiting at most <paramref name="timeout"/>
		/// milliseconds for something to come: Ok if something was handed, else TimeOut.
		/// </summary>
		public ErrorCode Process(int timeout)
		{
			if (State != State.Active)
				throw new CGateException(ErrorCode.InvalidState, $"connection is {State}");

			var watch = Stopwatch.StartNew();
			while (true)
			{
				Listener[] listeners;
				lock (Listeners)
					listeners = Listeners.ToArray();

				foreach (var listener in listeners)
					listener.PumpOnline();

				var handed = false;
				while (true)
				{
					(Listener Listener, Message Message) item;
					lock (_pending)
					{
						if (_pending.Count == 0)
							break;
						item = _pending.Dequeue();
					}

					if (item.Listener.State != State.Active)
						continue;

					item.Listener.Hand(item.Message);
					handed = true;
				}

				if (handed)
					return ErrorCode.Ok;

				var left = timeout - (int)watch.ElapsedMilliseconds;
				if (left <= 0)
					return ErrorCode.TimeOut;

				lock (_pending)
				{
					if (_pending.Count == 0)
						Monitor.Wait(_pending, Math.Min(left, 5));
				}
			}
		}

		internal void Deliver(Listener listener, Message message)
		{
			lock (_pending)
			{
				_pending.Enqueue((listener, message));
				Monitor.PulseAll(_pending);
			}
		}

		public void Dispose()
		{
			Close();
		}
	}

	/// <summary>
	/// A listener of one replication stream ("stream=NAME;table_set …"), or, with no stream named, of the replies
	/// to what the connection's publishers post.
	/// </summary>
	public class Listener : IDisposable
	{
		private readonly Connection _connection;
		private Router.Subscription _subscription;

		public Listener(Connection conn, string settings)
		{
			_connection = conn ?? throw new ArgumentNullException(nameof(conn));
			var match = Regex.Match(settings ?? string.Empty, @"(?:^|;)stream=([^;]+)");
			StreamName = match.Success ? match.Groups[1].Value : null;

			lock (conn.Listeners)
				conn.Listeners.Add(this);
		}

		public event ListenerHandler Handler;

		/// <summary>The replication stream; null for a listener of replies.</summary>
		internal string StreamName { get; }

		internal Connection Connection => _connection;

		public State State { get; private set; }

		/// <summary>
		/// Opens the listener; for a stream, <paramref name="settings"/> is its mode: "mode=snapshot", "mode=online"
		/// or "mode=snapshot+online", with the revisions it has ("lifenum=N;tables=\"name\":rev…" or
		/// "replstate=\"…\"").
		/// </summary>
		public void Open(string settings)
		{
			if (_connection.State != State.Active)
				throw new CGateException(ErrorCode.InvalidState, $"connection is {_connection.State}");
			if (State != State.Closed)
				throw new CGateException(ErrorCode.InvalidState, $"listener is {State}");

			State = State.Active;
			_connection.Deliver(this, new Message(MessageType.MsgOpen));

			if (StreamName != null)
				_subscription = Router.Subscribe(this, settings ?? string.Empty);
		}

		/// <summary>Closes the listener; its handler gets the stream's replication state and the close at once.</summary>
		public void Close()
		{
			if (State == State.Closed)
				return;

			var subscription = _subscription;
			_subscription = null;
			State = State.Closed;

			if (subscription != null)
				Hand(new P2ReplStateMessage(Router.Unsubscribe(subscription)));

			Hand(new Message(MessageType.MsgClose));
		}

		internal void PumpOnline() => _subscription?.PumpOnline();

		internal void Deliver(Message message) => _connection.Deliver(this, message);

		internal void Hand(Message message) => Handler?.Invoke(_connection, this, message);

		public void Dispose()
		{
			Close();
			lock (_connection.Listeners)
				_connection.Listeners.Remove(this);
		}

		public override string ToString() => StreamName ?? "replies";
	}

	/// <summary>Posts messages to the exchange ("…;scheme=|FILE|…;name=…"); replies come to the connection's reply listeners.</summary>
	public class Publisher : IDisposable
	{
		private readonly Connection _connection;

		public Publisher(Connection conn, string settings)
		{
			_connection = conn ?? throw new ArgumentNullException(nameof(conn));
			Settings = settings;
		}

		internal string Settings { get; }

		public State State { get; private set; }

		public void Open(string settings)
		{
			if (_connection.State != State.Active)
				throw new CGateException(ErrorCode.InvalidState, $"connection is {_connection.State}");

			State = State.Active;
		}

		public void Close() => State = State.Closed;

		public Message NewMessage(MessageKeyType keyType, string name) => new DataMessage(name);

		public void Post(Message message, PublishFlag flags)
		{
			if (State != State.Active)
				throw new CGateException(ErrorCode.InvalidState, $"publisher is {State}");
			if (message is not DataMessage data)
				throw new CGateException(ErrorCode.InvalidArgument, $"cannot post {message}");

			var reply = Router.Post(data);
			if ((flags & PublishFlag.NeedReply) == 0)
				return;

			Listener[] listeners;
			lock (_connection.Listeners)
				listeners = _connection.Listeners.ToArray();

			foreach (var listener in listeners)
			{
				if (listener.StreamName == null && listener.State == State.Active)
					listener.Deliver(reply);
			}
		}

		public void Dispose() => Close();
	}
}
