/*
 * Connects to a quote client running on this machine or another host over several TCP text
 * channels, and turns the lines it sends into market data for the base connector. OnConnect makes
 * sure the client process is running, opens the admin channel and arms a timeout. The admin reply
 * starts the lookup channel, and the end of its market list starts the Level1 and depth channels
 * and completes the connection. Socket callbacks only enqueue a RawIqFeedMessage; OnProcess later
 * dispatches each message by type. The shared _sessions map decides when a disconnect is reported,
 * and order methods throw NotSupportedException.
 */
using OBVENO.DataFeedsCore;

using Microsoft.Win32;

using BRARIVIA.Attributes;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Network.Sessions;
using Utils.Common.Network.Sessions.Sockets;

namespace BRARIVIA.IQFeed
{
	public partial class IQFeedConnector : BaseConnector<IqFeedMessage, string, string>
	{
		/// <summary>
		/// Market list from the lookup channel: the first field of each line maps to its second and
		/// third fields. It is cleared on each connect and passed whole to OnMarketsList
		/// subscribers and to Level1 parsing.
		/// </summary>
		private readonly SyncDictionary<string, (string, string)> _markets = new SyncDictionary<string, (string, string)>();
		/// <summary>
		/// Subscribed feeds, keyed by the string built in TryGetInstrument. Level1 and depth lines
		/// are routed to a feed by their second field. Nothing here removes entries.
		/// </summary>
		private readonly SyncDictionary<string, SecurityDataFeed> _instruments = new SyncDictionary<string, SecurityDataFeed>();
		/// <summary>
		/// Open sockets by channel. Each session adds itself before opening and removes itself on
		/// close, and the close of the last one queues the Disconnected message.
		/// </summary>
		private readonly SyncDictionary<ChannelKind, INetworkSession> _sessions = new SyncDictionary<ChannelKind, INetworkSession>();

