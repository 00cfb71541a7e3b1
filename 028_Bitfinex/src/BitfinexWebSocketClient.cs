using System;
using System.Security.Authentication;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;
using WebSocket4Net;

/// <summary>
/// A WebSocket client to interact with the Bitfinex market.
/// </summary>
internal sealed class BitfinexWebSocketClient : BaseLoggerSource
{
	/// <summary>
	/// A callback used to generate an identifier value.
	/// </summary>
	private readonly IIdGenerator idGenerator;

	/// <summary>
	/// The host to connect to.
	/// </summary>
	private readonly string address;

	/// <summary>
	/// A helper to provide reconnections.
	/// </summary>
	private readonly ReconnectionTimer? reconnectionTimer;

	/// <summary>
	/// The WebSocket instance response converter.
	/// </summary>
	private readonly ResponseJsonConverter channelRouter;

	/// <summary>
	/// The book WebSocket instance.
	/// </summary>
	private readonly BRARIVIA.Bitfinex.WebSocket.V2.Book.Channel bookChannel;

	/// <summary>
	/// The ticker WebSocket instance.
	/// </summary>
	private readonly BRARIVIA.Bitfinex.WebSocket.V2.Ticker.Channel tickerChannel;

	/// <summary>
	/// The trades WebSocket instance.
	/// </summary>
	private readonly BRARIVIA.Bitfinex.WebSocket.V2.Trade.Channel tradeChannel;

	/// <summary>
	/// The authenticated orders WebSocket instance.
	/// </summary>
	private readonly BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders.Channel authenticatedOrdersChannel;

	/// <summary>
	/// The underlying protocol client that implements the WebSocket protocol over a TCP connection.
	/// </summary>
	private WebSocket? webSocket;

	/// <summary>
	/// Set while a requested connection has not yet been established.
	/// </summary>
	private bool isConnecting;

	/// <summary>
	/// Direct shut down flag to prevent invoking the <see cref="ReconnectionTimer" />.
	/// </summary>
	private bool isStopped;

	/// <summary>
	/// A flag to identify connection state to the end server.
	/// </summary>
	private bool isConnected;

	/// <summary>
	/// The reconnect count.
	/// </summary>
	private int reconnectCount;

	/// <summary>
	/// Raised when the connection is established.
	/// </summary>
	private event Action<BitfinexWebSocketClient>? Connected;

	/// <summary>
	/// Raised when the connection is closed.
	/// </summary>
	private event Action<BitfinexWebSocketClient>? Disconnected;

	/// <summary>
	/// Raised when a WebSocket error occurs.
	/// </summary>
	private event Action<BitfinexWebSocketClient, Exception>? Error;

	/// <summary>
	/// Raised when a message has been received.
	/// </summary>
	private event Action<BitfinexWebSocketClient, BRARIVIA.Bitfinex.WebSocket.Common.BaseWebSocketResponse>? MessageReceived;

	/// <summary>
	/// Initializes a new instance of the <see cref="BitfinexWebSocketClient"/> class.
	/// </summary>
	/// <param name="idGenerator">A callback used to generate an identifier value.</param>
	/// <param name="address">The host to connect to.</param>
	/// <param name="detectReconnection">If to poll the connection state and report dropped connections.</param>
	/// <exception cref="ArgumentNullException">
	/// <paramref name="idGenerator"/> - or -
	/// <paramref name="address"/> is <see langword="null"/>.
	/// </exception>
	public BitfinexWebSocketClient(IIdGenerator idGenerator, string address, bool detectReconnection)
	{
		this.idGenerator = idGenerator ?? throw new ArgumentNullException(nameof(idGenerator));
		this.address = address ?? throw new ArgumentNullException(nameof(address));

		if (detectReconnection)
		{
			// The timer is given IsOpen and Connect as callbacks, so it can test the connection
			// and reopen it without a public entry point. Without detectReconnection the field
			// stays null, and every later use is guarded with ?. or a null check.
			this.reconnectionTimer = new ReconnectionTimer(this, this.IsOpen, this.Connect);
		}

		this.bookChannel = new BRARIVIA.Bitfinex.WebSocket.V2.Book.Channel();
		this.tradeChannel = new BRARIVIA.Bitfinex.WebSocket.V2.Trade.Channel();
		this.tickerChannel = new BRARIVIA.Bitfinex.WebSocket.V2.Ticker.Channel();
		this.authenticatedOrdersChannel = new BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders.Channel();

		// The router is built completely in a local and only then stored in the readonly field.
		// Public channels are registered as channel handlers and authenticated ones as system
		// handlers.
		var channelRouter = new ResponseJsonConverter();
		channelRouter.RegisterChannelHandler(this.bookChannel);
		channelRouter.RegisterChannelHandler(this.tradeChannel);
		channelRouter.RegisterChannelHandler(this.tickerChannel);
		channelRouter.RegisterSystemHandler(new BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Positions.Channel());
		channelRouter.RegisterSystemHandler(new BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Wallets.Channel());
		channelRouter.RegisterSystemHandler(new BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Trade.ChannelTe());
		channelRouter.RegisterSystemHandler(new BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Trade.ChannelTu());
		// The orders channel is kept in a field so that SendOrdersRequest can pass this same
		// instance to callers.
		channelRouter.RegisterSystemHandler(this.authenticatedOrdersChannel);
		channelRouter.RegisterSystemHandler(new BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders.NotificationChannel());
		channelRouter.RegisterSystemHandler(new BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingOffers.Channel());
		channelRouter.RegisterSystemHandler(new BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingCredits.Channel());
		channelRouter.RegisterSystemHandler(new BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingLoans.Channel());
		this.channelRouter = channelRouter;
	}

