/*
 * Runs a connection through ConnectionStates. Connect moves Disconnected or ConnectionLost to
 * Connecting and calls OnConnect, which creates a session and wires its events through Enqueue.
 * OnSessionOpened, OnSessionClosed, OnConnectionError and OnProcess then all run on the queue via
 * IQueueProcessor.Process. The state and the session field are shared between callers' threads and
 * the queue. Handlers compare the session they were given with the current one, so events of a
 * replaced session are ignored. With ReconnectOnConnecting, a failed open keeps Connecting and
 * Reconnect calls OnConnect again after the delay.
 */
namespace Utils.Common.Network.Client
{
	using System;
	using System.Net;
	using System.Threading.Tasks;
	using Utils.Common.Logging;
	using Utils.Common.Network.Serialization;
	using Utils.Common.Network.Sessions;
	using Utils.Common.Queue;

	/// <summary>
	/// A client over a network session. Received messages and the session's events are handled
	/// on the queue, one at a time, through the On… methods.
	/// </summary>
	public abstract class Client<TSend, TReceive> : BaseLoggerSource, IClient<TSend, TReceive>, IQueueProcessor
	{
		private static readonly TimeSpan ReconnectDelay = TimeSpan.FromSeconds(5);
		private readonly IQueue queue;
		private readonly INetworkSerializer<TSend> sendSerializer;
		private readonly INetworkSerializer<TReceive> receiveSerializer;
		private readonly object sync = new object();
		private INetworkSession session;

		protected Client(IQueue queue, INetworkSerializer<TSend> sendSerializer, INetworkSerializer<TReceive> receiveSerializer)
		{
			this.queue = queue;
			this.sendSerializer = sendSerializer;
			this.receiveSerializer = receiveSerializer;
			// Registration happens before any session exists, so the queue knows this processor
			// before the first Enqueue.
			queue.Register(this);
		}

		public EndPoint EndPoint { get; set; }

		public ConnectionStates ConnectionState { get; private set; }

		/// <summary>
		/// Try again, after a pause, when the connection could not be opened.
		/// </summary>
		public bool ReconnectOnConnecting { get; set; }

		protected IdGenerator IdGenerator { get; } = new IdGenerator();

		public event Action Connected;

		public event Action Disconnected;

		public event Action<Exception> ConnectionError;

		public void Connect()
		{
			lock (this.sync)
			{
				// Under the lock, the check and the switch to Connecting happen together, so two
				// concurrent callers cannot both start a connection. A call while Connecting,
				// Connected or Disconnecting does nothing.
				if (ConnectionState != ConnectionStates.Disconnected && ConnectionState != ConnectionStates.ConnectionLost)
					return;

				ConnectionState = ConnectionStates.Connecting;
			}

			this.LogInfo("Connecting to {0}", EndPoint);

			try
			{
				OnConnect();
			}
			catch
			{
				// If CreateSession or Open throws, the state goes back to Disconnected so that
				// Connect can be called again.
				ConnectionState = ConnectionStates.Disconnected;
				throw;
			}
		}

		public void Disconnect()
		{
			this.LogInfo("Disconnecting");
			OnDisconnect();
		}

		public void Send(TSend message)
		{
			// The session is read once into a local, so a concurrent close that nulls the field
			// cannot fail the send between check and use. Disconnecting still allows sending while
			// the close is under way.
			var current = this.session;
			if (current == null || ConnectionState != ConnectionStates.Connected && ConnectionState != ConnectionStates.Disconnecting)
				throw new InvalidOperationException("Not connected");

			current.Send(this.sendSerializer.Serialize(message));
		}

		protected abstract INetworkSession CreateSession(EndPoint endPoint);

		protected abstract void OnProcess(TReceive message);