		/// <summary>
		/// Maps a contract root, mostly stored with an "L:" prefix, to the string that
		/// TryGetInstrument builds the instrument from. Nothing here writes to it after
		/// construction.
		/// </summary>
		private readonly Dictionary<string, string> _ibContracts = new Dictionary<string, string>
		{
			{ "L:ACC", @"ZAM.CHA" },
			{ "L:ACN", @"ZAM.CHA" },
			{ "L:ADB", @"MOEX.CHA" },
			{ "L:AFK", @"MOEX.CHA" },
			{ "L:AFKS", @"MOEX.CHA" },
			{ "L:AFLT", @"MOEX.CHA" },
			{ "L:AGF", @"ZAM.CHA" },
			{ "L:AKG", @"ZAM.CHA" },
			{ "L:AKR", @"MOEX.CHA" },
			{ "L:AKRN", @"MOEX.CHA" },
			{ "L:AKX", @"ZAM.CHA" },
			{ "L:ALB", @"ZAM.CHA" },
			{ "L:ALD", @"ZAM.CHA" },
			{ "N2K", @"ZAM.CHA" },
			{ "L:ALM", @"ZAM.CHA" },
			{ "L:ALR", @"MOEX.CHA" },
			{ "L:ALU", @"MOEX.CHA" },
			{ "L:ALV", @"ZAM.CHA" },
			{ "L:AMA", @"ZAM.CHA" },
			{ "L:ANH", @"ZAM.CHA" },
			{ "L:ANV", @"MOEX.CHA" },
			{ "L:APA", @"ZAM.CHA" },
			{ "L:APT", @"ZAM.CHA" },
			{ "L:AQU", @"ZAM.CHA" },
			{ "L:ARI", @"ZAM.CHA" },
			{ "L:ARS", @"ZAM.CHA" },
			{ "L:ASG", @"ZAM.CHA" },
			{ "L:ASR", @"MOEX.CHA" },
			{ "L:ATM", @"ZAM.CHA" },
			{ "L:ATO", @"ZAM.CHA" },
			{ "L:AWK", @"ZAM.CHA" },
			{ "L:AXI", @"ZAM.CHA" },
			{ "L:BAS", @"ZAM.CHA" },
			{ "L:BBI", @"ZAM.CHA" },
			{ "L:BBP", @"ZAM.CHA" },
			{ "L:BCK", @"ZAM.CHA" },
			{ "L:BLL", @"ZAM.CHA" },
			{ "L:BND", @"ZAM.CHA" },
			{ "L:BS6", @"ZAM.CHA" },
			{ "L:BSR", @"WB.CME" },
			{ "L:CBD", @"ZAM.CHA" },
			{ "L:CAH", @"ZAM.CHA" },
			{ "L:CDM", @"ZAM.CHA" },
			{ "L:CDY", @"ZAM.CHA" },
			{ "L:CFX", @"CF.CMX" },
			{ "L:CHG", @"MOEX.CHA" },
			{ "L:CHI", @"ZAM.CHA" },
			{ "L:CHM", @"MOEX.CHA" },
			{ "L:CHV", @"ZAM.CHA" },
			{ "L:CIM", @"ZAM.CHA" },
			{ "L:CIP", @"ZAM.CHA" },
			{ "L:CLF", @"MOEX.CHA" },
			{ "L:CNT", @"ZAM.CHA" },
			{ "L:CNV", @"ZAM.CHA" },
			{ "L:CN", @"VIX.CFE" },
			{ "L:COH", @"ZAM.CHA" },
			{ "L:CPB", @"ZAM.CHA" },
			{ "L:CPI", @"ZAM.CHA" },
			{ "L:CUK", @"ZAM.CHA" },
			{ "L:CVG", @"ZAM.CHA" },
			{ "L:DAR", @"ZAM.CHA" },
			{ "L:DBK", @"ZAM.CHA" },
			{ "L:DC", @"ZAM.CHA" },
			{ "L:DCT", @"ZAM.CHA" },
			{ "L:DD", @"ZAM.CHA" },
			{ "L:DDY", @"ZAM.CHA" },
			{ "L:DEC", @"ZAM.CHA" },
			{ "L:DEF", @"ZAM.CHA" },
			{ "L:DEL", @"ZAM.CHA" },
			{ "L:DGI", @"ZAM.CHA" },
			{ "L:DIA", @"MOEX.CHA" },
			{ "L:DPP", @"ZAM.CHA" },
			{ "L:DPW", @"ZAM.CHA" },
			{ "L:DSM", @"ZAM.CHA" },
			{ "L:DTE", @"ZAM.CHA" },
			{ "L:DUR", @"ZAM.CHA" },
			{ "L:DV1", @"PLM.CME" },
			{ "L:DWD", @"ZAM.CHA" },
			{ "L:EDU", @"ZAM.CHA" },
			{ "L:ENL", @"ZAM.CHA" },
			{ "L:ENR", @"ZAM.CHA" },
			{ "L:ENS", @"MOEX.CHA" },
			{ "L:EON", @"ZAM.CHA" },
			{ "L:EQMX", @"MOEX.CHA" },
			{ "L:ETG", @"ZAM.CHA" },
		};

		/// <summary>
		/// _connecting is true from OnConnect until the market list ends, and _disconnecting from
		/// OnDisconnect until the Disconnected message is handled. Together they set the flag that
		/// OnMessageDisonnected passes to OnDisconnected.
		/// </summary>
		private bool _connecting;
		private bool _disconnecting;
		/// <summary>
		/// Only the value "localhost" makes StartMarketDataConnection launch or verify the client
		/// process; any other host skips that step.
		/// </summary>
		private string _hostIp = "localhost";
		private string _connectPath;
		private string _connectLogin;
		private string _connectPass;
		private string _version = "3.2.0.0";
		private TimeSpan _connectionTimeout = TimeSpan.FromMinutes(1);
		/// <summary>
		/// Set by the first admin line that names the client, so later admin lines don't start the
		/// lookup channel again.
		/// </summary>
		private bool _connected;
		/// <summary>
		/// Cancelling this token stops a pending timeout. Each OnConnect cancels the previous token
		/// so that an older timer can't fail a newer attempt.
		/// </summary>
		private CancellationTokenSource _connectionTimeoutCts;

		public IQFeedConnector()
		{
		}

		public override bool IsSupportedServerOCO => false;

		public override bool IsSupportedStopOrders => false;

		public override bool IsSupportedTradingFunctions => false;

		public override bool IsSupportedRussianMarket => false;

		public override bool IsSupportedAmericanFutures => true;

		public override bool IsSupportedAmericanStocks => true;

		#region [Публичные данные]

		public string IQClientIp
		{
			get => _hostIp;
			set => _hostIp = value;
		}

