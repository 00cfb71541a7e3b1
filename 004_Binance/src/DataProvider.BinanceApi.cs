/*
 * Keeps one live web socket to a channel's URI, turns each text message into a response through
 * the channel's Parse, and passes connect, disconnect and message events to listeners. Start opens
 * the first socket through Reconnection. A ReconnectionTimer, built over IsNeedReconnectionTimer
 * and Reconnection, is started on each disconnect unless Stop has run, and is stopped once a
 * socket connects. Every attempt builds a fresh socket, and a socket's handlers are removed when
 * it disconnects, so m_webSocket is null between a disconnect and the next attempt.
 */
using System;
using System.Threading;
using BRARIVIA.Binance.Common;
using BRARIVIA.Binance.SystemMessages;
using Utils.Common.Logging;
using Utils.Common.Network;

internal sealed class ApiSocketClient : BaseLoggerSource, IDisposable
{
	private readonly ReconnectionTimer m_reconnectionTimer;
	private ObvenoWebSocket m_webSocket;
	/// <summary>
	/// True from Start until a socket connects or Stop runs; while it is still true, a disconnect
	/// is reported to listeners even though no connection was ever made, so a failed first attempt
	/// is visible to them.
	/// </summary>
	private bool m_isReadyStart;
	/// <summary>
	/// Set by Stop and cleared by Start; while it is set, OnDisconnected does not start the
	/// reconnection timer.
	/// </summary>
	private bool m_isStoping;
	private readonly SocketChannel m_api;
	/// <summary>
	/// Whether listeners were last told "connected"; it keeps the connected event from firing twice
	/// for back-to-back connects.
	/// </summary>
	private bool m_onConnected;
	private Action<ApiSocketClient> m_connected;
	private Action<ApiSocketClient> m_disconnected;
	private Action<ApiSocketClient, BaseResponse> m_receivedMessage;

	public ApiSocketClient(SocketChannel channel)
	{
		if (channel == null)
			throw new ArgumentNullException(nameof(channel));

		m_reconnectionTimer = new(this, IsNeedReconnectionTimer, Reconnection);
		m_api = channel;
		LoggerName = channel.GetChannelName();
	}

	public SocketChannel GetEndpoint() => m_api;

	public bool IsConnected() => m_onConnected;

	private void SetConnectionMode(bool connected) => m_onConnected = connected;

	/// <summary>
	/// Lock-free add: reads the delegate, builds the combined one and swaps it in only if the field
	/// still holds what was read, otherwise retries with the newer value, so concurrent adds and
	/// removes are not lost. The other listener methods use the same loop.
	/// </summary>
	public void AddConnectedListener(Action<ApiSocketClient> value)
	{
		var exchanged = m_connected;
		Action<ApiSocketClient> compared;
		do
		{
			compared = exchanged;
			var newValue = (Action<ApiSocketClient>)Delegate.Combine(compared, value);
			exchanged = Interlocked.CompareExchange(ref m_connected, newValue, compared);
		}
		while (exchanged != compared);
	}

	public void RemoveConnectedListener(Action<ApiSocketClient> value)
	{
		var exchanged = m_connected;
		Action<ApiSocketClient> compared;
		do
		{
			compared = exchanged;
			// Removing a delegate that was never added leaves the list unchanged; removing the
			// last one leaves the field null.
			var newValue = (Action<ApiSocketClient>)Delegate.Remove(compared, value);
			exchanged = Interlocked.CompareExchange(ref m_connected, newValue, compared);
		}
		while (exchanged != compared);
	}

	public void AddDisconnectedListener(Action<ApiSocketClient> value)
	{
		var exchanged = m_disconnected;
		Action<ApiSocketClient> compared;
		do
		{
			compared = exchanged;
			var newValue = (Action<ApiSocketClient>)Delegate.Combine(compared, value);
			exchanged = Interlocked.CompareExchange(ref m_disconnected, newValue, compared);
		}
		while (exchanged != compared);
	}

	public void RemoveDisconnectedListener(Action<ApiSocketClient> value)
	{
		var exchanged = m_disconnected;
		Action<ApiSocketClient> compared;
		do
		{
			compared = exchanged;
			var newValue = (Action<ApiSocketClient>)Delegate.Remove(compared, value);
			exchanged = Interlocked.CompareExchange(ref m_disconnected, newValue, compared);
		}
		while (exchanged != compared);
	}