		/// <summary>
		/// Opens the session.
		/// </summary>
		protected virtual void OnConnect()
		{
			var newSession = CreateSession(EndPoint);
			// Each handler captures newSession, so the queued handlers can tell this session's
			// events from those of a later one.
			newSession.Opened += () => Enqueue(() => OnSessionOpened(newSession));
			newSession.Closed += () => Enqueue(() => OnSessionClosed(newSession));
			newSession.Error += ex => Enqueue(() => OnConnectionError(ex));
			newSession.NewData += data =>
			{
				// One received block may deserialize into several messages, and each is queued as
				// its own item.
				foreach (var message in this.receiveSerializer.Deserialize(data.ToArray()))
					Enqueue(() => OnProcess(message));
			};

			// The field is set before Open, so the Opened handler's comparison with this.session
			// matches this session.
			this.session = newSession;
			newSession.Open();
		}

		/// <summary>
		/// Closes the session.
		/// </summary>
		protected virtual void OnDisconnect()
		{
			lock (this.sync)
			{
				// From Connecting, including the reconnect pause, the state becomes Disconnecting,
				// which makes a pending Reconnect return without connecting.
				if (ConnectionState == ConnectionStates.Disconnected)
					return;

				ConnectionState = ConnectionStates.Disconnecting;
			}

			var current = this.session;
			if (current != null)
				current.Close();
			else
				Enqueue(() => OnSessionClosed(null));
		}

		protected virtual void OnConnected()
		{
			Connected?.Invoke();
		}

		protected virtual void OnDisconnected()
		{
			Disconnected?.Invoke();
		}

		protected virtual void OnConnectionError(Exception error)
		{
			this.LogError("Connection error", error);
			ConnectionError?.Invoke(error);
		}

		TimeSpan IQueueProcessor.HeartbeatTimeout => TimeSpan.Zero;

		/// <summary>
		/// Enqueue creates only ActionItem instances, so the cast holds for every item this
		/// processor is given.
		/// </summary>
		void IQueueProcessor.Process(IQueueItem item) => ((ActionItem)item).Action();

		void IQueueProcessor.ProcessHeartbeat()
		{
		}

		private void Enqueue(Action action) => this.queue.Process(this, new ActionItem(action));

		private void OnSessionOpened(INetworkSession opened)
		{
			// An Opened event is ignored if it comes from a replaced session, or if a disconnect
			// began first (state Disconnecting).
			if (opened != this.session || ConnectionState != ConnectionStates.Connecting)
				return;

			ConnectionState = ConnectionStates.Connected;
			this.LogInfo("Connected to {0}", EndPoint);
			OnConnected();
		}

		private void OnSessionClosed(INetworkSession closed)
		{
			if (closed != this.session)
				return;

			this.session = null;
			var state = ConnectionState;

			if (state == ConnectionStates.Connecting && ReconnectOnConnecting)
			{
				// The state stays Connecting through the pause, so that a disconnect can end it.
				this.LogInfo("Connection to {0} failed, trying again", EndPoint);
				// Reconnect is queued after the pause, so it runs on the queue like the other
				// handlers.
				Task.Delay(ReconnectDelay).ContinueWith(_ => Enqueue(Reconnect));
				return;
			}

			// A close while Connected becomes ConnectionLost, which Connect accepts again. A close
			// from Disconnecting, or from Connecting without a retry, becomes Disconnected.
			ConnectionState = state == ConnectionStates.Connected ? ConnectionStates.ConnectionLost : ConnectionStates.Disconnected;
			this.LogInfo("Disconnected");
			OnDisconnected();
		}

		private void Reconnect()
		{
			// Reconnect returns if a disconnect came during the pause (the state is no longer
			// Connecting) or if a session already exists.
			if (ConnectionState != ConnectionStates.Connecting || this.session != null)
				return;

			try
			{
				OnConnect();
			}
			catch (Exception ex)
			{
				// Reconnect runs on the queue with no caller to catch, so the failure goes to
				// OnConnectionError instead of being thrown.
				ConnectionState = ConnectionStates.Disconnected;
				OnConnectionError(ex);
			}
		}

		private sealed class ActionItem : IQueueItem
		{
			public ActionItem(Action action)
			{
				Action = action;
			}

			public Action Action { get; }
		}
	}
}