		public string IQConnectPath
		{
			get => _connectPath;
			set => _connectPath = value;
		}

		public string IQConnectLogin
		{
			get => _connectLogin;
			set
			{
				_connectLogin = value;
				// The logger name follows the login, so each connector's log lines carry its own
				// login.
				LoggerName = @"IQFeedConnector:" + value;
			}
		}

		public string IQConnectPassword
		{
			get => _connectPass;
			set => _connectPass = value;
		}

		public string Version
		{
			get => _version;
			set => _version = value;
		}

		/// <summary>
		/// How long the handshake may take after the admin socket opens; OnConnectionTimeout checks
		/// it.
		/// </summary>
		public TimeSpan ConnectionTimeout
		{
			get => _connectionTimeout;
			set => _connectionTimeout = value;
		}

		#endregion [Публичные данные]

		#region [Публичные события]

		/// <summary>
		/// Raised once per completed handshake on the message-processing path, and receives the
		/// live _markets dictionary itself.
		/// </summary>
		public event Action<SyncDictionary<string, (string, string)>> OnMarketsList;

		#endregion [Публичные события]

		protected override void OnConnect()
		{
			_connecting = true;
			_disconnecting = false;
			_connected = false;
			_markets.Clear();
			// The lambda below captures the local timeoutCts, so it waits on this attempt's token
			// even if a later OnConnect replaces the field.
			_connectionTimeoutCts?.Cancel();
			var timeoutCts = _connectionTimeoutCts = new CancellationTokenSource();
			base.OnConnect();

			// On failure StartMarketDataConnection has already called FatalConnection, so nothing
			// more is needed here.
			if (!StartMarketDataConnection()) return;

			LoggerHelper.LogInfo(this, @"Connection sent");
			// Admin data goes through the queue as Connected messages. The timeout starts only
			// when the socket opens, so time spent launching the client is not counted.
			StartNetworkSession(ChannelKind.AdminSocket, data => Enqueue(IqFeedMessageTypes.Connected, data.ToArray()), _ =>
			{
				// A cancelled delay still runs the continuation, which returns early because the
				// task is cancelled.
				Task.Delay(ConnectionTimeout, timeoutCts.Token).ContinueWith(OnConnectionTimeout).ObserveException();
			});
		}

		protected override void OnDisconnect()
		{
			_connecting = false;
			_disconnecting = true;
			// Cancelling first keeps the timeout from raising a fatal error while the sessions
			// close.
			_connectionTimeoutCts?.Cancel();
			StopSessions();
		}

		/// <summary>
		/// Returns true when data can be read. For localhost it needs a path, login and password.
		/// It reuses a running client launched from IQConnectPath if its admin port answers;
		/// otherwise it kills that client, starts a new one and polls the port.
		/// </summary>
		private bool StartMarketDataConnection()
		{
			if (_hostIp != "localhost") return true;

			if (IQConnectPath.IsNullOrWhiteSpace())
			{
				FatalConnection("Не указан путь для файла запуска клиента");
				return false;
			}

			if (IQConnectLogin.IsNullOrWhiteSpace() || IQConnectPassword.IsNullOrWhiteSpace())
			{
				FatalConnection("Логин или пароль подключения не указан");
				return false;
			}

			// Only processes whose main module file matches IQConnectPath count; others with the
			// same name are ignored.
			var process = Process.GetProcessesByName("iqconnect").FirstOrDefault(CheckQuote);
			if (process != null)
			{
				LoggerHelper.LogInfo(this, "Found iqconnect process");
				if (CheckConnection()) return true;

				LoggerHelper.LogWarn(this, "Wrong iq connection");
				process.Kill();
			}

			LoggerHelper.LogInfo(this, "Starting iqconnect process");

			var args = new[]
			{
				"-product", "YOUR_PRODUCT_ID",
				"-version", Version ?? string.Empty,
				"-login", IQConnectLogin,
				"-password", IQConnectPassword,
				"-autoconnect"
			};
			Process.Start(IQConnectPath, args);

			// Three tries two seconds apart: i takes the values 2, 1 and 0, so there are six
			// seconds of sleep, plus up to 20 seconds of waiting inside each check.
			var i = 3;
			while (--i >= 0)
			{
				Thread.Sleep(2000);

				if (CheckConnection())
				{
					LoggerHelper.LogInfo(this, "Check iqconnect process connection");
					return true;
				}
			}

			FatalConnection("Процесс iqconnect запущен, но ошибка подключения");
			return false;
		}

