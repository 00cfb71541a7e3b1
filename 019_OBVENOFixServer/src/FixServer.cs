/*
 * Runs a FIX 4.4 server over plain TCP. Each accepted socket is wrapped in a FixSession, and the
 * messages it receives go onto one shared blocking queue. A single background thread drains that
 * queue and dispatches each message by its MsgType to a handler, which builds a request object and
 * raises the matching event. A session joins the client dictionary, keyed by its ClientId, only
 * after a logon whose SenderCompID matches the username, and until then its other messages are
 * dropped. The public Send overloads work in the other direction: they find the session by
 * ClientId and turn domain objects into outgoing FIX messages. Start must come first, and Stop
 * only changes the state, after which the worker thread closes the listener, sends the logouts and
 * clears itself.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.SessionServer;

using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

using BRARIVIA.Fix;

using Message = QuickFix.Message;

// ReSharper disable once CheckNamespace
namespace OBVENO.FixServer;

/// <summary>
/// QuickFIX server.
/// </summary>
public class FixServer : BaseLoggerSource
{
	/// <summary>
	/// Thread that drains the queue. It is set in Start and cleared only by the thread itself once
	/// shutdown ends, and Start and Stop use it as the "running" flag.
	/// </summary>
	private Thread? _workingThread;
	/// <summary>
	/// Listening socket, created and bound in Start and closed by the worker thread when it exits
	/// its loop.
	/// </summary>
	private Socket? _listenSocket;

	/// <summary>
	/// Lifecycle state, written from several threads: Start sets Starting, the worker sets Running
	/// and later Stopped, and Stop sets Stopping. The worker loop ends as soon as the state is
	/// anything other than Running.
	/// </summary>
	private ServerStates _state;
	private string _address;
	private int _port;

	/// <summary>
	/// Logged-on sessions keyed by ClientId. Check-then-modify steps (logon registration and
	/// removal on close) lock SyncRoot so that these two paths cannot interleave.
	/// </summary>
	private readonly SyncDictionary<ClientId, FixSession> _clients = new();

	/// <summary>
	/// Hand-off from session receive callbacks, which may run on any thread, to the single worker
	/// thread. Every handler and every request event therefore runs one at a time, in the order the
	/// messages were enqueued.
	/// </summary>
	private readonly BlockingCollection<Tuple<FixSession, Message>> _queue = new();

	/// <summary>
	/// Initializes a new instance of the <see cref="FixServer"/>.
	/// </summary>
	public FixServer()
	{
		// Address and Port are read only inside Start, so changing them later has no effect until
		// the next Start.
		_address = "0.0.0.0";
		_port = 3099;
	}

	/// <summary>
	/// Host, on which the server is started.
	/// </summary>
	public string Address
	{
		get { return _address; }
		set { _address = value; }
	}

	/// <summary>
	/// Port, on which the server is started.
	/// </summary>
	public int Port
	{
		get { return _port; }
		set { _port = value; }
	}

	/// <summary>
	/// Server state <see cref="ServerStates"/>
	/// </summary>
	public ServerStates State => _state;

	/// <summary>
	/// When true, order, trade and market-data messages carry a LongDateTimeField in place of
	/// TransactTime or the MDEntryDate/MDEntryTime pair.
	/// </summary>
	private bool _useLongDateTime;

	public bool UseLongDateTime
	{
		get => _useLongDateTime;
		set => _useLongDateTime = value;
	}

	#region Events

	/// <summary>
	/// Each event is backed by a private delegate field and raised through SafeInvoke on that
	/// field. Error can fire from the accept callback, the worker loop or a session's own Error
	/// event. The request events fire only on the worker thread.
	/// </summary>
	private Action<Exception>? _error;

	/// <summary>
	/// <see cref="Exception"/>
	/// </summary>
	public event Action<Exception>? Error
	{
		add => _error += value;
		remove => _error -= value;
	}

	/// <summary>
	/// Arguments are the new ClientId, the username and the password. The password is null when the
	/// logon carries none.
	/// </summary>
	private Action<ClientId, string, string>? _login;

	/// <summary>
	/// Login message by FIX <see cref="QuickFix.FIX44.Logon"/>
	/// </summary>
	public event Action<ClientId, string, string>? Login
	{
		add => _login += value;
		remove => _login -= value;
	}

	/// <summary>
	/// Raised by three paths: a client's Logout message, SendLogout, and GetRemote whenever a Send
	/// targets a ClientId that is not registered.
	/// </summary>
	private Action<ClientId>? _logout;

	/// <summary>
	/// Logout message by FIX <see cref="QuickFix.FIX44.Logout"/>
	/// </summary>
	public event Action<ClientId>? Logout
	{
		add => _logout += value;
		remove => _logout -= value;
	}

	private Action<SecurityListReq>? _securityListRequest;

	/// <summary>
	/// Security list request by FIX <see cref="QuickFix.FIX44.SecurityListRequest"/>
	/// </summary>
	public event Action<SecurityListReq>? SecurityListRequest
	{
		add => _securityListRequest += value;
		remove => _securityListRequest -= value;
	}

	private Action<PositionsReq>? _requestForPositions;

	/// <summary>
	/// Request for positions by FIX <see cref="QuickFix.FIX44.RequestForPositions"/>
	/// </summary>
	public event Action<PositionsReq>? RequestForPositions
	{
		add => _requestForPositions += value;
		remove => _requestForPositions -= value;
	}

	private Action<OrderReq>? _orderMassStatusRequest;

	/// <summary>
	/// Request for orders by FIX <see cref="QuickFix.FIX44.OrderMassStatusRequest"/>
	/// </summary>
	public event Action<OrderReq>? OrderMassStatusRequest
	{
		add => _orderMassStatusRequest += value;
		remove => _orderMassStatusRequest -= value;
	}

	private Action<MarketDataReq>? _marketDataRequest;

	/// <summary>
	/// Market data message by FIX <see cref="QuickFix.FIX44.MarketDataRequest"/>
	/// </summary>
	public event Action<MarketDataReq>? MarketDataRequest
	{
		add => _marketDataRequest += value;
		remove => _marketDataRequest -= value;
	}

	private Action<OrderRegisterReq>? _orderRegisterRequest;

	/// <summary>
	/// Orders message by FIX <see cref="QuickFix.FIX44.NewOrderSingle"/>
	/// </summary>
	public event Action<OrderRegisterReq>? OrderRegisterRequest
	{
		add => _orderRegisterRequest += value;
		remove => _orderRegisterRequest -= value;
	}

	private Action<OrderCancelReq>? _orderCancelRequest;

	/// <summary>
	/// Orders message by FIX <see cref="QuickFix.FIX44.OrderCancelRequest"/>
	/// </summary>
	public event Action<OrderCancelReq>? OrderCancelRequest
	{
		add => _orderCancelRequest += value;
		remove => _orderCancelRequest -= value;
	}

	private Action<OrderMoveReq>? _orderMoveRequest;

	/// <summary>
	/// Orders message by FIX <see cref="QuickFix.FIX44.OrderCancelReplaceRequest"/>
	/// </summary>
	public event Action<OrderMoveReq>? OrderMoveRequest
	{
		add => _orderMoveRequest += value;
		remove => _orderMoveRequest -= value;
	}

	#endregion

	#region Connection

	/// <summary>
	/// Server start
	/// </summary>
	public void Start()
	{
		// Because _workingThread is cleared only at the very end of shutdown, calling Start right
		// after Stop throws until the worker has finished. That wait can last up to one 500 ms
		// poll plus the logout sends.
		if (_workingThread is not null)
			throw new InvalidOperationException("Server already started");

		// IPAddress.Parse accepts only an IP literal, so Address cannot be a host name.
		var endpoint = new IPEndPoint(IPAddress.Parse(Address), Port);

		this.LogInfo("Server starting on '{0}'", endpoint);

		// The socket's address family comes from the parsed address, so an IPv6 literal in Address
		// produces an IPv6 listener.
		_listenSocket = new(endpoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
		_listenSocket.Bind(endpoint);
		// Requests the largest possible pending-connection backlog.
		_listenSocket.Listen(int.MaxValue);

		// Starts the accept chain. Each completion in OnConnectionAccepted arms the next accept,
		// so exactly one accept is pending at a time.
		_listenSocket.BeginAccept(OnConnectionAccepted, null);

		_workingThread = new Thread(WorkingThread)
		{
			IsBackground = true,
			Name = "OBVENO-FIX-Server",
		};
		// The state is Starting until the worker thread begins and moves it to Running itself.
		_state = ServerStates.Starting;
		_workingThread.Start();
	}

	/// <summary>
	/// Server stop
	/// </summary>
	public void Stop()
	{
		// A server that was never started, or has already finished stopping, makes this a no-op.
		if (_workingThread is null)
			return;

		this.LogInfo("Server stopping...");

		// This only changes the state. The worker notices within about 500 ms and does the
		// shutdown itself, and Stop returns before that work is done.
		_state = ServerStates.Stopping;
	}

	/// <summary>
	/// Completes one pending accept, wraps the socket in a session, wires its events, starts it,
	/// and arms the next accept.
	/// </summary>
	private void OnConnectionAccepted(IAsyncResult ar)
	{
		try
		{
			// After the listener is closed during shutdown, EndAccept throws, and that path goes
			// to the catch block below.
			var client = new FixSession(_listenSocket!.EndAccept(ar));

			client.Error += NotifyError;
			client.NewMessage += OnMessagesReceived;
			// Removes the dictionary entry only if it still maps this session's id to this very
			// session object. An entry that now holds a different session under the same id is
			// left alone.
			client.ConnectionClosed += () =>
			{
				lock (_clients.SyncRoot)
					if (client.Id is not null && _clients.TryGetValue(client.Id) == client)
						_clients.Remove(client.Id);
			};

			// Handlers are attached before Start, so messages and errors raised as soon as the
			// session runs already reach the server.
			client.Start();

			// Re-arms the accept on success, passing the same state object along.
			_listenSocket.BeginAccept(OnConnectionAccepted, ar.AsyncState);
		}
		catch (Exception error)
		{
			this.LogError("Client accepting error", error, true);
			_error?.SafeInvoke(error);

			// After a failed accept the chain re-arms only while the server is starting or
			// running. Once Stop has been called, an accept error ends the chain for good.
			if (_state is ServerStates.Starting or ServerStates.Running)
				_listenSocket!.BeginAccept(OnConnectionAccepted, ar.AsyncState);
		}
	}

	/// <summary>
	/// Runs on the session's thread and only enqueues, so the parsing and event work happens later
	/// on the worker thread.
	/// </summary>
	private void OnMessagesReceived(FixSession client, Message message)
	{
		_queue.Add(Tuple.Create(client, message));
	}

	/// <summary>
	/// Body of the worker thread. It processes queued messages until the state leaves Running, then
	/// performs the whole shutdown sequence.
	/// </summary>
	private void WorkingThread()
	{
		this.LogInfo("Server started");

		_state = ServerStates.Running;

		while (_state == ServerStates.Running)
		{
			try
			{
				// The 500 ms timeout lets the loop re-check _state about twice a second even when
				// no messages arrive.
				if (!_queue.TryTake(out var item, 500))
					continue;

				Process(item);
			}
			catch (OperationCanceledException)
			{
				// A cancellation leaves the loop just like a stop does, and still runs the
				// shutdown steps below.
				this.LogWarn("Server worker canceled");
				break;
			}
			catch (Exception error)
			{
				// Any other exception thrown by a handler or an event subscriber is logged and
				// reported. The loop then moves on to the next message, so one bad message does
				// not stop the server.
				this.LogError("Connection error", error, true);
				_error?.SafeInvoke(error);
			}
		}

		// Send logout message to all clients
		_listenSocket.Close();
		// The listener is closed first, which ends the accept chain. The registered sessions are
		// then copied to an array, and each is sent a logout. The sessions stay in the dictionary
		// and are removed only by their own ConnectionClosed handlers.
		_clients.Sync(cs => cs.ToArray())
				.ForEach(i => i.Value.Send(new QuickFix.FIX44.Logout
				{
					Text = new("OBVENO Server has been stopped"),
				}));


		// _workingThread is cleared last, so Start is accepted again only after all shutdown steps
		// are done.
		_state = ServerStates.Stopped;
		_workingThread = null;
		this.LogInfo("Server stopped");
	}

	/// <summary>
	/// Splits a queued pair, reads the MsgType from the header for dispatch, and logs the raw
	/// message. Exceptions here are caught by the worker loop.
	/// </summary>
	private void Process(Tuple<FixSession, Message> item)
	{
		var session = item.Item1;
		var fixMessage = item.Item2;

		var msgType = fixMessage.Header.GetField(QuickFix.Fields.Tags.MsgType);

		this.LogDebug("{0} RECV {1}", session.Id, fixMessage);

		Process(session, msgType, fixMessage);
	}

	#endregion

	#region Process

	/// <summary>
	/// Parse message
	/// </summary>
	/// <param name="client">Client</param>
	/// <param name="fixMessage">Message</param>
	/// <param name="msgType">Message id</param>
	protected void Process(FixSession client, string msgType, Message fixMessage)
	{
		// Until its logon is accepted a session has no id, and only a logon is taken from it.
		if (client.Id is null && msgType != QuickFix.FIX44.Logon.MsgType)
			return;

		// Message types not listed here are ignored without a reply. The casts rely on the session
		// delivering instances of the typed FIX44 classes, and a failed cast surfaces as an
		// exception in the worker loop.
		switch (msgType)
		{
			case QuickFix.FIX44.Logon.MsgType:
				{
					Process(client, (QuickFix.FIX44.Logon)fixMessage);
					break;
				}
			case QuickFix.FIX44.Logout.MsgType:
				{
					Process(client, (QuickFix.FIX44.Logout)fixMessage);
					break;
				}
			case QuickFix.FIX44.Heartbeat.MsgType:
				{
					Process(client, (QuickFix.FIX44.Heartbeat)fixMessage);
					break;
				}
			case QuickFix.FIX44.TestRequest.MsgType:
				{
					Process(client, (QuickFix.FIX44.TestRequest)fixMessage);
					break;
				}
			case QuickFix.FIX44.SecurityListRequest.MsgType:
				{
					Process(client, (QuickFix.FIX44.SecurityListRequest)fixMessage);
					break;
				}
			case QuickFix.FIX44.RequestForPositions.MsgType:
				{
					Process(client, (QuickFix.FIX44.RequestForPositions)fixMessage);
					break;
				}
			case QuickFix.FIX44.OrderMassStatusRequest.MsgType:
				{
					Process(client, (QuickFix.FIX44.OrderMassStatusRequest)fixMessage);
					break;
				}
			case QuickFix.FIX44.MarketDataRequest.MsgType:
				{
					Process(client, (QuickFix.FIX44.MarketDataRequest)fixMessage);
					break;
				}
			case QuickFix.FIX44.NewOrderSingle.MsgType:
				{
					Process(client, (QuickFix.FIX44.NewOrderSingle)fixMessage);
					break;
				}
			case QuickFix.FIX44.OrderCancelReplaceRequest.MsgType:
				{
					Process(client, (QuickFix.FIX44.OrderCancelReplaceRequest)fixMessage);
					break;
				}
			case QuickFix.FIX44.OrderCancelRequest.MsgType:
				{
					Process(client, (QuickFix.FIX44.OrderCancelRequest)fixMessage);
					break;
				}
		}
	}

	/// <summary>
	/// Validates a logon, registers the session under a ClientId built from the SenderCompID and
	/// TargetCompID pair, and raises Login.
	/// </summary>
	private void Process(FixSession e, QuickFix.FIX44.Logon message)
	{
		var senderId = message.Header.GetField(QuickFix.Fields.Tags.SenderCompID);
		var targetId = message.Header.GetField(QuickFix.Fields.Tags.TargetCompID);

		var username = message.IsSetUsername() ? message.Username.Obj : null;
		var password = message.IsSetPassword() ? message.Password.Obj : null;

		this.LogInfo("Client logging with {0}/{1} {2}", senderId, targetId, username);

		// The SenderCompID must equal the username. If it does not, the reply swaps the comp ids
		// so it is addressed back to the sender (sender ABC, target SRV gives a logout from SRV to
		// ABC). The session then stays unregistered, so its later non-logon messages are dropped.
		if (!senderId.CompareInvariant(username))
		{
			this.LogWarn("Fund name is not matched");

			var warnMessage = new QuickFix.FIX44.Logout()
			{
				Text = new("Incorrect login information"),
			};
			warnMessage.Header.SetField(new QuickFix.Fields.SenderCompID(targetId));
			warnMessage.Header.SetField(new QuickFix.Fields.TargetCompID(senderId));

			e.Send(warnMessage);
			return;
		}

		// Taking the same lock as the ConnectionClosed handler means a session that closes
		// concurrently is either skipped here or removed after being added, and never left stale.
		lock (_clients.SyncRoot)
		{
			if (e.IsClosed)
			{
				this.LogWarn("Client close login with fund '{0}'", e.GetHashCode());
				return;
			}

			e.Id = new(senderId, targetId);
			this.LogInfo("Client logon {0} with id '{1}'", e.GetHashCode(), e.Id);
			_clients.Add(e.Id, e);
		}

		// Raised after the lock is released, so subscribers can call back into the Send methods,
		// which read the dictionary.
		_login?.SafeInvoke(e.Id, username, password);
	}

	private void Process(FixSession e, QuickFix.FIX44.Logout message)
	{
		if (e.Id is null)
			return;

		var text = message.IsSetText() ? message.Text.Obj : string.Empty;

		this.LogInfo("Client logout {0} with message '{1}'", e.Id, text);

		// Subscribers are told first, then the logout is echoed back. The dictionary entry is
		// removed only when the connection actually closes.
		_logout?.SafeInvoke(e.Id);

		e.Send(new QuickFix.FIX44.Logout());
	}

	private void Process(FixSession e, QuickFix.FIX44.Heartbeat message)
	{
		if (message.IsSetTestReqID())
			this.LogInfo("Client {0} accept hear beat ({1})", e.Id, message.TestReqID.Obj);
		else
			this.LogInfo("Client {0} accept hear beat", e.Id);
	}

	/// <summary>
	/// Answers a test request with a Heartbeat that carries the same TestReqID, which is how the
	/// FIX protocol confirms a test request.
	/// </summary>
	private void Process(FixSession e, QuickFix.FIX44.TestRequest message)
	{
		this.LogInfo("Client {0} send test request ({1})", e.Id, message.TestReqID.Obj);

		var response = new QuickFix.FIX44.Heartbeat()
		{
			TestReqID = new(message.TestReqID.Obj),
		};

		e.Send(response);
	}

	/// <summary>
	/// A missing request id, symbol or exchange becomes an empty string rather than null in the
	/// request handed to subscribers.
	/// </summary>
	private void Process(FixSession e, QuickFix.FIX44.SecurityListRequest message)
	{
		var request = new SecurityListReq
		{
			Client = e.Id,
			Id = message.IsSetSecurityReqID() ? message.SecurityReqID.Obj : string.Empty,
			Filter = new()
			{
				Code = message.IsSetSymbol() ? message.Symbol.Obj : string.Empty,
				Exchange = message.IsSetSecurityExchange() ? message.SecurityExchange.Obj : string.Empty,
			},
		};

		this.LogInfo("Get security list for {0} - {1}", request.Client, request.Filter);
		_securityListRequest?.SafeInvoke(request);
	}

	/// <summary>
	/// A missing or blank Account falls back to the session's SenderId. For example, a session
	/// logged on as ABC that sends no Account gets a positions request for account ABC.
	/// </summary>
	private void Process(FixSession e, QuickFix.FIX44.RequestForPositions message)
	{
		var request = new PositionsReq
		{
			Client = e.Id,
			Account = message.IsSetAccount() && !string.IsNullOrWhiteSpace(message.Account.Obj) ? message.Account.Obj : e.Id.SenderId,
		};

		this.LogInfo("Get position request for {0} - {1}", request.Client, request.Account);

		_requestForPositions?.SafeInvoke(request);
	}

	/// <summary>
	/// The account is always the session's SenderId. The MassStatusReqID is null when the client
	/// sent none.
	/// </summary>
	private void Process(FixSession e, QuickFix.FIX44.OrderMassStatusRequest message)
	{
		var request = new OrderReq
		{
			Client = e.Id,
			RequestId = message.IsSetMassStatusReqID() ? message.MassStatusReqID.Obj : null,
			Account = e.Id.SenderId
		};

		this.LogInfo("Get orders request for {0} - {1}", request.Client, request.Account, request.RequestId);

		_orderMassStatusRequest?.SafeInvoke(request);
	}

	/// <summary>
	/// Produces one MarketDataReq per symbol group, all sharing the message's MDReqID and
	/// entry-type flags.
	/// </summary>
	private void Process(FixSession client, QuickFix.FIX44.MarketDataRequest message)
	{
		// NoMDEntryTypes = 0 or 1 = bids and offers
		// NoMDEntryTypes = 2 = trades
		var count = message.IsSetNoRelatedSym() ? message.NoRelatedSym.Obj : 0;
		// With no symbols, a Reject is sent and the loop below runs zero times, so no event fires.
		if (count == 0)
		{
			this.LogWarn("{0}: Request w/o symbols '{1}'", client.Id, "Symbol list is empty");
			client.Send(new QuickFix.FIX44.Reject
			{
				Text = new("Symbol list is empty")
			});
		}

		// Group indexes passed to GetGroup start at 1, hence the loop from 1 through count
		// inclusive.
		for (var i = 1; i <= count; i++)
		{
			var instrument = (QuickFix.FIX44.MarketDataRequest.NoRelatedSymGroup)message.GetGroup(i, QuickFix.Fields.Tags.NoRelatedSym);

			var req = new MarketDataReq
			{
				Client = client.Id,
				RequestId = message.IsSetMDReqID() ? message.MDReqID.Obj : null,
				Filter = new()
				{
					Code = instrument.IsSetSymbol() ? instrument.Symbol.Obj : null,
					Exchange = instrument.IsSetSecurityExchange() ? instrument.SecurityExchange.Obj : null,
				}
			};

			// Entry types are read again for each symbol, and unknown codes are skipped. For
			// example, entry types 0, 1 and 2 give IsBestPrices and IsTrades true and
			// IsMarketDepths false on every request.
			var types = message.IsSetNoMDEntryTypes() ? message.NoMDEntryTypes.Obj : 0;
			for (var j = 1; j <= types; j++)
			{
				var type = (QuickFix.FIX44.MarketDataRequest.NoMDEntryTypesGroup)message.GetGroup(j, QuickFix.Fields.Tags.NoMDEntryTypes);

				switch (type.MDEntryType.Obj)
				{
					case '0':
					case '1':
						{
							req.IsBestPrices = true;
							break;
						}
					case 'J':
						{
							req.IsMarketDepths = true;
							break;
						}
					case '2':
						{
							req.IsTrades = true;
							break;
						}
				}
			}

			this.LogInfo("{0}: Request data '{1}' for '{2}'  {3}, {4}, {5}", client.Id, req.RequestId, req.Filter, req.IsTrades, req.IsBestPrices, req.IsMarketDepths);
			_marketDataRequest?.SafeInvoke(req);
		}
	}

	/// <summary>
	/// Builds a new order from the message. SecurityId joins symbol and exchange with '@', so
	/// symbol ABC on exchange XYZ becomes "ABC@XYZ". When ToInt64Invariant yields null for the
	/// ClOrdID, UserExtId is 0.
	/// </summary>
	private void Process(FixSession e, QuickFix.FIX44.NewOrderSingle message)
	{
		var request = new OrderRegisterReq
		{
			Client = e.Id,
			Order = new()
			{
				AccountID = message.Account.Obj,
				SecurityId = message.Symbol.Obj + "@" + message.SecurityExchange.Obj,

				UserExtId = message.ClOrdID.Obj.ToInt64Invariant() ?? 0,
				Direction = message.ToDirection(),
				Type = message.GetOrderType(),
				Price = message.GetPrice(),
				QuantityToFill = message.GetVolume(),
				TriggerPrice = message.GetTriggerPrice(),
				State = OrderStates.New,
				OCOGroup = message.IsSetComplianceID() ? message.ComplianceID.Obj : null,
				Route = message.IsSetAgreementID() ? message.AgreementID.Obj : null,
				ExpiryDate = message.GetExpiryDate(),
			},
		};

		this.LogInfo("Orders {0} {1}:{2} {3}x{4}/{5} for {6}",
			request.Order.Type,
			request.Order.UserExtId,
			request.Order.AccountID,
			request.Order.SecurityId,
			request.Order.Direction,
			request.Order.Price,
			request.Order.TriggerPrice,
			request.Order.QuantityToFill,
			request.Client
		);

		_orderRegisterRequest?.SafeInvoke(request);
	}

	/// <summary>
	/// Builds a replace request. OrigClOrdID names the order being replaced (OrderExtId), ClOrdID
	/// becomes the new UserExtId, and the state is Modified. Conversion rules match the new-order
	/// handler.
	/// </summary>
	private void Process(FixSession e, QuickFix.FIX44.OrderCancelReplaceRequest message)
	{
		var request = new OrderMoveReq
		{
			Client = e.Id,

			OrderId = message.OrderID.Obj,
			OrderExtId = message.OrigClOrdID.Obj.ToInt64Invariant() ?? 0,
			Order = new()
			{
				AccountID = message.Account.Obj,
				SecurityId = message.Symbol.Obj + "@" + message.SecurityExchange.Obj,

				UserExtId = message.ClOrdID.Obj.ToInt64Invariant() ?? 0,
				Direction = message.ToDirection(),
				Type = message.GetOrderType(),
				Price = message.GetPrice(),
				QuantityToFill = message.GetVolume(),
				TriggerPrice = message.GetTriggerPrice(),
				State = OrderStates.Modified,
				OCOGroup = message.IsSetComplianceID() ? message.ComplianceID.Obj : null,
				Route = message.IsSetAgreementID() ? message.AgreementID.Obj : null,
				ExpiryDate = message.GetExpiryDate(),
			},
		};

		this.LogInfo("Orders move {0} {1}:{2} ({3})  {4}x{5}/{6} for {7}",
			request.Order.Type,
			request.Order.UserExtId,
			request.Order.AccountID,
			request.Order.SecurityId,
			request.Order.Direction,
			request.Order.Price,
			request.Order.TriggerPrice,
			request.Order.QuantityToFill,
			request.OrderExtId,
			request.OrderId,
			request.Client
		);


		_orderMoveRequest?.SafeInvoke(request);

	}

	/// <summary>
	/// Builds a cancel request. The order's UserExtId comes from OrigClOrdID, and the message
	/// carries no price or trigger price.
	/// </summary>
	private void Process(FixSession e, QuickFix.FIX44.OrderCancelRequest message)
	{
		var request = new OrderCancelReq
		{
			Client = e.Id,

			Order = new()
			{
				AccountID = message.Account.Obj,
				SecurityId = message.Symbol.Obj + "@" + message.SecurityExchange.Obj,

				UserExtId = message.OrigClOrdID.Obj.ToInt64Invariant() ?? 0,
				Id = message.OrderID.Obj,
				Direction = message.ToDirection(),
				Type = message.GetOrderType(),
				QuantityToFill = message.GetVolume(),
				State = OrderStates.Cancelled,
				OCOGroup = message.IsSetComplianceID() ? message.ComplianceID.Obj : null,
			},
		};

		this.LogInfo("Orders cancel {0} {1}:{2} {3}x{4}/{5} for {6}",
			request.Order.Type,
			request.Order.UserExtId,
			request.Order.AccountID,
			request.Order.SecurityId,
			request.Order.Direction,
			request.Order.Price,
			request.Order.TriggerPrice,
			request.Order.QuantityToFill,
			request.Client
		);

		_orderCancelRequest?.SafeInvoke(request);
	}

	#endregion

	#region Sending

	/// <summary>
	/// Send security list.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="id">Request id.</param>
	/// <param name="securities"><see cref="Security"/></param>
	public void Send(ClientId client, string id, IEnumerable<Security> securities)
	{
		// Materializes the sequence once so it is not enumerated twice (for the count and for the
		// groups). GetRemote throws if the client is not registered, after raising Logout.
		var portfolios = securities as Security[] ?? securities.ToArray();

		this.LogInfo("Sending SecurityList to {0} contains {1} securities", client, portfolios.Length);

		var fix = GetRemote(client);

		var message = new QuickFix.FIX44.SecurityList
		{
			SecurityReqID = new(id),
		};

		foreach (var security in portfolios)
		{
			this.LogDebug("SecurityList to {0}: {1}", client, security);

			var group = new QuickFix.FIX44.SecurityList.NoRelatedSymGroup
			{
				Symbol = new QuickFix.Fields.Symbol(security.Code),
				SecurityExchange = new QuickFix.Fields.SecurityExchange(security.Exchange),
				SecurityDesc = new QuickFix.Fields.SecurityDesc(security.Instrument),

				SecurityType = security.ToSecurityType(),
				MarginRatio = new QuickFix.Fields.MarginRatio(security.TickCost),
				RoundLot = new QuickFix.Fields.RoundLot(security.TickSize),
				ContractMultiplier = new QuickFix.Fields.ContractMultiplier(security.LotSize),
			};

			// DateTime.MinValue means there is no expiration, so EndDate is added only for a real
			// date, as eight digits in year, month, day order.
			if (security.Expiration != DateTime.MinValue)
				group.EndDate = new($"{security.Expiration:yyyyMMdd}");

			message.AddGroup(group);
		}

		fix.Send(message);
	}

	/// <summary>
	/// Send request response.
	/// </summary>
	/// <param name="client">Client id</param>
	/// <param name="security">Request</param>
	public void Send(ClientId client, Security security)
	{
		this.LogDebug("Security to {0}: {1}", client, security);

		var fix = GetRemote(client);

		// Snapshot for one security with five entries in a fixed order: ask, bid, then the max
		// price, min price and open interest entries.
		var message = new QuickFix.FIX44.MarketDataSnapshotFullRefresh
		{
			Symbol = new QuickFix.Fields.Symbol(security.Code),
			SecurityExchange = new QuickFix.Fields.SecurityExchange(security.Exchange),
		};

		message.AddGroup(new QuickFix.FIX44.MarketDataSnapshotFullRefresh.NoMDEntriesGroup
		{
			MDEntryPositionNo = new(-1),
			MDEntryType = new('1'),
			MDEntryPx = new(security.BestAskPrice),
			MDEntrySize = new(security.BestAskVolume),
		});

		message.AddGroup(new QuickFix.FIX44.MarketDataSnapshotFullRefresh.NoMDEntriesGroup
		{
			MDEntryPositionNo = new(-1),
			MDEntryType = new('0'),
			MDEntryPx = new(security.BestBidPrice),
			MDEntrySize = new(security.BestBidVolume),
		});

		message.AddGroup(new QuickFix.FIX44.MarketDataSnapshotFullRefresh.NoMDEntriesGroup
		{
			MDEntryType = new('N'),
			MDEntryPx = new(security.MaxPrice),
		});

		message.AddGroup(new QuickFix.FIX44.MarketDataSnapshotFullRefresh.NoMDEntriesGroup
		{
			MDEntryType = new('O'),
			MDEntryPx = new(security.MinPrice),
		});

		message.AddGroup(new QuickFix.FIX44.MarketDataSnapshotFullRefresh.NoMDEntriesGroup
		{
			MDEntryType = new('C'),
			MDEntryPx = new(security.OpenInterest),
		});

		fix.Send(message);
	}

	/// <summary>
	/// Send portfolio.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="portfolio"><see cref="Portfolio"/></param>
	public void Send(ClientId client, Portfolio portfolio)
	{
		this.LogDebug("Portfolio to {0}: {1}", client, portfolio);

		var fix = GetRemote(client);

		// A blank DepoName selects the CFD security type and any other value selects FUT. The same
		// test decides below whether SecurityExchange is set.
		var message = new QuickFix.FIX44.PositionReport
		{
			Account = new(portfolio.AccountID),
			SecurityType = new(string.IsNullOrWhiteSpace(portfolio.DepoName) ? Tags.SecurityType_CFD : Tags.SecurityType_FUT)
		};

		if (portfolio.Currency.HasValue)
			message.Currency = new(portfolio.Currency.Value.ToInvariantString());

		if (!string.IsNullOrWhiteSpace(portfolio.DepoName))
			message.SecurityExchange = new(portfolio.DepoName);

		if (portfolio.TPlusLimit.HasValue)
			message.SetField(new TPlusLimitField(portfolio.TPlusLimit.Value));

		// Adds one amount group per portfolio figure, keyed by the Tags constants, through the
		// SafeAddAmtGroup helper.
		message.SafeAddAmtGroup(Tags.PtBalance, portfolio.Balance);
		message.SafeAddAmtGroup(Tags.PtClosedPnL, portfolio.ClosedPnL);
		message.SafeAddAmtGroup(Tags.PtOpenPnL, portfolio.OpenPnL);
		message.SafeAddAmtGroup(Tags.PtCommission, portfolio.Commission);
		message.SafeAddAmtGroup(Tags.PtBlockedMargin, portfolio.BlockedMargin);
		message.SafeAddAmtGroup(Tags.PtBalancePower, portfolio.BalancePower);
		message.SafeAddAmtGroup(Tags.PtLeverage, portfolio.Leverage);

		fix.Send(message);
	}

	/// <summary>
	/// Send position.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="position"><see cref="Position"/></param>
	public void Send(ClientId client, Position position)
	{
		this.LogDebug("Position to {0}: {1}", client, position);

		var fix = GetRemote(client);

		var message = new QuickFix.FIX44.PositionReport
		{
			Account = new(position.ToAccountId()),
			Symbol = new(position.ToSecurityCode()),
			SecurityExchange = new(position.ToSecurityExchange()),
		};

		if (position.TPlusLimit.HasValue)
			message.SetField(new TPlusLimitField(position.TPlusLimit.Value));

		// Adds one position group per figure, keyed by the Tags constants, through the
		// SafeAddPosGroup helper.
		message.SafeAddPosGroup(Tags.PosQty, position.Volume);
		message.SafeAddPosGroup(Tags.PosStart, position.OpenVolume);
		message.SafeAddPosGroup(Tags.PosPnL, position.RealizedPnL);
		message.SafeAddPosGroup(Tags.PosPnL2, position.UnrealizedPnL);
		message.SafeAddPosGroup(Tags.PosAvgPx, position.AveragePrice);

		fix.Send(message);
	}

	/// <summary>
	/// Send order.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="order"><see cref="Order"/></param>
	public void Send(ClientId client, Order order)
	{
		this.LogInfo("Order to {0}: {1}", client, order);

		var fix = GetRemote(client);

		// ClOrdID and OrigClOrdID both carry UserExtId. CumQty is derived as the filled part:
		// QuantityToFill 10 with Unfilled 4 gives CumQty 6 and LeavesQty 4.
		var message = new QuickFix.FIX44.ExecutionReport
		{
			ExecType = order.ToExecutionType(),
			Account = new(order.ToAccountId()),
			Symbol = new(order.ToSecurityCode()),
			SecurityExchange = new(order.ToSecurityExchange()),
			ClOrdID = new(order.UserExtId.ToInvariantString()),
			OrigClOrdID = new(order.UserExtId.ToInvariantString()),
			OrderID = new(order.Id),
			Side = order.ToDirection(),
			OrdType = order.ToOrderType(),
			Price = new(order.Price),
			StopPx = new(order.TriggerPrice),
			OrderQty = new(order.QuantityToFill),
			LeavesQty = new(order.Unfilled),
			CumQty = new(order.QuantityToFill - order.Unfilled),

		};

		if (UseLongDateTime)
			message.SetField(new LongDateTimeField(order.Time));
		else
			message.TransactTime = new(order.Time);

		// The optional OCO group, route and comment are copied only when they are not blank.
		if (!order.OCOGroup.IsNullOrWhiteSpace())
			message.ComplianceID = new(order.OCOGroup);

		if (!order.Route.IsNullOrWhiteSpace())
			message.AgreementID = new(order.Route);

		if (!order.Comment.IsNullOrWhiteSpace())
			message.Text = new(order.Comment);

		fix.Send(message);
	}

	/// <summary>
	/// Send order refuse.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="order"><see cref="Order"/></param>
	/// <param name="error">Error message.</param>
	public void Send(ClientId client, Order order, string error)
	{
		this.LogInfo("OrderRefuse to {0}: {1} {2}", client, order, error);

		var fix = GetRemote(client);

		// The refusal report carries only ExecType, OrigClOrdID and the error text, with no
		// account, symbol or quantities.
		var message = new QuickFix.FIX44.ExecutionReport()
		{
			ExecType = new('8'),
			OrigClOrdID = new(order.UserExtId.ToInvariantString()),

			Text = new(error),

		};

		fix.Send(message);
	}

	/// <summary>
	/// Send trade.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="trade"><see cref="MyTrade"/></param>
	public void Send(ClientId client, MyTrade trade)
	{
		this.LogInfo("Trade to {0}: {1}", client, trade);

		var fix = GetRemote(client);

		// Both client order id fields come from the same ToExtId value. Price and quantity go into
		// LastPx and LastQty, the fields for this single fill.
		var message = new QuickFix.FIX44.ExecutionReport
		{
			ExecType = new('F'),
			Account = new(trade.ToAccountId()),
			Symbol = new(trade.ToSecurityCode()),
			SecurityExchange = new(trade.ToSecurityExchange()),
			ClOrdID = new(trade.ToExtId()),
			OrigClOrdID = new(trade.ToExtId()),
			OrderID = new(trade.Order.Id),
			ExecID = new(trade.Id),
			Side = trade.Order.ToDirection(),
			OrdType = trade.Order.ToOrderType(),
			LastPx = new(trade.Price),
			LastQty = new(trade.Volume),
		};

		if (UseLongDateTime)
			message.SetField(new LongDateTimeField(trade.Time));
		else
			message.TransactTime = new(trade.Time);

		fix.Send(message);
	}

	/// <summary>
	/// Send trade.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="trade"><see cref="Trade"/></param>
	public void Send(ClientId client, Trade trade)
	{
		this.LogDebug("Trade to {0}: {1}", client, trade);

		var fix = GetRemote(client);

		var message = new QuickFix.FIX44.MarketDataSnapshotFullRefresh
		{
			Symbol = new(trade.Security.Code),
			SecurityExchange = new(trade.Security.Exchange)
		};

		var group = new QuickFix.FIX44.MarketDataSnapshotFullRefresh.NoMDEntriesGroup
		{
			MDEntryType = new('2'),
			QuoteEntryID = new(trade.Id.ToInvariantString()),
			MDEntryPx = new(trade.Price),
			MDEntrySize = new(trade.Volume),
			MDEntryOriginator = new(trade.OrderDirection.ToString()),
		};

		if (UseLongDateTime)
		{
			group.SetField(new LongDateTimeField(trade.Time));
		}
		else
		{
			group.MDEntryDate = new(trade.Time.Date);
			group.MDEntryTime = new(trade.Time);
		}

		// Open interest is attached only when it is not the default (zero) value.
		if (trade.OpenInterest != default)
			group.SetField(new OpenInterestField(trade.OpenInterest));


		message.AddGroup(group);

		fix.Send(message);
	}

	/// <summary>
	/// Send best prices.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="security">.</param>
	/// <param name="depths"><see cref="MarketDepth"/></param>
	public void Send(ClientId client, Security security, IEnumerable<MarketDepth> depths)
	{
		this.LogDebug("Best prices to {0}", client);

		var fix = GetRemote(client);

		var message = new QuickFix.FIX44.MarketDataSnapshotFullRefresh
		{
			Symbol = new(security.Code),
			SecurityExchange = new(security.Exchange)
		};

		// One entry group per depth item, all placed in a single snapshot. An empty sequence still
		// sends a snapshot with no entries.
		foreach (var depth in depths)
		{
			var v = new QuickFix.FIX44.MarketDataSnapshotFullRefresh.NoMDEntriesGroup
			{
				MDEntryType = depth.ToType(),
				MDEntryPx = new(depth.Price),
				MDEntrySize = new(depth.Volume)
			};

			if (UseLongDateTime)
			{
				v.SetField(new LongDateTimeField(depth.Time));
			}
			else
			{
				v.MDEntryDate = new(depth.Time.Date);
				v.MDEntryTime = new(depth.Time);
			}

			message.AddGroup(v);
		}

		fix.Send(message);
	}

	/// <summary>
	/// Send best prices.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="depth"><see cref="MarketDepth"/></param>
	public void Send(ClientId client, MarketDepth depth)
	{
		this.LogDebug("Depth of market to {0}: {1}", client, depth);

		var fix = GetRemote(client);

		var message = new QuickFix.FIX44.MarketDataSnapshotFullRefresh
		{
			Symbol = new(depth.Security.Code),
			SecurityExchange = new(depth.Security.Exchange)
		};

		var group = new QuickFix.FIX44.MarketDataSnapshotFullRefresh.NoMDEntriesGroup
		{
			MDEntryPositionNo = new(-1),	// Clear all prev data
			MDEntryType = depth.ToType(),
			MDEntryPx = new(depth.Price),
			MDEntrySize = new(depth.Volume)
		};

		if (UseLongDateTime)
		{
			group.SetField(new LongDateTimeField(depth.Time));
		}
		else
		{
			group.MDEntryDate = new(depth.Time.Date);
			group.MDEntryTime = new(depth.Time);
		}

		message.AddGroup(group);

		fix.Send(message);
	}

	/// <summary>
	/// Send market data refuse
	/// </summary>
	/// <param name="client"><see cref="ClientId"/></param>
	/// <param name="requestId">Request id from <see cref="MarketDataReq"/></param>
	/// <param name="error">Message</param>
	public void Send(ClientId client, string requestId, string error)
	{
		this.LogDebug("Quote refuse to {0}: {1} {2}", client, requestId, error);

		var fix = GetRemote(client);

		// Rejects a market data request, echoing the caller's request id with a fixed reason code
		// and the given text.
		var message = new QuickFix.FIX44.MarketDataRequestReject
		{
			MDReqID = new(requestId),
			MDReqRejReason = new('3'),
			Text = new(error)
		};

		fix.Send(message);
	}

	/// <summary>
	/// Send news.
	/// </summary>
	/// <param name="client">Client id.</param>
	/// <param name="news"><see cref="News"/></param>
	public void Send(ClientId client, News news)
	{
		this.LogDebug("News to {0}: {1}", client, news);

		var fix = GetRemote(client);

		var message = new QuickFix.FIX44.News
		{
			OrigTime = new(news.Time),
			Headline = new(news.Title),
			Urgency = news.ToUrgency(),
		};

		// The URL link and the text line are added only when present, and a blank text adds no
		// lines group.
		if (!string.IsNullOrWhiteSpace(news.Source))
			message.URLLink = new(news.Source);

		if (!string.IsNullOrWhiteSpace(news.Text))
			message.AddGroup(new QuickFix.FIX44.News.LinesOfTextGroup { Text = new(news.Text) });

		fix.Send(message);
	}

	/// <summary>
	/// Send logon message.
	/// </summary>
	/// <param name="client"><see cref="ClientId"/></param>
	public void SendLogon(ClientId client)
	{
		// Finds the first registered session whose SenderId and TargetId match this client while
		// its Id is unequal to client under !=. That older session is told to log out before the
		// new one is answered.
		var already = _clients.Sync(cs => cs.Values.FirstOrDefault(s => s.Id != client && s.Id.SenderId == client.SenderId && s.Id.TargetId == client.TargetId));
		if (already is not null)
		{
			this.LogWarn("Reconnect from '{0}' client '{1}'", already.GetHashCode(), already.Id);

			already.Send(new QuickFix.FIX44.Logout
			{
				Text = new("Session reconnect"),
			});
		}

		this.LogInfo("Sending logon to {0}", client);

		// The logon reply goes to the session registered under client. GetRemote throws if there
		// is none.
		GetRemote(client).Send(new QuickFix.FIX44.Logon());
	}

	/// <summary>
	/// Send logout message.
	/// </summary>
	/// <param name="client"><see cref="ClientId"/></param>
	/// <param name="message">Message</param>
	public void SendLogout(ClientId client, string message)
	{
		this.LogInfo("Sending logout to {0} with message '{1}'", client, message);

		var remote = GetRemote(client);
		// Subscribers hear of the logout before it is sent. The session stays registered until its
		// connection closes.
		_logout?.SafeInvoke(remote.Id);

		var logout = new QuickFix.FIX44.Logout()
		{
			Text = new(message),
		};
		remote.Send(logout);
	}

	private void NotifyError(Exception error)
	{
		_error?.SafeInvoke(error);
	}

	#endregion

	/// <summary>
	/// Every Send overload resolves its session here. On a miss it raises Logout for that id and
	/// throws, so sending to a client that is gone both notifies subscribers and aborts the caller.
	/// </summary>
	private FixSession GetRemote(ClientId id)
	{
		var remote = _clients.TryGetValue(id);
		if (remote is not null)
			return remote;

		this.LogError("Client '{0}' not connected", id);
		_logout?.SafeInvoke(id);
		throw new InvalidOperationException($"Client '{id}' not connected");
	}

	/// <summary>
	/// Выводит в строковом виде.
	/// </summary>
	/// <returns>Строковое значение объекта.</returns>
	public override string ToString()
	{
		// Returns a fixed label that does not depend on address, port or state.
		return "OBVENO";
	}
}