	/// <summary>
	/// Gets a value indicating if the connection is open.
	/// </summary>
	/// <returns>
	/// True if the connection is open.
	/// </returns>
	public bool IsOpen() => this.isConnected;

	/// <summary>
	/// Setter of <see cref="isConnected" />.
	/// </summary>
	/// <param name="state">The value to assign.</param>
	private void SetIsConnected(bool state) => this.isConnected = state;

	/// <summary>
	/// Gets the reconnect count.
	/// </summary>
	/// <returns>The reconnect count.</returns>
	public int GetReconnectCount() => this.reconnectCount;

	/// <summary>
	/// Setter of <see cref="reconnectCount" />.
	/// </summary>
	/// <param name="count">The reconnect count.</param>
	public void SetReconnectCount(int count) => this.reconnectCount = count;

	/// <summary>
	/// Adds a handler invoked when the connection is established.
	/// </summary>
	/// <param name="handler">The handler.</param>
	public void AddOpenedHandler(Action<BitfinexWebSocketClient> handler) => this.Connected += handler;

	/// <summary>
	/// Removes a handler invoked when the connection is established.
	/// </summary>
	/// <param name="handler">The handler.</param>
	public void RemoveOpenedHandler(Action<BitfinexWebSocketClient> handler) => this.Connected -= handler;

	/// <summary>
	/// Adds a handler invoked when the connection is closed.
	/// </summary>
	/// <param name="handler">The handler.</param>
	public void AddClosedHandler(Action<BitfinexWebSocketClient> handler) => this.Disconnected += handler;

	/// <summary>
	/// Removes a handler invoked when the connection is closed.
	/// </summary>
	/// <param name="handler">The handler.</param>
	public void RemoveClosedHandler(Action<BitfinexWebSocketClient> handler) => this.Disconnected -= handler;

	/// <summary>
	/// Adds a handler invoked when a WebSocket error occurs.
	/// </summary>
	/// <param name="handler">The handler.</param>
	public void AddErrorHandler(Action<BitfinexWebSocketClient, Exception> handler) => this.Error += handler;

	/// <summary>
	/// Removes a handler invoked when a WebSocket error occurs.
	/// </summary>
	/// <param name="handler">The handler.</param>
	public void RemoveErrorHandler(Action<BitfinexWebSocketClient, Exception> handler) => this.Error -= handler;

	/// <summary>
	/// Adds a handler invoked when a message has been received.
	/// </summary>
	/// <param name="handler">The handler.</param>
	public void AddMessageHandler(Action<BitfinexWebSocketClient, BRARIVIA.Bitfinex.WebSocket.Common.BaseWebSocketResponse> handler) => this.MessageReceived += handler;

	/// <summary>
	/// Removes a handler invoked when a message has been received.
	/// </summary>
	/// <param name="handler">The handler.</param>
	public void RemoveMessageHandler(Action<BitfinexWebSocketClient, BRARIVIA.Bitfinex.WebSocket.Common.BaseWebSocketResponse> handler) => this.MessageReceived -= handler;

	/// <summary>
	/// Starts the connection.
	/// </summary>
	public void Start2()
	{
		// isStopped is cleared before Connect, so a close during this attempt lets the
		// reconnection timer start again.
		this.isConnecting = true;
		this.isStopped = false;
		this.Connect();
	}

	/// <summary>
	/// Stops the connection and the reconnection attempts.
	/// </summary>
	public void Stop2()
	{
		this.isConnecting = false;
		// isStopped is set before Close, so the Closed handler that follows does not restart the
		// reconnection timer.
		this.isStopped = true;
		this.reconnectionTimer?.Stop();
		this.webSocket?.Close();
	}