		/// <summary>
		/// Picks the client started from the configured path by comparing the main module's file
		/// name with IQConnectPath through CompareInvariant.
		/// </summary>
		private bool CheckQuote(Process process)
		{
			ProcessModule module;
			// Reading MainModule of a process without access rights throws; such a process is skipped.
			try
			{
				module = process.MainModule;
			}
			catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
			{
				return false;
			}

			if (module == null)
				return false;

			return module.FileName.CompareInvariant(IQConnectPath);
		}

		/// <summary>
		/// Opens a short-lived socket to the admin port and waits up to 20 seconds for it to open
		/// or report an error. The socket is closed in every case, and the result is false only if
		/// Wait throws.
		/// </summary>
		private bool CheckConnection()
		{
			var syncRoot = new SyncRoot();
			var lookupSession = new SocketSession(GetEndpoint(ChannelKind.AdminSocket), new SeparatorFormatter(new byte[] { 0x0a }));

			lookupSession.Opened += () =>
			{
				LoggerHelper.LogDebug(this, "Lookup session opened");
				syncRoot.Pulse(null);
			};

			lookupSession.Closed += () => LoggerHelper.LogDebug(this, "Lookup session closed");

			lookupSession.Error += ex =>
			{
				LoggerHelper.LogDebug(this, "Lookup session error: {0}", ex.Message);
				syncRoot.Pulse(ex);
			};

			lookupSession.Open();

			try
			{
				syncRoot.Wait(TimeSpan.FromSeconds(20));
				return true;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "Failed to establish connection to the quote program: {0}", ex.Message);
				return false;
			}
			finally
			{
				lookupSession.Close();
			}
		}

		/// <summary>
		/// The port comes from the current user's Startup registry key, with fixed defaults when
		/// the key or value is missing. For an unlisted channel the empty string makes
		/// Convert.ToInt32 throw a FormatException. When a host name is resolved, IPv4 addresses
		/// sort first because false orders before true.
		/// </summary>
		private IPEndPoint GetEndpoint(ChannelKind session)
		{
			var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\DTN\IQFeed\Startup");

			var port = Convert.ToInt32(session switch
			{
				ChannelKind.AdminSocket => registryKey?.GetValue("AdminPort", "9300").ToString() ?? "9300",
				ChannelKind.LookupData => registryKey?.GetValue("LookupPort", "9100").ToString() ?? "9100",
				ChannelKind.HistoricalData => registryKey?.GetValue("HistoryPort", "9200").ToString() ?? "9200",
				ChannelKind.Level1Data => registryKey?.GetValue("Level1Port", "5009").ToString() ?? "5009",
				ChannelKind.Level2Data => registryKey?.GetValue("Level2Port", "9200").ToString() ?? "9200",
				_ => string.Empty
			});

			// IQClientIp may be a literal IP address or a host name such as the default "localhost".
			return new IPEndPoint(IPAddress.TryParse(IQClientIp, out var address)
				? address
				: Dns.GetHostAddresses(IQClientIp).OrderBy(a => a.AddressFamily != AddressFamily.InterNetwork).First(), port);
		}