	public void AddMessageListener(Action<ApiSocketClient, BaseResponse> value)
	{
		var exchanged = m_receivedMessage;
		Action<ApiSocketClient, BaseResponse> compared;
		do
		{
			compared = exchanged;
			var newValue = (Action<ApiSocketClient, BaseResponse>)Delegate.Combine(compared, value);
			exchanged = Interlocked.CompareExchange(ref m_receivedMessage, newValue, compared);
		}
		while (exchanged != compared);
	}

	public void RemoveMessageListener(Action<ApiSocketClient, BaseResponse> value)
	{
		var exchanged = m_receivedMessage;
		Action<ApiSocketClient, BaseResponse> compared;
		do
		{
			compared = exchanged;
			var newValue = (Action<ApiSocketClient, BaseResponse>)Delegate.Remove(compared, value);
			exchanged = Interlocked.CompareExchange(ref m_receivedMessage, newValue, compared);
		}
		while (exchanged != compared);
	}

	public void Start()
	{
		LoggerHelper.LogInfo(this, "Starting {ApiName}");
		m_isReadyStart = true;
		m_isStoping = false;
		Reconnection();
	}

	public void Stop()
	{
		LoggerHelper.LogInfo(this, "Stopping {ApiName}");
		m_reconnectionTimer.Stop();
		m_isReadyStart = false;

		// Set before the socket is stopped, so a disconnect reported for that socket does not
		// restart reconnection.
		m_isStoping = true;
		// With no current socket there is nothing more to stop.
		if (m_webSocket is null)
			return;
		m_webSocket.Stop();
		m_webSocket = null;
	}

	public void Dispose() => m_reconnectionTimer.Stop();

	/// <summary>
	/// Each attempt builds a new socket; the handlers of any previous socket were already detached
	/// in OnDisconnected.
	/// </summary>
	private void Reconnection()
	{
		LoggerHelper.LogInfo(this, "Connecting to {Url}", GetEndpoint().GetUri().AbsoluteUri);

		m_webSocket = new(this);
		m_webSocket.Connected += OnConnected;
		m_webSocket.Message += OnMessage;
		m_webSocket.Error += OnError;
		m_webSocket.Disconnected += OnDisconnected;
		m_webSocket.StartClient(GetEndpoint().GetUri().AbsoluteUri);
	}

	private void OnConnected(ObvenoWebSocket sender)
	{
		m_isReadyStart = false;
		LoggerHelper.LogInfo(this, "Connected");
		m_reconnectionTimer.Stop();

		// Only the first connect after a disconnect raises the connected event.
		if (IsConnected())
			return;

		SetConnectionMode(true);
		m_connected?.Invoke(this);
	}

	private void OnMessage(ObvenoWebSocket sender, string message)
	{
		LoggerHelper.LogDebug(this, "OnMessage {Message}", message);
		var response = GetEndpoint().Parse(message);
		// Unparsed text is wrapped in an ErrorResponse, so listeners receive a non-null response
		// for every message.
		if (response == null)
			response = new ErrorResponse(){ Message = "Undefined message from binance. Message " + message + " not realized" };
		m_receivedMessage?.Invoke(this, response);
	}

	private void OnError(ObvenoWebSocket sender, Exception ex)
	{
		LoggerHelper.LogError(this, "Error OBVENO WebSocket in {Url}", ex, true);
		// Only a connected socket is stopped here; an error before connecting leaves the socket
		// untouched.
		if(m_webSocket != null)
		{
			if (m_webSocket.IsConnected)
				m_webSocket.Stop();
		}
	}

	private void OnDisconnected(ObvenoWebSocket sender, ObvenoWebSocket.CloseEventArgs args)
	{
		LoggerHelper.LogInfo(this, "Disconnected {Reason}", args.CloseStatus);
		// Handlers are removed from the sender, the socket that closed, rather than from
		// m_webSocket.
		sender.Connected -= OnConnected;
		sender.Message -= OnMessage;
		sender.Error -= OnError;
		sender.Disconnected -= OnDisconnected;
		m_webSocket = null;

		if (!m_isStoping)
			m_reconnectionTimer.Start();

 		// Example: after Start with no connection yet, m_isReadyStart is still true, so the failed
 		// attempt raises disconnected. After a connection drops, IsConnected is true and the event
 		// is also raised. A second disconnect in a row, with no connect in between, returns here
 		// silently.
 		if (!IsConnected() && !m_isReadyStart)
			return;

		SetConnectionMode(false);
		m_disconnected?.Invoke(this);
	}

	/// <summary>
	/// Reports whether the client is connected; the timer receives this method as its predicate.
	/// </summary>
	private bool IsNeedReconnectionTimer() => IsConnected();
}