	/// <summary>
	/// Launches streaming service.
	/// </summary>
	/// <remarks>
	/// If the WebSocket connection is dropped the connection will automatically reconnect.
	/// </remarks>
	private void Connect()
	{
		string endpoint = "wss://" + this.address + "/ws/2";
		Utils.Common.Logging.LoggerHelper.LogInfo(this, "Connecting to {Endpoint}", new object[] { endpoint });
		// A new socket is created on every connect. The Closed handler disposes and clears the
		// previous one.
		this.webSocket = new WebSocket(
			endpoint,
			string.Empty,
			null,
			null,
			string.Empty,
			string.Empty,
			WebSocketVersion.None,
			null,
			SslProtocols.None,
			0);

		// The handlers are attached before Open, so an immediate open or error event is not lost.
		this.webSocket.Opened += this.WebSocketOnOpened;
		this.webSocket.Closed += this.WebSocketOnClosed;
		this.webSocket.Error += this.WebSocketOnError;
		this.webSocket.MessageReceived += this.WebSocketOnMessageReceived;
		this.webSocket.Open();
	}

	/// <summary>
	/// Notification that the WebSocket has open status.
	/// </summary>
	/// <param name="sender">The socket.</param>
	/// <param name="e">Empty argument list.</param>
	private void WebSocketOnOpened(object? sender, EventArgs e)
	{
		Utils.Common.Logging.LoggerHelper.LogInfo(this, "Connection established.", Array.Empty<object>());
		this.isConnecting = false;

		this.reconnectionTimer?.Stop();

		if (this.reconnectionTimer != null)
		{
			// A successful connection resets the first reconnection delay to 3 seconds, undoing
			// any longer delay set after an HTTP 429.
			this.reconnectionTimer.Periods[0] = TimeSpan.FromSeconds(3);
		}

		// The state is set before Connected is raised, so handlers that call IsOpen see true.
		this.SetIsConnected(true);
		this.Connected?.Invoke(this);
	}

	/// <summary>
	/// Notification that the WebSocket has closed status.
	/// </summary>
	/// <param name="sender">The socket.</param>
	/// <param name="e">Empty argument list.</param>
	/// <remarks>
	/// Unless the client was stopped, the configured reconnection timer will automatically attempt to reconnect.
	/// </remarks>
	private void WebSocketOnClosed(object? sender, EventArgs e)
	{
		Utils.Common.Logging.LoggerHelper.LogInfo(this, "Disconnected.", Array.Empty<object>());

		// Cleanup the session instance
		if (sender is WebSocket closedSocket)
		{
			// The handlers are detached before Dispose, so no further events reach this client
			// from the old socket.
			closedSocket.Opened -= this.WebSocketOnOpened;
			closedSocket.Closed -= this.WebSocketOnClosed;
			closedSocket.Error -= this.WebSocketOnError;
			closedSocket.MessageReceived -= this.WebSocketOnMessageReceived;
			closedSocket.Dispose();

			// A late close of an earlier socket ends here: the current socket and its state stay.
			if (!ReferenceEquals(this.webSocket, closedSocket))
			{
				return;
			}

			this.webSocket = null;
		}

		// If application requested disconnection, don't bother with session recovery
		if (!this.isStopped)
		{
			// The timer is restarted whether or not the connection was ever open, which covers
			// failed connection attempts as well as dropped sessions.
			this.reconnectionTimer?.Start();
		}

		// Only notify once per dropped connection
		if (!this.IsOpen())
		{
			return;
		}

		// Notify application logic of a dropped connection
		this.SetIsConnected(false);
		this.Disconnected?.Invoke(this);
	}

	/// <summary>
	/// Notification message that a WebSocket error has occurred.
	/// </summary>
	/// <param name="sender">The socket.</param>
	/// <param name="e">Exception details.</param>
	private void WebSocketOnError(object? sender, SuperSocket.ClientEngine.ErrorEventArgs e)
	{
		Utils.Common.Logging.LoggerHelper.LogError(this, "WebSocket error.", e.Exception, true);

		// Wait longer before reconnecting when the server rejects requests with HTTP 429
		if (this.reconnectionTimer != null)
		{
			// Matching "429" in the exception text sets the next reconnection delay to 30 seconds.
			// WebSocketOnOpened sets it back to 3 seconds.
			if (e.Exception.Message.ContainsInvariant("429"))
			{
				this.reconnectionTimer.Periods[0] = TimeSpan.FromSeconds(30);
			}
		}

		// Notify application logic of occurred exception
		this.Error?.Invoke(this, e.Exception);

		if (this.webSocket != null && ReferenceEquals(sender, this.webSocket))
		{
			// Close is requested only on an open socket. The Closed event then does the cleanup
			// and the reconnect scheduling.
			if (this.webSocket.State == WebSocketState.Open)
			{
				// Request disconnect, notify WebSocketOnClosed() what has occurred
				this.webSocket.Close();
			}
		}

		// An error during a connection attempt raises Disconnected even though Connected was never
		// raised, because Closed would not notify here while isConnected is still false.
		if (this.isConnecting)
		{
			this.Disconnected?.Invoke(this);
		}
	}