		/// <summary>
		/// Creates a socket for one channel that frames data at each 0x0a byte, registers it in
		/// _sessions and opens it. onOpened sends the channel's start commands, and onNewData
		/// receives each framed chunk.
		/// </summary>
		private void StartNetworkSession(ChannelKind session, Action<ReadOnlyMemory<byte>> onNewData, Action<INetworkSession> onOpened)
		{
			var endpoint = GetEndpoint(session);
			var networkSession = new SocketSession(endpoint, new SeparatorFormatter(new byte[] { 0x0a }));
			// Set by the Error handler, so a Lookup or Admin session that closes after an error is
			// handled like any other channel.
			var closeCaption = false;

			networkSession.Opened += () =>
			{
				LoggerHelper.LogInfo(this, $"{session} session opened");
				onOpened(networkSession);
			};

			networkSession.Closed += () =>
			{
				LoggerHelper.LogInfo(this, $"{session} session closed");
				// True only when this session was still registered and was the last one; a second
				// close of a session already removed gives false.
				var sessionEmpty = _sessions.Sync(s =>
				{
					if (!s.Remove(session)) return false;
					return s.Count == 0;
				});

				// Lookup and Admin sessions are closed on purpose during the handshake
				// (StopSession after login and after the market list). Unless an error set
				// closeCaption or a disconnect was requested, their close must not count as a disconnect.
				if (!closeCaption && !_disconnecting && session is ChannelKind.LookupData or ChannelKind.AdminSocket)
					return;

				// When the last session is gone, the disconnect is reported through the queue.
				// Otherwise the rest are closed, and the last of those closes queues Disconnected.
				if (sessionEmpty)
				{
					Enqueue(IqFeedMessageTypes.Disconnected, null);
					return;
				}

				StopSessions();
			};

			networkSession.Error += ex =>
			{
				LoggerHelper.LogError(this, $"{session} error", ex, true);
				closeCaption = true;
				RaiseError(ex);
			};

			networkSession.NewData += onNewData;

			// Added before Open, so a quick Closed callback finds the entry to remove.
			_sessions.Add(session, networkSession);
			networkSession.Open();
		}

		private void StopSessions()
		{
			StopSession(ChannelKind.AdminSocket);
			StopSession(ChannelKind.LookupData);
			StopSession(ChannelKind.Level1Data);
			StopSession(ChannelKind.Level2Data);
		}

		private void StopSession(ChannelKind session)
		{
			var networkSession = _sessions.TryGetValue(session);

			// Only live sessions are closed; the Closed handler removes the entry from _sessions.
			if (networkSession != null && networkSession.IsAlive)
				networkSession.Close();
		}

		/// <summary>
		/// Logs the message, raises it as a FatalConnectionErrorEcxeption, and reports the
		/// disconnect with false.
		/// </summary>
		private void FatalConnection(string message)
		{
			LoggerHelper.LogError(this, message);
			RaiseError(new FatalConnectionErrorEcxeption(message));
			OnDisconnected(false);
		}

		private void ActivateLookupDetails()
		{
			LoggerHelper.LogInfo(this, "Starting lookup session");
			// SLM asks the lookup channel for the market list; its lines come back as LookupData
			// messages.
			StartNetworkSession(ChannelKind.LookupData, OnLookupData, session =>
			{
				NetworkTextHelper.SendText(session, "SLM\r\n");
			});
		}

		private void ActivateDepth()
		{
			LoggerHelper.LogInfo(this, "Starting depth session");
			StartNetworkSession(ChannelKind.Level2Data, OnLevel2Data, session =>
			{
				// Both data channels set protocol 6.2 when they open, and the Level1 channel also
				// requests its update field list.
				NetworkTextHelper.SendText(session, "S,SET PROTOCOL,6.2\r\n");
			});
		}

		private void ActivateLevel1()
		{
			LoggerHelper.LogInfo(this, "Starting Level1 session");
			StartNetworkSession(ChannelKind.Level1Data, OnLevel1Data, session =>
			{
				NetworkTextHelper.SendText(session, "S,SET PROTOCOL,6.2\r\n");
				NetworkTextHelper.SendText(session, "S,SELECT UPDATE FIELDS\r\n");
			});
		}

		private void OnLookupData(ReadOnlyMemory<byte> data)
		{
			Enqueue(IqFeedMessageTypes.LookupData, data.ToArray());
		}

		private void OnLevel1Data(ReadOnlyMemory<byte> data)
		{
			Enqueue(IqFeedMessageTypes.Level1, data.ToArray());
		}

		private void OnLevel2Data(ReadOnlyMemory<byte> data)
		{
			Enqueue(IqFeedMessageTypes.MarketDepth, data.ToArray());
		}

		/// <summary>
		/// Bytes are turned into text before queuing. Null data, used for Disconnected, becomes an
		/// empty string.
		/// </summary>
		private void Enqueue(IqFeedMessageTypes messageType, byte[] data)
		{
			var text = data != null ? NetworkTextHelper.ReadText(data) : null;

			Enqueue(new RawIqFeedMessage(messageType, text ?? string.Empty));
		}

		/// <summary>
		/// Throws InvalidOperationException when the channel is not registered, for example when
		/// subscribing before the market list has ended and the data channels exist.
		/// </summary>
		private INetworkSession CheckAndGetSession(ChannelKind session)
		{
			var result = _sessions.TryGetValue(session);

			if (result == default)
				throw new InvalidOperationException($"{session} не имеет definition");

			return result;
		}

