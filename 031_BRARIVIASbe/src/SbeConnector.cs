/*
 * Connects to a trading server over IPv4 TCP and exchanges SBE-encoded messages through an
 * SbeSession, translating them to and from the base connector's securities, quotes, orders,
 * trades, portfolios, positions and news. OnConnect opens the socket, starts the session and sends
 * a Logon. Every received buffer passes through OnReceive into the base queue and comes back to
 * OnProcess, which reads the message header and dispatches on its template id to a decoding
 * handler that calls the base Process* and Raise* methods. The Logon reply sends the account and
 * order requests, then reports the connection as established. Each outgoing request encodes its
 * body after the header, fills the header at offset 0 and sends the buffer. Pending security
 * searches and portfolio resets are kept by request id until the matching reply arrives.
 */
namespace BRARIVIA.Sbe
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Sockets;
	using System.Threading.Tasks;
	using OBVENO.DataFeedsCore;
	using Messages;
	using Utils.Common;
	using Utils.Common.Collections;
	using Utils.Common.Collections.Synchronized;
	using Utils.Common.Logging;
	using SecType = OBVENO.DataFeedsCore.SecType;

	/// <summary>
	/// Base connector specialised for DirectBuffer messages; the reset-portfolio support is
	/// provided through ResetPortfolio and PortfolioReseted.
	/// </summary>
	public sealed class SbeConnector : BaseConnector<Base.DirectBuffer, int, long>, ISupportResetPortfolio
	{
		/// <summary>
		/// Filters for searches started by OnSearchSecurities(SecurityFilter), keyed by the request
		/// id sent. An entry is removed when a SecurityList, SecurityList2 or SecurityListReject
		/// carrying that id arrives, so each search is answered once.
		/// </summary>
		private readonly Dictionary<ulong, SecurityFilter> _searchRequests = new Dictionary<ulong, SecurityFilter>();
		/// <summary>
		/// Tasks returned by ResetPortfolio, keyed by request id; OnResetAccountResponse removes
		/// the entry and completes or faults its task.
		/// </summary>
		private readonly SyncDictionary<ulong, TaskCompletionSource<object>> _resetAccounts = new SyncDictionary<ulong, TaskCompletionSource<object>>();

		/// <summary>
		/// Single header view reused for every incoming message: OnProcess wraps it over the
		/// current buffer, and handlers read BlockLength and Version from it, so it is only valid
		/// while that message is being handled. Outgoing code builds its own header instead.
		/// </summary>
		private readonly MessageHeader _header = new MessageHeader();

		private SbeSession _session;
		/// <summary>
		/// _testConnect stays true from OnConnect until the Logon reply, and changes how a
		/// closed-connection Logout is reported. _disconnecting is set by OnDisconnect so the
		/// Logout reply is treated as expected.
		/// </summary>
		private bool _testConnect, _disconnecting;
		/// <summary>
		/// These four flags start false and change only through SetSupportedFeatures; the matching
		/// IsSupported* overrides return them unchanged.
		/// </summary>
		private bool _isSupportedRussianMarket;
		private bool _isSupportedAmericanFutures;
		private bool _isSupportedAmericanStocks;
		private bool _isSupportedCrypto;

		public override bool IsSupportedServerOCO => true;

		public override bool IsSupportedStopOrders => true;

		public override bool IsSupportedTradingFunctions => true;

		public override bool IsSupportedRussianMarket => _isSupportedRussianMarket;

		public override bool IsSupportedAmericanFutures => _isSupportedAmericanFutures;

		public override bool IsSupportedAmericanStocks => _isSupportedAmericanStocks;

		public override bool IsSupportedCrypto => _isSupportedCrypto;

		public string Address { get; set; }

		public int Port { get; set; }

		public string Login { get; set; }

		public string Password { get; set; }

		/// <summary>
		/// Stores the flags the IsSupported* properties report; nothing in this class reads them
		/// otherwise.
		/// </summary>
		public void SetSupportedFeatures(bool usFutures, bool usStocks, bool rusMarket, bool crypto)
		{
			_isSupportedAmericanFutures = usFutures;
			_isSupportedAmericanStocks = usStocks;
			_isSupportedRussianMarket = rusMarket;
			_isSupportedCrypto = crypto;
		}

		/// <summary>
		/// The steps must run in this order: the session must exist and be started before SetLogin
		/// sends on it. The connection is only reported as established later, in OnLogon. Any
		/// failure here, from resolving the address onward, is raised as an error and reported as a
		/// disconnect with false.
		/// </summary>
		protected override void OnConnect()
		{
			try
			{
				_testConnect = true;
				_disconnecting = false;

				// Connect blocks until the TCP connection is made or throws.
				var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				socket.Connect(Address, Port);
				// OnReceive becomes the session's receive callback, so every incoming buffer goes
				// into the base queue.
				_session = new SbeSession(socket, OnReceive, 0) { ParentLoggerSource = this };
				_session.Start();

				SetLogin();
				base.OnConnect();
			}
			catch (Exception ex)
			{
				RaiseError(ex);
				OnDisconnected(false);
			}
		}

		/// <summary>
		/// Only sends a Logout; the session is stopped and the disconnect reported when the
		/// server's Logout reply reaches OnLogout.
		/// </summary>
		protected override void OnDisconnect()
		{
			_disconnecting = true;

			// The buffer holds exactly the header plus the fixed body block, because this message
			// carries no variable-length fields.
			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + Logout.BLOCK_LENGTH);

			var logout = new Logout();
			// The body is placed right after the header, and the header itself is then written at
			// offset 0.
			logout.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = Logout.BLOCK_LENGTH;
			header.TemplateId = Logout.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			// The body's encoded Size is narrowed to ushort for the header's total length field.
			header.TotalLength = (ushort)logout.Size;

			_session.Send(buffer);
		}

		/// <summary>
		/// Builds and sends the Logon request with a heartbeat interval of 30 and the login and
		/// password copied into their fixed-width fields.
		/// </summary>
		private void SetLogin()
		{
			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + Logon.BLOCK_LENGTH);

			var logon = new Logon();
			logon.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			logon.HeartBtInt = 30;
			// ToBytes is given the field width so the credentials fit Logon's fixed-length
			// character fields.
			logon.SetLogin(Login.ToBytes(Logon.LoginLength));
			logon.SetPassword(Password.ToBytes(Logon.PasswordLength));

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = Logon.BLOCK_LENGTH;
			header.TemplateId = Logon.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)logon.Size;

			_session.Send(buffer);
		}

		/// <summary>
		/// Asks for the account list with IsSubscribe set. The reply is an AccountsReport handled
		/// by OnAccounts. The request id is only logged, never stored, so the reply is not matched
		/// back to this call.
		/// </summary>
		private void RequestAccounts()
		{
			var requestId = IdGenerator.GetUint();
			LoggerHelper.LogInfo(this, "Requesting accounts, request id is {0}", requestId);

			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + AccountsRequest.BLOCK_LENGTH);

			var request = new AccountsRequest();
			request.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			request.RequestId = requestId;
			request.IsSubscribe = BooleanType.TRUE;

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = AccountsRequest.BLOCK_LENGTH;
			header.TemplateId = AccountsRequest.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)request.Size;

			_session.Send(buffer);
		}

		/// <summary>
		/// Asks for existing orders; the replies arrive as order messages and are matched through
		/// their ExtId, not through this request id.
		/// </summary>
		private void RequestOrders()
		{
			var requestId = IdGenerator.GetUint();
			LoggerHelper.LogInfo(this, "Requesting orders, request id is {0}", requestId);

			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + OrdersRequest.BLOCK_LENGTH);

			var request = new OrdersRequest();
			request.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			request.RequestId = requestId;

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = OrdersRequest.BLOCK_LENGTH;
			header.TemplateId = OrdersRequest.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)request.Size;

			_session.Send(buffer);
		}

		protected override ISecurityPositionManager CreatePositionManager(Position position)
		{
			return new SecurityPositionManager(this, position);
		}

		/// <summary>
		/// Runs for each buffer taken from the base queue. The header is wrapped at offset 0 first
		/// because every handler decodes its body using this header's block length and version.
		/// Template ids not listed are ignored without error.
		/// </summary>
		protected override void OnProcess(Base.DirectBuffer message)
		{
			_header.Wrap(message, 0, 0);
			switch (_header.TemplateId)
			{
				case Heartbeat.TEMPLATE_ID:
					OnHeartbeat(message);
					break;
				case Message.TEMPLATE_ID:
					OnMessage(message);
					break;
				case Logon.TEMPLATE_ID:
					OnLogon(message);
					break;
				case Logout.TEMPLATE_ID:
					OnLogout(message);
					break;
				case SecurityList.TEMPLATE_ID:
					OnSecurityList(message);
					break;
				case SecurityList2.TEMPLATE_ID:
					OnSecurityList2(message);
					break;
				case MarketDataRequestReject.TEMPLATE_ID:
					OnMarketDataRequestReject(message);
					break;
				case SecurityListReject.TEMPLATE_ID:
					OnSecurityListReject(message);
					break;
				case AccountsReport.TEMPLATE_ID:
					OnAccounts(message);
					break;
				case AccountReport.TEMPLATE_ID:
					OnAccount(message);
					break;
				case PositionReport.TEMPLATE_ID:
					OnPosition(message);
					break;
				case MarketDataSnapshotFullRefresh.TEMPLATE_ID:
					OnMarketDepthSnapshot(message);
					break;
				case MarketDataIncrementalRefresh.TEMPLATE_ID:
					OnMarketDepthRefresh(message);
					break;
				case MarketDataIncrementalRefreshSingle.TEMPLATE_ID:
					OnTradesAndBidAsk(message);
					break;
				case MarketDataOIIncrementalRefreshSingle.TEMPLATE_ID:
					OnOILevel(message);
					break;
				case OrderReport.TEMPLATE_ID:
					OnOrderReport(message);
					break;
				case OrderRefresh.TEMPLATE_ID:
					OnOrderRefresh(message);
					break;
				case OrderReject.TEMPLATE_ID:
					OnOrderReject(message);
					break;
				case TradeReport.TEMPLATE_ID:
					OnTradeReport(message);
					break;
				case ResetAccountResponse.TEMPLATE_ID:
					OnResetAccountResponse(message);
					break;
				case BestBidMessage.TEMPLATE_ID:
					OnBestBidMessage(message);
					break;
				case BestAskMessage.TEMPLATE_ID:
					OnBestAskMessage(message);
					break;
				case BestBidWithTimeMessage.TEMPLATE_ID:
					OnBestBidWithTimeMessage(message);
					break;
				case BestAskWithTimeMessage.TEMPLATE_ID:
					OnBestAskWithTimeMessage(message);
					break;
			}
		}

		/// <summary>
		/// Called by the base whenever it needs a heartbeat; each heartbeat gets a fresh request
		/// id.
		/// </summary>
		protected override void OnSendHeartbeat()
		{
			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + Heartbeat.BLOCK_LENGTH);

			var heartbeat = new Heartbeat();
			heartbeat.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			heartbeat.RequestId = IdGenerator.GetUint();

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = Heartbeat.BLOCK_LENGTH;
			header.TemplateId = Heartbeat.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)heartbeat.Size;

			_session.Send(buffer);
		}

		/// <summary>
		/// The Logon body is decoded but none of its fields are read. The session is marked as
		/// logged in before the account and order requests go out. _testConnect is cleared before
		/// OnConnected, so a later closed-connection Logout is reported as a dropped connection.
		/// </summary>
		private void OnLogon(Base.DirectBuffer message)
		{
			var logon = new Logon();
			logon.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);
			LoggerHelper.LogInfo(this, "Login is Ok");

			_session.SetLoggedIn();

			RequestAccounts();
			RequestOrders();

			_testConnect = false;

			OnConnected();
		}

		/// <summary>
		/// Handles a server Logout, whether it answers our own logout or comes unasked. For an
		/// unasked one with non-blank text, the error is logged and raised. If the text marks a
		/// closed connection after login, OnDisconnected receives true. If login was still pending,
		/// it receives false and _testConnect is cleared. In every case the session is stopped and
		/// the disconnect is reported.
		/// </summary>
		private void OnLogout(Base.DirectBuffer message)
		{
			var connectionClosed = false;

			if (!_disconnecting)
			{
				var logout = new Logout();
				logout.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

				var buffer = new byte[Logout.TextLength];
				var length = logout.GetText(buffer);
				// SequenceEqual compares the whole TextLength-byte buffer, padding included, so it
				// only matches when ConnectionErrorBytes has that exact length and content.
				var isConnectionClosed = buffer.SequenceEqual(_session.ConnectionErrorBytes);
				var errorMessage = isConnectionClosed ? "Connection is closed." : buffer.GetString(length);
				if (!errorMessage.IsNullOrWhiteSpace())
				{
					LoggerHelper.LogWarn(this, "Logout: {0}.", errorMessage);

					if (!_testConnect && isConnectionClosed)
						connectionClosed = true;
					else
						_testConnect = false;

					RaiseError(new Exception(errorMessage));
				}
				else LoggerHelper.LogInfo(this, "Logout.");
			}
			else LoggerHelper.LogInfo(this, "Logout.");

			_session.Stop();
			OnDisconnected(connectionClosed);
		}

		/// <summary>
		/// Decodes the heartbeat for logging only; no reply is sent.
		/// </summary>
		private void OnHeartbeat(Base.DirectBuffer message)
		{
			var heartbeat = new Heartbeat();
			heartbeat.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);
			LoggerHelper.LogDebug(this, "Heartbeat.");
		}

		/// <summary>
		/// Turns a server Message into a News event. One 128-byte buffer is reused for source,
		/// title and text, which is fine because each is turned into a string before the next read
		/// overwrites it. At most 128 bytes of each field are read.
		/// </summary>
		private void OnMessage(Base.DirectBuffer message)
		{
			var sbeMessage = new Message();
			sbeMessage.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			var buffer = new byte[128];

			var length = sbeMessage.GetSource(buffer, 0, buffer.Length);
			var source = buffer.GetString(length);

			length = sbeMessage.GetTitle(buffer, 0, buffer.Length);
			var title = buffer.GetString(length);

			length = sbeMessage.GetText(buffer, 0, buffer.Length);
			var text = buffer.GetString(length);

			var news = new News
			{
				Id = (long)sbeMessage.Id,
				Type = (NewsType)(int)sbeMessage.Type,
				Time = new DateTime((Int64)sbeMessage.Time),
				Source = source,
				Title = title,
				Text = text
			};

			RaiseNews(news);
		}

		/// <summary>
		/// Each entry is keyed as "code-exchange", for example code "ES" and exchange "CME" give
		/// "ES-CME". ProcessSecurity invokes the callback with the stored security. Every security
		/// is added to the result list, but fields are only filled in when isNew is true, so an
		/// existing security keeps its earlier values. Entries are processed even when no search is
		/// waiting for this request id.
		/// </summary>
		private void OnSecurityList(Base.DirectBuffer message)
		{
			var securityList = new SecurityList();
			securityList.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);
			var requestId = securityList.RequestId;
			var list = securityList.NoRelatedSym;

			var securities = new List<Security>();
			var buffer = new byte[64];

			while (list.HasNext)
			{
				var entry = list.Next();
				var code = buffer.GetString(entry.GetCode(buffer, 0));
				var exchange = buffer.GetString(entry.GetExchange(buffer, 0));
				var securityId = $"{code}-{exchange}";

				ProcessSecurity(entry.SecurityId, securityId, entry, (e, isNew, security) =>
				{
					securities.Add(security);
					if (!isNew)
						return;

					var instrument = buffer.GetString(e.GetName(buffer, 0));

					security.Id = entry.SecurityId;
					security.SecurityId = securityId;
					security.Code = code;
					security.Exchange = exchange;
					security.Instrument = instrument;
					security.Type = SbeHelper.ToSecType(e.Type);
					security.TickCost = (decimal)e.TickCost;
					security.TickSize = (decimal)e.TickSize;
					// ulong.MaxValue marks "no expiration" and becomes default(DateTime); any
					// other value is taken as ticks.
					security.Expiration = e.Expiration == ulong.MaxValue ? default(DateTime) : new DateTime((Int64)e.Expiration);
				});
			}

			// Only searches registered by the filter overload have an entry here, so only those
			// raise a result.
			var filter = _searchRequests.TryGetAndRemove(requestId);
			if (filter != null)
				RaiseSearchSecuritiesResult(filter, null, securities);
		}

		/// <summary>
		/// Handled the same way as OnSecurityList, except that new securities also get LotSize from
		/// the entry.
		/// </summary>
		private void OnSecurityList2(Base.DirectBuffer message)
		{
			var securityList = new SecurityList2();
			securityList.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			var requestId = securityList.RequestId;
			var list = securityList.NoRelatedSym;

			var securities = new List<Security>();
			var buffer = new byte[64];

			while (list.HasNext)
			{
				var entry = list.Next();
				var code = buffer.GetString(entry.GetCode(buffer, 0));
				var exchange = buffer.GetString(entry.GetExchange(buffer, 0));
				var securityId = $"{code}-{exchange}";

				ProcessSecurity(entry.SecurityId, securityId, entry, (e, isNew, security) =>
				{
					securities.Add(security);
					if (!isNew)
						return;

					var instrument = buffer.GetString(e.GetName(buffer, 0));

					security.Id = entry.SecurityId;
					security.SecurityId = securityId;
					security.Code = code;
					security.Exchange = exchange;
					security.Instrument = instrument;
					security.Type = SbeHelper.ToSecType(e.Type);
					security.TickCost = (decimal)e.TickCost;
					security.TickSize = (decimal)e.TickSize;
					security.LotSize = (decimal)e.LotSize;
					security.Expiration = e.Expiration == ulong.MaxValue ? default(DateTime) : new DateTime((Int64)e.Expiration);
				});
			}

			var filter = _searchRequests.TryGetAndRemove(requestId);
			if (filter != null)
				RaiseSearchSecuritiesResult(filter, null, securities);
		}

		/// <summary>
		/// Rejected market data requests are only logged at debug level; nothing is raised to
		/// callers.
		/// </summary>
		private void OnMarketDataRequestReject(Base.DirectBuffer message)
		{
			var reject = new MarketDataRequestReject();
			reject.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			var buffer = new byte[Logout.TextLength];
			var text = buffer.GetString(reject.GetText(buffer));
			LoggerHelper.LogDebug(this, "RequestId: {0}, reason: {1}, message: {2}", reject.RequestId, reject.Reason, text);
		}

		/// <summary>
		/// Logs the reject and, if a filter search is waiting on this request id, completes it with
		/// an InvalidOperationException holding the server text and an empty security list.
		/// </summary>
		private void OnSecurityListReject(Base.DirectBuffer message)
		{
			var reject = new SecurityListReject();
			reject.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			var buffer = new byte[Logout.TextLength];
			var text = buffer.GetString(reject.GetText(buffer));
			LoggerHelper.LogWarn(this, "RequestId: {0}, message: {1}", reject.RequestId, text);

			var filter = _searchRequests.TryGetAndRemove(reject.RequestId);
			if (filter != null)
				RaiseSearchSecuritiesResult(filter, new InvalidOperationException(text), new Security[0]);
		}

		/// <summary>
		/// For each account entry, the portfolio is looked up or created by numeric id and account
		/// number, then given that id and the currency, whose number is cast straight to
		/// Currencies.
		/// </summary>
		private void OnAccounts(Base.DirectBuffer message)
		{
			var accounts = new AccountsReport();
			accounts.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);
			LoggerHelper.LogInfo(this, "Request id {0}. List of account:", accounts.RequestId);
			var list = accounts.Entries;
			while (list.HasNext)
			{
				var account = list.Next();
				var buffer = new byte[AccountsReport.AccountLength];
				var accountNumber = buffer.GetString(account.GetAccount(buffer, 0));

				ProcessPortfolio(account.Id, accountNumber, message, (e, p) =>
				{
					p.ObvenoId = account.Id;
					p.Currency = (Currencies)account.Currency;
				});
			}
		}

		/// <summary>
		/// Applies each value the report carries to the matching portfolio property; properties
		/// absent from the report keep their old values. An unknown value type throws
		/// ArgumentOutOfRangeException from inside the callback. Each double is cast to decimal,
		/// which throws OverflowException for NaN or infinity.
		/// </summary>
		private void OnAccount(Base.DirectBuffer message)
		{
			var report = new AccountReport();
			report.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);
			ProcessPortfolio(report.AccountId, message, (e, p) =>
			{
				var entries = report.Entries;
				while (entries.HasNext)
				{
					var entry = entries.Next();
					switch (entry.Type)
					{
						case AccountValueType.Balance:
							p.Balance = (decimal)entry.Value;
							break;
						case AccountValueType.BalancePower:
							p.BalancePower = (decimal)entry.Value;
							break;
						case AccountValueType.BlockedMargin:
							p.BlockedMargin = (decimal)entry.Value;
							break;
						case AccountValueType.Leverage:
							p.Leverage = (decimal)entry.Value;
							break;
						case AccountValueType.OpenedPnl:
							p.OpenPnL = (decimal)entry.Value;
							break;
						case AccountValueType.ClosedPnl:
							p.ClosedPnL = (decimal)entry.Value;
							break;
						case AccountValueType.Commission:
							p.Commission = (decimal)entry.Value;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
			}, false);
		}

		/// <summary>
		/// Collects the reported values into nullable locals so that only those present are passed
		/// to Update. For example, a report with Volume 5 and AvgPrice 100 calls Update(5, 100,
		/// null, null, openVolume: null). The callback returns Update's result to ProcessPosition.
		/// An unknown value type throws.
		/// </summary>
		private void OnPosition(Base.DirectBuffer message)
		{
			var report = new PositionReport();
			report.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			ProcessPosition(report.AccountId, report.SecurityId, message, (e, isNew, manager) =>
			{
				PositionReport.EntriesGroup entry;

				var list = report.Entries;

				decimal? volume = null, avgPrice = null, openedPnl = null, closedPnl = null, openVolume = null;
				while (list.HasNext)
				{
					entry = list.Next();
					switch (entry.Type)
					{
						case PositionValueType.Volume:
							volume = (decimal)entry.Value;
							break;
						case PositionValueType.AvgPrice:
							avgPrice = (decimal)entry.Value;
							break;
						case PositionValueType.OpenedPnl:
							openedPnl = (decimal)entry.Value;
							break;
						case PositionValueType.ClosedPnl:
							closedPnl = (decimal)entry.Value;
							break;
						case PositionValueType.OpenVolume:
							openVolume = (decimal)entry.Value;
							break;
						default:
							throw new ArgumentOutOfRangeException(nameof(entry.Type), entry.Type, null);
					}
				}

				return manager.Update(volume, avgPrice, openedPnl, closedPnl, openVolume: openVolume);
			});
		}

		/// <summary>
		/// Builds the full list of book levels for ProcessMarketDepths. Every level takes the
		/// message's single TransactTime, and ulong.MaxValue becomes default(DateTime). Only BID
		/// and OFFER entries are accepted; any other entry type throws and aborts the whole list.
		/// </summary>
		private void OnMarketDepthSnapshot(Base.DirectBuffer message)
		{
			var refresh = new MarketDataSnapshotFullRefresh();
			refresh.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			ProcessMarketDepths(refresh.SecurityId, e =>
			{
				var depths = new List<MarketDepth>();
				var list = refresh.Entries;
				var time = refresh.TransactTime == ulong.MaxValue ? default(DateTime) : new DateTime((Int64)refresh.TransactTime);
				while (list.HasNext)
				{
					var entry = list.Next();
					var depth = new MarketDepth
					{
						Security = e,
						Time = time,
						Price = (decimal)entry.Price,
						Volume = (decimal)entry.Volume,
						ECN = ((EcnId)entry.Ecn).ToEcn()
					};

					switch (entry.EntryType)
					{
						case MDEntryType.BID:
							depth.Type = MarketDataType.Bid;
							break;
						case MDEntryType.OFFER:
							depth.Type = MarketDataType.Ask;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					depths.Add(depth);
				}

				return depths;
			});
		}

		/// <summary>
		/// Decodes incremental book changes into exactly the same MarketDepth list as the snapshot
		/// handler and passes them to ProcessMarketDepths.
		/// </summary>
		private void OnMarketDepthRefresh(Base.DirectBuffer message)
		{
			var refresh = new MarketDataIncrementalRefresh();
			refresh.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			ProcessMarketDepths(refresh.SecurityId, e =>
			{
				var depths = new List<MarketDepth>();
				var list = refresh.Entries;
				var time = refresh.TransactTime == ulong.MaxValue ? default(DateTime) : new DateTime((Int64)refresh.TransactTime);
				while (list.HasNext)
				{
					var entry = list.Next();

					var depth = new MarketDepth
					{
						Security = e,
						Time = time,
						Price = (decimal)entry.Price,
						Volume = (decimal)entry.Volume,
						ECN = ((EcnId)entry.Ecn).ToEcn()
					};

					switch (entry.EntryType)
					{
						case MDEntryType.BID:
							depth.Type = MarketDataType.Bid;
							break;
						case MDEntryType.OFFER:
							depth.Type = MarketDataType.Ask;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					depths.Add(depth);
				}

				return depths;

			});
		}

		/// <summary>
		/// One update that is either a best bid, a best ask or a trade. Trades go to ProcessTick
		/// with open interest 0, and the wire side is cast numerically to TradeDirection. Any other
		/// entry type throws.
		/// </summary>
		private void OnTradesAndBidAsk(Base.DirectBuffer message)
		{
			var refresh = new MarketDataIncrementalRefreshSingle();
			refresh.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			var time = refresh.TransactTime == ulong.MaxValue ? default(DateTime) : new DateTime((Int64)refresh.TransactTime);
			var ecn = ((EcnId)refresh.Ecn).ToEcn();
			var type = refresh.EntryType;
			var price = (decimal)refresh.Price;

			switch (type)
			{
				case MDEntryType.BID:
					ProcessBestBidAsk(refresh.SecurityId, time, MarketDataType.Bid, price, (decimal)refresh.Volume, ecn);
					break;
				case MDEntryType.OFFER:
					ProcessBestBidAsk(refresh.SecurityId, time, MarketDataType.Ask, price, (decimal)refresh.Volume, ecn);
					break;
				case MDEntryType.TRADE:
					ProcessTick(refresh.SecurityId, refresh.TradeId, time, (TradeDirection)refresh.Side, price, (decimal)refresh.Volume, ecn, 0m);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// An open-interest tick. Unlike the other feeds, the time is converted without an
		/// ulong.MaxValue check. The route is passed as an empty string.
		/// </summary>
		private void OnOILevel(Base.DirectBuffer message)
		{
			var refresh = new MarketDataOIIncrementalRefreshSingle();
			refresh.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			var time = new DateTime((Int64)refresh.TransactTime);
			var side = refresh.Side;
			var price = (decimal)refresh.Price;
			var volume = (decimal)refresh.Volume;
			var openInterest = (decimal)refresh.OpenInterest;

			ProcessTick(refresh.SecurityId, refresh.TradeId, time, (TradeDirection)side, price, volume, string.Empty, openInterest);
		}

		/// <summary>
		/// Finds or creates the order by account, security and ExtId, then copies the report into
		/// it. Side, type and state are cast numerically, so the wire enums and the local enums
		/// must share values. The OCO group and comment are read through a reused 128-byte buffer,
		/// at most 128 bytes each.
		/// </summary>
		private void OnOrderReport(Base.DirectBuffer message)
		{
			var report = new OrderReport();
			report.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			ProcessOrder(report.AccountId, report.SecurityId, report.ExtId, message, (e, isNew, o) =>
			{
				o.Time = new DateTime((Int64)report.Time);
				o.Id = report.OrderId.ToInvariantString();
				o.Direction = (OrderDirections)report.Side;
				o.Type = (OrderTypes)report.OrdType;
				o.Price = (decimal)report.Price;
				o.TriggerPrice = (decimal)report.StopPx;
				o.QuantityToFill = (decimal)report.OrderQty;
				o.Unfilled = (decimal)report.LeavesQty;
				o.State = (OrderStates)report.State;
				o.Route = ((EcnId)report.Ecn).ToEcn();

				var buffer = new byte[128];
				var length = report.GetOCOGroup(buffer, 0, buffer.Length);
				o.OCOGroup = buffer.GetString(length);

				length = report.GetComment(buffer, 0, buffer.Length);
				o.Comment = buffer.GetString(length);
			});
		}

		/// <summary>
		/// A short update matched only by ExtId; it changes the server order id, the unfilled
		/// quantity and the state, and leaves every other order field alone.
		/// </summary>
		private void OnOrderRefresh(Base.DirectBuffer message)
		{
			var refresh = new OrderRefresh();
			refresh.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);
			ProcessOrder(refresh.ExtId, message, (e, o) =>
			{
				o.Id = refresh.OrderId.ToInvariantString();
				o.Unfilled = (decimal)refresh.LeavesQty;
				o.State = (OrderStates)refresh.State;
			});
		}

		/// <summary>
		/// Passes the reject text, at most 128 bytes, to ProcessOrderError for the order with this
		/// ExtId.
		/// </summary>
		private void OnOrderReject(Base.DirectBuffer message)
		{
			var reject = new OrderReject();
			reject.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			var buffer = new byte[128];
			var length = reject.GetText(buffer, 0, buffer.Length);
			var text = buffer.GetString(length);

			ProcessOrderError(reject.ExtId, text);
		}

		/// <summary>
		/// Fills a fill for the order with this ExtId, keyed by the trade id as a string.
		/// </summary>
		private void OnTradeReport(Base.DirectBuffer message)
		{
			var report = new TradeReport();
			report.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			ProcessMyTrade(report.ExtId, report.TradeId.ToInvariantString(), message, (e, t) =>
			{
				t.Time = new DateTime((Int64)report.Time);
				t.Price = (decimal)report.Price;
				t.Volume = (decimal)report.Volume;
				t.Route = ((EcnId)report.Ecn).ToEcn();

				// NaN marks a missing commission; skipping it keeps the previous value and avoids
				// the OverflowException a NaN-to-decimal cast would throw.
				if (!double.IsNaN(report.Commission))
					t.Commission = (decimal)report.Commission;
			});
		}

		/// <summary>
		/// The task is removed before the portfolio is processed. It can be null when the reset was
		/// not requested through this connector's ResetPortfolio.
		/// </summary>
		private void OnResetAccountResponse(Base.DirectBuffer message)
		{
			var response = new ResetAccountResponse();
			response.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			var tcs = _resetAccounts.TryGetAndRemove(response.RequestId);

			ProcessPortfolio(response.AccountId, message, (e, p) =>
			{
				// On success the commission is zeroed, the portfolio's data is cleared, the event
				// fires and any waiting task completes. This happens even with no waiting task. A
				// failure is only logged and reported when a task is waiting.
				if (response.IsSuccess == BooleanType.TRUE)
				{
					p.Commission = 0;
					ClearDataForPortfolio(p);

					LoggerHelper.LogInfo(this, "Portfolio {0} is reset.", p.AccountID);

					PortfolioReseted?.Invoke(p);
					tcs?.SetResult(null);
				}
				else if (tcs != null)
				{
					var buffer = new byte[ResetAccountResponse.TextLength];
					var length = response.GetText(buffer);
					var error = buffer.GetString(length);
					LoggerHelper.LogError(this, "Rejected reset for portfolio {0}, request id: {1}, message: {2}", p.AccountID, response.RequestId, error);
					tcs.SetException(new Exception(error));
				}
			}, false);
		}

		/// <summary>
		/// Messages without a time are stamped with the local UTC time at which they are handled.
		/// </summary>
		private void OnBestBidMessage(Base.DirectBuffer message)
		{
			var update = new BestBidMessage();
			update.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			ProcessBestBidAsk(update.SecurityId, DateTime.UtcNow, MarketDataType.Bid, (decimal)update.Price, (decimal)update.Volume, string.Empty);
		}

		private void OnBestAskMessage(Base.DirectBuffer message)
		{
			var update = new BestAskMessage();
			update.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			ProcessBestBidAsk(update.SecurityId, DateTime.UtcNow, MarketDataType.Ask, (decimal)update.Price, (decimal)update.Volume, string.Empty);
		}

		/// <summary>
		/// Uses the server's time, read as DateTime ticks.
		/// </summary>
		private void OnBestBidWithTimeMessage(Base.DirectBuffer message)
		{
			var update = new BestBidWithTimeMessage();
			update.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			ProcessBestBidAsk(update.SecurityId, new DateTime((Int64)update.Time), MarketDataType.Bid, (decimal)update.Price, (decimal)update.Volume, string.Empty);
		}

		private void OnBestAskWithTimeMessage(Base.DirectBuffer message)
		{
			var update = new BestAskWithTimeMessage();
			update.WrapForDecode(message, SbeHelper.HEADER_LENGTH, _header.BlockLength, _header.Version);

			ProcessBestBidAsk(update.SecurityId, new DateTime((Int64)update.Time), MarketDataType.Ask, (decimal)update.Price, (decimal)update.Volume, string.Empty);
		}

		/// <summary>
		/// The filter is registered before sending so that a fast reply always finds it. Code and
		/// exchange are copied into fixed-width fields.
		/// </summary>
		protected override void OnSearchSecurities(SecurityFilter filter)
		{
			var requestId = IdGenerator.GetUint();
			_searchRequests.Add(requestId, filter);

			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + SecurityListRequest.BLOCK_LENGTH);

			var request = new SecurityListRequest();
			request.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			request.RequestId = requestId;
			request.SetCode(filter.Code.ToBytes(SecurityListRequest.CodeLength));
			request.SetExchange(filter.Exchange.ToBytes(SecurityListRequest.ExchangeLength));

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = SecurityListRequest.BLOCK_LENGTH;
			header.TemplateId = SecurityListRequest.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)request.Size;

			_session.Send(buffer);
		}

		/// <summary>
		/// Asks by numeric security id. The request id is not registered, so the reply updates
		/// securities through ProcessSecurity but raises no search result.
		/// </summary>
		protected override void OnSearchSecurities(long securityId)
		{
			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + SecurityListRequest.BLOCK_LENGTH);

			var request = new SecurityListRequest();
			request.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			request.RequestId = IdGenerator.GetUint();
			request.SecurityId = securityId;

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = SecurityListRequest.BLOCK_LENGTH;
			header.TemplateId = SecurityListRequest.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)request.Size;

			_session.Send(buffer);
		}

		protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
		{
			SendMarketDataRequest(security, subscriptionTypes, true);
		}

		protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
		{
			SendMarketDataRequest(security, subscriptionTypes, false);
		}

		/// <summary>
		/// Shared by subscribe and unsubscribe, which differ only in IsSubscribe. Casting the
		/// subscription flags to byte keeps only their low 8 bits, which must match
		/// MDSubscriptionType's layout.
		/// </summary>
		private void SendMarketDataRequest(Security security, SubscriptionType subscriptionTypes, bool isSubscribed)
		{
			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + MarketDataRequest.BLOCK_LENGTH);

			var request = new MarketDataRequest();
			request.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			request.RequestId = IdGenerator.GetUint();
			request.SecurityId = security.Id;
			request.IsSubscribe = isSubscribed ? BooleanType.TRUE : BooleanType.FALSE;
			request.SubscriptionType = (MDSubscriptionType)(byte)subscriptionTypes;

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = MarketDataRequest.BLOCK_LENGTH;
			header.TemplateId = MarketDataRequest.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)request.Size;

			_session.Send(buffer);
		}

		/// <summary>
		/// Bonds, except those on the listed exchanges, can be routed to every EcnId name. The
		/// other listed types and those exchanges return no routes, and any other security type
		/// throws.
		/// </summary>
		protected override IEnumerable<string> OnGetRoutes(Security security)
		{
			switch (security.Type)
			{
				case SecType.Index:
				case SecType.Stock:
				case SecType.Option:
				case SecType.Future:
				case SecType.Currency:
					return Enumerable.Empty<string>();
				case SecType.Bond:
					var exchange = security.Exchange;
					if (exchange == "ICE US" || exchange == "CBOT" || exchange == "SGX" || exchange == "CME" || exchange == "CME_FX")
						return Enumerable.Empty<string>();

					var names = Enum.GetNames(typeof(EcnId));
					return names;
				default:
					throw new ArgumentOutOfRangeException(nameof(security.Type), security.Type, null);
			}
		}

		/// <summary>
		/// The buffer is sized from the fixed block plus both variable-length fields and their
		/// length prefixes.
		/// </summary>
		protected override void OnRegisterOrder(Order order)
		{
			var ocoGroup = order.OCOGroup.ToBytes();
			var comment = order.Comment.ToBytes();

			// For example, a 5-byte OCO group and an empty comment give BLOCK_LENGTH + 5 + 0 + 2 *
			// DecodeLength bytes after the header.
			var length = NewOrder.BLOCK_LENGTH + ocoGroup.Length + comment.Length +
				2 * NewOrder.GroupSizeEncoding.DecodeLength; //2 - количество частей sbe (ocogroup, comment)
			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + length);

			var newOrder = new NewOrder();
			newOrder.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			newOrder.SecurityId = order.Security.Id;
			// The portfolio's numeric account id is narrowed to int to fit the wire field.
			newOrder.AccountId = (int)order.Portfolio.ObvenoId;
			newOrder.ExtId = order.ExtId;
			newOrder.Side = (Side)(byte)order.Direction;
			newOrder.OrdType = (OrdType)(byte)order.Type;
			newOrder.Price = (double)order.Price;
			newOrder.StopPx = (double)order.TriggerPrice;
			newOrder.OrderQty = (double)order.QuantityToFill;
			newOrder.Ecn = (byte)order.Route.ToEcn();
			newOrder.TimeInForce = order.GetTimeInForce();
			// SBE variable-length fields are written one after another, so the OCO group must be
			// set before the comment.
			newOrder.SetOCOGroup(ocoGroup, 0, ocoGroup.Length);
			newOrder.SetComment(comment, 0, comment.Length);

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = NewOrder.BLOCK_LENGTH;
			header.TemplateId = NewOrder.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)newOrder.Size;

			_session.Send(buffer);
		}

		/// <summary>
		/// Sends a cancel-replace. The new order supplies most fields, while the old order supplies
		/// OldExtId, OldOrderId and TimeInForce. An order id that does not parse as a 64-bit
		/// integer is sent as 0.
		/// </summary>
		protected override void OnModifyOrder(Order order, Order neworder)
		{
			var ocoGroup = neworder.OCOGroup.ToBytes();
			var comment = neworder.Comment.ToBytes();

			var length = OrderCancelReplaceRequest.BLOCK_LENGTH + ocoGroup.Length + comment.Length +
				2 * OrderCancelReplaceRequest.GroupSizeEncoding.DecodeLength;
			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + length);

			var change = new OrderCancelReplaceRequest();
			change.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			change.SecurityId = neworder.Security.Id;
			change.AccountId = (int)neworder.Portfolio.ObvenoId;
			change.ExtId = neworder.ExtId;
			change.OldExtId = order.ExtId;
			change.OldOrderId = order.Id.ToInt64Invariant() ?? 0;
			change.Side = (Side)(byte)neworder.Direction;
			change.OrdType = (OrdType)(byte)neworder.Type;
			change.Price = (double)neworder.Price;
			change.StopPx = (double)neworder.TriggerPrice;
			change.OrderQty = (double)neworder.QuantityToFill;
			change.Ecn = (byte)neworder.Route.ToEcn();
			change.TimeInForce = order.GetTimeInForce();
			change.SetOCOGroup(ocoGroup, 0, ocoGroup.Length);
			change.SetComment(comment, 0, comment.Length);

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = OrderCancelReplaceRequest.BLOCK_LENGTH;
			header.TemplateId = OrderCancelReplaceRequest.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)change.Size;

			_session.Send(buffer);
		}

		/// <summary>
		/// Cancels by security, account, ExtId and server order id taken from the order; an id that
		/// does not parse is sent as 0.
		/// </summary>
		protected override void OnCancelOrder(Order order, long extId)
		{
			var buffer = new Base.DirectBuffer(SbeHelper.HEADER_LENGTH + OrderCancelRequest.BLOCK_LENGTH);

			var newOrderCancelRequest = new OrderCancelRequest();
			newOrderCancelRequest.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			newOrderCancelRequest.SecurityId = order.Security.Id;
			newOrderCancelRequest.AccountId = (int)order.Portfolio.ObvenoId;
			newOrderCancelRequest.ExtId = order.ExtId;
			newOrderCancelRequest.OrderId = order.Id.ToInt64Invariant() ?? 0;
			newOrderCancelRequest.OrdType = (OrdType)(byte)order.Type;

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = OrderCancelRequest.BLOCK_LENGTH;
			header.TemplateId = OrderCancelRequest.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)newOrderCancelRequest.Size;

			_session.Send(buffer);
		}

		/// <summary>
		/// Raised from OnResetAccountResponse after a successful reset, once the portfolio's data
		/// has been cleared.
		/// </summary>
		public event Action<Portfolio> PortfolioReseted;

		/// <summary>
		/// The returned task completes when a ResetAccountResponse with this request id arrives. It
		/// faults with the server text on rejection and stays pending until then. The task is
		/// registered before the request is sent, so the reply can always find it. The request asks
		/// for a balance of 100000.
		/// </summary>
		public Task ResetPortfolio(Portfolio portfolio)
		{
			if (portfolio == null)
				throw new ArgumentNullException(nameof(portfolio));

			var tcs = new TaskCompletionSource<object>();
			var requestId = IdGenerator.GetUint();
			LoggerHelper.LogInfo(this, "Requesting reset for portfolio {0}, requestId is {1}", portfolio, requestId);
			_resetAccounts.Add(requestId, tcs);

			var buffer = new Base.DirectBuffer(ResetAccountRequest.BLOCK_LENGTH + SbeHelper.HEADER_LENGTH);

			var request = new ResetAccountRequest();
			request.WrapForEncode(buffer, SbeHelper.HEADER_LENGTH);
			request.RequestId = requestId;
			request.AccountId = (int)portfolio.ObvenoId;
			request.Balance = 100000;

			var header = new MessageHeader();
			header.Wrap(buffer, 0, 0);
			header.BlockLength = ResetAccountRequest.BLOCK_LENGTH;
			header.TemplateId = ResetAccountRequest.TEMPLATE_ID;
			header.SchemaId = SbeHelper.SCHEMAL_ID;
			header.Version = SbeHelper.VERSION;
			header.TotalLength = (ushort)request.Size;

			_session.Send(buffer);

			return tcs.Task;
		}

		/// <summary>
		/// Session callback; the buffer is only queued here, and decoding happens later in
		/// OnProcess.
		/// </summary>
		private void OnReceive(SbeSession session, Base.DirectBuffer message)
		{
			Enqueue(message);
		}
	}
}