	/// <summary>
	/// Completely consumes incoming data sent by the peer.
	/// </summary>
	/// <param name="socket">The socket.</param>
	/// <param name="args">The login response message or a subscription status such as subscribed/error/unsubscribe.</param>
	private void WebSocketOnMessageReceived(object? socket, MessageReceivedEventArgs args)
	{
		try
		{
			Utils.Common.Logging.LoggerHelper.LogDebug(this, "Received message: {message}", new object[] { args.Message });

			// Parsing goes through the channel router. A message that does not come out as a
			// BaseWebSocketResponse is dropped without any notification.
			if (Newtonsoft.Json.JsonConvert.DeserializeObject<BRARIVIA.Bitfinex.WebSocket.Common.BaseWebSocketResponse>(args.Message, this.channelRouter) is BRARIVIA.Bitfinex.WebSocket.Common.BaseWebSocketResponse response)
			{
				this.MessageReceived?.Invoke(this, response);
			}
		}
		catch (Exception e)
		{
			Utils.Common.Logging.LoggerHelper.LogError(this, "Unhandled exception", e, true);
		}
	}

	/// <summary>
	/// Sends a WebSocket request payload.
	/// </summary>
	/// <param name="requestFactory">The request to send.</param>
	private void SendRequest(object requestFactory)
	{
		string? serializedMessage = null;
		try
		{
			// A send while disconnected is logged and dropped. It is not queued for a later
			// connection.
			if ((this.webSocket == null) || (this.webSocket.State != WebSocketState.Open))
			{
				Utils.Common.Logging.LoggerHelper.LogError(this, "! not connected", Array.Empty<object>());
				return;
			}

			serializedMessage = Newtonsoft.Json.JsonConvert.SerializeObject(requestFactory);

			Utils.Common.Logging.LoggerHelper.LogDebug(this, "Sending request {req}", new object[] { serializedMessage });
			this.webSocket.Send(serializedMessage);
		}
		catch (Exception e)
		{
			Utils.Common.Logging.LoggerHelper.LogError(this, "SendRequest()", e, true);
		}
	}

	#region Ping
	/// <summary>
	/// Sends a ping request.
	/// </summary>
	public void SendPing()
	{
		// Each ping carries a fresh Cid from the id generator, so a reply can be matched to its
		// request.
		var pingRequest = new BRARIVIA.Bitfinex.WebSocket.V2.PingRequest() { Cid = this.idGenerator.GetInt() };
		Utils.Common.Logging.LoggerHelper.LogDebug(this, "-> Ping {Cid}", new object[] { pingRequest.Cid });
		this.SendRequest(pingRequest);
	}
	#endregion Ping

	#region Public channels
	/// <summary>
	/// Sends a request for the ticker channel.
	/// </summary>
	/// <param name="requestFactory">A method to execute with the ticker channel parameter.</param>
	public void SendTickerRequest(Func<BRARIVIA.Bitfinex.WebSocket.V2.Ticker.Channel, BRARIVIA.Bitfinex.WebSocket.Common.BaseWebSocketRequest> requestFactory)
		=> this.SendRequest(requestFactory(this.tickerChannel));

	/// <summary>
	/// Sends a request for the trades channel.
	/// </summary>
	/// <param name="requestFactory">A method to execute with the trade channel parameter.</param>
	public void SendTradeRequest(Func<BRARIVIA.Bitfinex.WebSocket.V2.Trade.Channel, BRARIVIA.Bitfinex.WebSocket.Common.BaseWebSocketRequest> requestFactory)
		=> this.SendRequest(requestFactory(this.tradeChannel));

	/// <summary>
	/// Sends a request for the public book channel.
	/// </summary>
	/// <param name="requestFactory">A method to execute with the book channel parameter.</param>
	public void SendBookRequest(Func<BRARIVIA.Bitfinex.WebSocket.V2.Book.Channel, BRARIVIA.Bitfinex.WebSocket.Common.BaseWebSocketRequest> requestFactory)
				=> this.SendRequest(requestFactory(this.bookChannel));
	#endregion Public channels

	#region Authenticated user channels
	/// <summary>
	/// Sends a request for the authenticated orders channel.
	/// </summary>
	/// <param name="requestFactory">A method to execute with the orders channel parameter.</param>
	public void SendOrdersRequest(Func<BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders.Channel,
			object[]> requestFactory)
		=> this.SendRequest(requestFactory(this.authenticatedOrdersChannel));

	/// <summary>
	/// Sends an operation request.
	/// </summary>
	/// <param name="request">The request to send.</param>
	public void Send(BRARIVIA.Bitfinex.WebSocket.Common.BaseWebSocketRequest request)
				=> this.SendRequest(request);
	#endregion Authenticated user channels
}