		protected override void OnSearchSecurities(SecurityFilter filter)
		{
			Enqueue(new SearchSecuritiesMessage(filter));
		}

		/// <summary>
		/// A lookup by id becomes a filter with only Id set and is passed to the base class
		/// overload.
		/// </summary>
		protected override void OnSearchSecurities(string securityId)
		{
			base.OnSearchSecurities(new SecurityFilter()
			{
				Id = securityId
			});
		}

		/// <summary>
		/// Builds the instrument string and creates one SecurityDataFeed per instrument, with its
		/// depth, snapshot and trade handlers wired to the base Process methods. It then sends the
		/// watch command. Roots that are not in the table return without an error.
		/// </summary>
		protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
		{
			var instrument = TryGetInstrument(security);

			if (instrument is null)
				return;

			if (!_instruments.ContainsKey(instrument))
			{
				var instrumentObj = new SecurityDataFeed(security);
				instrumentObj.AddDepthUpdateHandler(UpdateBestBidAsk);
				instrumentObj.AddDepthSnapshotHandler(UpdateMarketDepth);
				instrumentObj.AddTradeHandler(UpdateTrade);
				_instruments.Add(instrument, instrumentObj);
			}

			SubscribeMarketDepth(instrument);
		}

		private void SubscribeMarketDepth(string security)
		{
			// The same "w" command goes to both the Level1 and the depth channel, and a repeated
			// subscription sends it again.
			var command = "w" + security + "\r\n";

			NetworkTextHelper.SendText(CheckAndGetSession(ChannelKind.Level1Data), command);
			NetworkTextHelper.SendText(CheckAndGetSession(ChannelKind.Level2Data), command);
		}

		protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
		{
		}

		protected override void OnRegisterOrder(Order order)
		{
			// Без торговли
			throw new NotSupportedException();
		}

		protected override void OnCancelOrder(Order order, long extId)
		{
			// Без торговли
			throw new NotSupportedException();
		}

		/// <summary>
		/// Handles each queued message; any exception is logged together with the message and not
		/// rethrown.
		/// </summary>
		protected override void OnProcess(IqFeedMessage message)
		{
			try
			{
				var command = message.MessageType;

				switch (command)
				{
					case IqFeedMessageTypes.Connected:
					{
						OnMessageConnected(((RawIqFeedMessage)message).GetRawText());
						break;
					}
					case IqFeedMessageTypes.Disconnected:
					{
						OnMessageDisonnected();
						break;
					}
					case IqFeedMessageTypes.LookupData:
					{
						OnMessageLookup(((RawIqFeedMessage)message).GetRawText());
						break;
					}
					case IqFeedMessageTypes.Level1:
					{
						OnMessageLevel1(((RawIqFeedMessage)message).GetRawText());
						break;
					}
					case IqFeedMessageTypes.MarketDepth:
					{
						OnMessageDepth(((RawIqFeedMessage)message).GetRawText());
						break;
					}
					case IqFeedMessageTypes.SearchSecurities:
					{
						OnMessageSearchSecurities((SearchSecuritiesMessage)message);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, $"Exception processing message {message}", ex, true);
			}
		}

		private void OnMessageConnected(string data)
		{
			// Admin lines without "IQConnect" are ignored. The first line that has it stops the
			// admin channel and starts the lookup channel.
			if (!data.Contains("IQConnect"))
				return;

			if (_connected) return;

			_connected = true;
			LoggerHelper.LogInfo(this, "Connected");
			StopSession(ChannelKind.AdminSocket);
			ActivateLookupDetails();
		}

		private void OnMessageDisonnected()
		{
			// The flag is true only when neither a connect nor a disconnect was in progress.
			// _disconnecting is then reset for the next cycle.
			OnDisconnected(!_connecting && !_disconnecting);
			_disconnecting = false;
		}

		private void OnMessageLookup(string message)
		{
			LoggerHelper.LogInfo(this, "IQFeed: {0}", message.TrimEnd('\r', '\n'));

			// The end marker of the market list publishes the list, switches from the lookup
			// channel to the data channels, and then reports the connection as complete.
			if (message.Contains("!ENDMSG!,"))
			{
				OnMarketsList?.Invoke(_markets);

				StopSession(ChannelKind.LookupData);
				ActivateLevel1();
				ActivateDepth();
				_connecting = false;

				base.OnConnected();
			}
			else
			{
				var values = message.Split(',');

				// For example, the line "A,B,C" stores key A with (B, C). A line with fewer than
				// three fields throws IndexOutOfRangeException, which OnProcess catches.
				_markets.Add(values[0], (values[1], values[2]));
			}
		}

		private void OnMessageLevel1(string message)
		{
			// Only lines starting with Q are parsed. Their second field is the key into
			// _instruments, and lines for instruments with no feed are dropped.
			if (message[0] == 'T') return;
			if (message[0] != 'Q') return;

			var values = message.Split(',');
			var instrument = values[1];

			if (_instruments.TryGetValue(instrument, out var instr))
			{
				instr.HandleMessage(values, _markets);
			}
		}

		private void OnMessageDepth(string message)
		{
			if (message[0] == 'T') return;
			// Only lines starting with 2 are passed on, keyed the same way as Level1 lines.
			if (message[0] != '2') return;

			var values = message.Split(',');

			var instrument = values[1];

			if (_instruments.TryGetValue(instrument, out var instr))
			{
				instr.HandleDepthMessage(values);
			}
		}

		private void OnMessageSearchSecurities(SearchSecuritiesMessage ss)
		{
			var filter = ss.GetFilter();

			// Securities are looked up as code-exchange: code X and exchange Y give "X-Y".
			var code = filter.Code + "-" + filter.Exchange;
			var security = GetSecurity(code);

			if (security is null)
			{
				// On a miss, ProcessSecurity creates the security and the callback fills it from
				// the filter. Indexes get a tick size of 0.01 and a tick cost of 1. Whatever the
				// callback assigns is reported.
				ProcessSecurity(code, code, string.Empty, (_, _, sec) =>
				{
					security = sec;
					sec.Code = filter.Code;
					sec.Exchange = filter.Exchange;
					sec.Instrument = filter.Code;
					sec.Type = filter.Type ?? default;

					if (filter.Type == SecType.Index)
					{
						sec.TickSize = 0.01m;
						sec.TickCost = 1m;
					}
				});
			}

			RaiseSearchSecuritiesResult(filter, null, new[] { security });
		}

		private void UpdateTrade(Trade trade)
		{
			ProcessTick(trade);
		}

		private void UpdateMarketDepth(Security security, MarketDepth[] depths)
		{
			ProcessMarketDepths(security, _ => depths);
		}

		private void UpdateBestBidAsk(MarketDepth depth)
		{
			ProcessBestBidAsk(depth);
		}

		/// <summary>
		/// Runs after ConnectionTimeout unless cancelled. If the connector is still not connected,
		/// it closes all sessions and raises a fatal error.
		/// </summary>
		private void OnConnectionTimeout(Task task)
		{
			if (task.IsCanceled || IsConnected)
				return;

			StopSessions();
			FatalConnection($"Connection was not established in {ConnectionTimeout}");
		}

		/// <summary>
		/// Index codes are used unchanged. Other codes end in a month letter and a one-digit year:
		/// "ACCZ5" gives root ACC, month Z and year 20 + 5 = 25. ACC is not in the table bare but
		/// is found as L:ACC, so the result is that value followed by "Z25". The root NC is renamed
		/// N2K first, and a last character that is not a digit throws.
		/// </summary>
		private string TryGetInstrument(Security security)
		{
			if (security.Type == SecType.Index)
				return security.Code;

			var currnetInstrument = security.Code[..^2];
			var month = security.Code[^2];
			var year = Convert.ToInt32(security.Code[^1].ToString());
			var resultYear = 20 + year;

			if (currnetInstrument == "NC")
				currnetInstrument = "N2K";

			// Most roots are held only with their "L:" prefix, so a bare root such as "ACC" is
			// looked up again as "L:ACC".
			var instrument = _ibContracts.TryGetValue(currnetInstrument) ?? _ibContracts.TryGetValue("L:" + currnetInstrument);

			// A root that is absent from _ibContracts, bare and prefixed, yields null. The caller
			// then skips the subscription without raising an error.
			if (instrument.IsNullOrEmpty())
				return null;

			return instrument + month + resultYear;
		}
	}
}
