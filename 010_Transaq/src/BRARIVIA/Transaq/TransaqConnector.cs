/*
 * Connects to a trading server through a native bridge and turns its XML messages into the base
 * connector's securities, portfolios, positions, orders and market data. Outgoing commands are
 * added to a locked send queue, and a 100 ms timer calls ProcessSendQueue to drain it. Each
 * message from the bridge goes through Enqueue into OnProcess, which dispatches on the root
 * element name; locally built replies such as "processed", "support_anonymous" and "error" take
 * the same route. A two-second command timer, restarted by every incoming message, releases the
 * security searches queued while the connection was settling. Paired dictionaries map order ext
 * ids to server transaction ids for later modify and cancel commands.
 */
namespace BRARIVIA.Transaq;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Linq;

using OBVENO.DataFeedsCore;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

using Timer = System.Threading.Timer;

public partial class TransaqConnector : BaseConnector<string, string, string>, IPasswordChanger, ISupportTPlusLimits
{
	#region Fields
	/// <summary>
	/// Ext id to transaction id, kept in step with the reverse map by ResolveExtId; modify and
	/// cancel read it, and zero means the order is unknown.
	/// </summary>
	private readonly SyncDictionary<long, long> _extIdToTransactionDict = new();
	private readonly SyncDictionary<long, long> _transactionToExtIdDict = new();
	private readonly SyncDictionary<string, long> _strTransactionToExtIdDict = new();
	/// <summary>
	/// Ext ids of orders sent by this connector; while any are present, ResolveExtId returns 0 for
	/// unmatched orders instead of adopting the transaction id as an ext id.
	/// </summary>
	private readonly SyncHashSet<long> _monitoredOrders = new();
	/// <summary>
	/// Order number to ext id, read once: ResolveExtId removes an entry when it uses it.
	/// </summary>
	private readonly Dictionary<string, long> _orderNoTransactionDict = new();
	private readonly Dictionary<int, string> _clientToNameDict = new();
	private readonly Dictionary<Security, bool> _securityToAllCreditDict = new();
	private readonly Dictionary<string, string> _optionSecurityIsins = new();
	/// <summary>
	/// Providers whose times arrive in UTC and are shifted to Moscow time; stocks from these
	/// providers also get T+ limits.
	/// </summary>
	private readonly HashSet<long> _passiveProviders = new();
	private readonly DepthBook _depthBook = new();
	/// <summary>
	/// Fires after two seconds without incoming messages and then releases the queued searches.
	/// </summary>
	private readonly ResettableTimer _commandTimer;
	/// <summary>
	/// Created by the first EnqueueToSend and left running; _commandTriggerProcessed stops any new
	/// timer from being made.
	/// </summary>
	private Timer? _commandTriggerTimer;
	private bool _commandTriggerProcessed;
	private NativeConnectorBridge? _nativeBridge;
	private bool _disconnectByUser;
	private bool _disconnectFromError;
	/// <summary>
	/// False until the command timer first fires; while false, searches are queued and not run.
	/// </summary>
	private bool _searchOnReady;
	private readonly List<XElement> _queuedSecuritiesToAdd = new();
	private readonly SyncList<SecurityFilter> _queuedSecuritiesToSearch = new();
	/// <summary>
	/// Each entry holds command text, transaction id and monitor flag; guarded by
	/// _sendQueueLockObj.
	/// </summary>
	private readonly List<Tuple<string, long, bool>> _sendQueue = new();
	private readonly object _sendQueueLockObj = new();
	/// <summary>
	/// Interval at which the trigger timer calls ProcessSendQueue.
	/// </summary>
	private readonly TimeSpan _sendQueueTriggerPeriod = TimeSpan.FromMilliseconds(100);

	#endregion

	#region Constructors

	/// <summary>
	/// Sets the default connection type and log level. It also wires the command timer so that the
	/// first quiet period after messages runs the queued searches.
	/// </summary>
	public TransaqConnector()
	{
		this.ConnectionType = TransaqConnectionType.Real;
		this.TransaqLogLevel = TransaqLogLevel.Normal;
		this.LoggerName = "Финам ТрансАК";
		this._commandTimer = new ResettableTimer
		{
			Period = TimeSpan.FromSeconds(2)
		};
		this._commandTimer.Activated += this.OnCommandAfterInitialized;
	}

	#endregion

	#region Protected methods

	/// <inheritdoc />
	public override bool IsSupportedServerOCO => false;

	/// <inheritdoc />
	public override bool IsSupportedStopOrders => true;

	/// <inheritdoc />
	public override bool IsSupportedTradingFunctions => true;

	/// <inheritdoc />
	public override bool IsSupportedRussianMarket => true;

	/// <inheritdoc />
	public override bool IsSupportedAmericanFutures => true;

	/// <inheritdoc />
	public override bool IsSupportedAmericanStocks => false;

	#endregion

	#region Public methods

	///<summary>
	///Адрес, по которому необходимо посылать команды Трансака
	///</summary>
	public string Address { get; set; }

	///<summary>
	///Порт, по которому необходимо посылать команды Трансака
	///</summary>
	public int Port { get; set; }

	///<summary>
	///Имя пользователя (логин)
	///</summary>
	public string Login { get; set; }

	///<summary>
	///Пароль
	///</summary>
	public string Password { get; set; }

	/// <summary>
	/// Passed to the native bridge when it is created in OnConnect.
	/// </summary>
	public TransaqLogLevel TransaqLogLevel { get; set; }

	/// <summary>
	/// Chooses the native bridge flavour in OnConnect.
	/// </summary>
	public TransaqConnectionType ConnectionType { get; set; }

	/// <summary>
	/// Second exchange tried when a search finds several securities and none matches the filter's
	/// exchange exactly.
	/// </summary>
	public string? CustomExchange { get; set; }

	public int TransaqId { get; set; }

	/// <summary>
	/// Used by UpdateAccountPnL to choose which positions count toward account PnL.
	/// </summary>
	public TPlusLimits? TPlusLimit { get; set; }

	/// <summary>
	/// Credit flag for every FORTS order; other securities take theirs from
	/// _securityToAllCreditDict.
	/// </summary>
	public bool UseCreditForForts { get; set; }

	/// <summary>
	/// Makes the native bridge for the connection type in the data folder, takes its messages into
	/// the queue and sends the connect command built from the settings. The server's status message
	/// then tells whether the connector is in.
	/// </summary>
	protected override void OnConnect()
	{
		base.OnConnect();
		this._disconnectByUser = false;
		this._nativeBridge = new NativeConnectorBridge(this.DataPath, this.ConnectionType, this.TransaqLogLevel) { ParentLoggerSource = this };
		this._nativeBridge.Subscribe(this.OnNativeMessage);
		// Login and password are XML-escaped so characters such as < or & cannot break the
		// command. Host and port are inserted as they are. Transaction id 0 ties the command to no
		// order.
		this.EnqueueToSend("<command id=\"connect\">" +
			$"<login>{SecurityElement.Escape(this.Login)}</login>" +
			$"<password>{SecurityElement.Escape(this.Password)}</password>" +
			$"<host>{this.Address}</host>" +
			$"<port>{this.Port}</port>" +
			"</command>", 0L, false);
	}

	/// <summary>
	/// Every message restarts the command timer, so the queued searches run once the messages
	/// after the connect have stopped coming.
	/// </summary>
	private void OnNativeMessage(string message)
	{
		this._commandTimer.Reset();
		this.Enqueue(message);
	}

	/// <inheritdoc />
	protected override void OnDisconnect()
	{
		// Set before the command so the server's later "connected=false" status is reported as an
		// expected disconnect.
		this._disconnectByUser = true;
		// Searches made after this point are queued again until the command timer fires in the
		// next session.
		this._searchOnReady = false;
		this.EnqueueToSend("<command id=\"disconnect\"/>", 0L, false);
	}

	/// <summary>
	/// Stops taking the bridge's messages and shuts its library down.
	/// </summary>
	private void ReleaseNativeBridge()
	{
		NativeConnectorBridge? bridge = this._nativeBridge;
		if (bridge == null)
			return;

		// The field is cleared first, so a second call returns at the null check.
		this._nativeBridge = null;
		bridge.Unsubscribe(this.OnNativeMessage);
		bridge.LogLastError();
	}

	/// <summary>
	/// Adds the command under the lock. Only the first call starts the timer, which fires at once
	/// and then every 100 ms to run ProcessSendQueue. Later calls only append to the list, and none
	/// start a timer once _commandTriggerProcessed is set.
	/// </summary>
	private void EnqueueToSend(string command, long transactionId, bool shouldMonitor)
	{
		lock (this._sendQueueLockObj)
		{
			this._sendQueue.Add(Tuple.Create(command, transactionId, shouldMonitor));
			if (this._commandTriggerProcessed)
				return;

			if (this._commandTriggerTimer != null)
				return;

			this._commandTriggerTimer = new Timer(this.ProcessSendQueue, null, TimeSpan.Zero, this._sendQueueTriggerPeriod);
		}
	}

	/// <summary>
	/// Builds a result in the server's own format and feeds it back through Enqueue, so OnProcess
	/// handles it like a server reply. Example: transactionId 42, no extId and payload "x" give
	/// &lt;processed transactionid="42" error="x" /&gt;.
	/// </summary>
	private void CreateProcessedMessage(long transactionId, long? extId, string? payload)
	{
		XElement element = new XElement("processed");
		element.Add(new XAttribute("transactionid", transactionId));
		if (extId.HasValue)
			element.Add(new XAttribute("extid", extId.Value));

		if (payload != null)
			element.Add(new XAttribute("error", payload));

		this.Enqueue(element.ToString());
	}

	private void CreateIsSupportAnonymousTransaction(bool isTrue, string? description)
	{
		XElement element = new XElement("support_anonymous");
		// The flag is stored in an attribute named "_".
		element.Add(new XAttribute("_", isTrue));
		if (description != null)
			element.Add(new XAttribute("error", description));

		this.Enqueue(element.ToString());
	}

	/// <summary>
	/// Transaction id 0 means no order is involved: errors become support_anonymous=false with the
	/// text, and other payloads become plain error messages. A nonzero id becomes a processed
	/// message carrying the payload as its error, with no ext id.
	/// </summary>
	private void Cancel(long transactionId, bool isError, string payload)
	{
		if (transactionId == 0)
		{
			if (isError)
				this.CreateIsSupportAnonymousTransaction(false, payload);
			else
				this.Error(payload);
		}
		else
			this.CreateProcessedMessage(transactionId, null, payload);
	}

	private void Error(string payload)
	{
		// Comes back through OnProcess to ProcessError, which logs the text.
		this.Enqueue(new XElement("error", payload).ToString());
	}

	protected override ISecurityPositionManager CreatePositionManager(Position position)
	{
		// Each position computes average price and both opened and closed PnL, and every PnL
		// change triggers PositionPnLChanged.
		return new SecurityPositionManager(this, position)
		{
			CalculateAveragePrice = true,
			CalculateOpenedPnL = true,
			CalculateClosedPnL = true
		};
	}

	protected override void PositionPnLChanged(Position position)
	{
		// Recomputes the account's totals from the position's portfolio and T+ limit.
		this.UpdateAccountPnL(position.Portfolio.AccountID, position.TPlusLimit);
	}

	protected override void OnProcess(string message)
	{
		// Throws on malformed XML. Root names not listed below are logged at debug level and
		// otherwise ignored.
		XElement element = XElement.Parse(message);
		string name = element.Name.ToString();
		LoggerHelper.LogDebug(this, "Получено сообщение :\n{data}", element);
		switch (name)
		{
			case "error":
				this.ProcessError(element);

				break;
			case "processed":
				this.ProcessTransactionResult(element);

				break;
			case "support_anonymous":
				this.ProcessAnonymousSupport(element);

				break;
			case "server_status":
				this.ProcessServerStatus(element);

				break;
			case "client":
				this.ProcessPortfolio(element);

				break;
			case "pit":
				this.ProcessPit(element);

				break;
			case "positions":
				this.ProcessPositions(element);

				break;
			case "portfolio":
				this.ProcessPortfolioLimits(element);

				break;
			case "sec_info":
				this.ProcessSecurityInfo(element);

				break;
			// Updates to security info go to the same handler as the full info.
			case "sec_info_upd":
				this.ProcessSecurityInfo(element);

				break;
			case "securities":
				this.ProcessSecurities(element);

				break;
			case "candles":
				this.ProcessCandles(element);

				break;
			case "candlekinds":
				this.ProcessCandleKinds(element);

				break;
			case "trades":
				this.ProcessTrades(element);

				break;
			case "orders":
				this.ProcessOrders(element);

				break;
			case "stops":
				this.ProcessStops(element);

				break;
			case "quotes":
				this.ProcessQuotes(element);

				break;
		}
	}

	private void ProcessServerStatus(XElement element)
	{
		// Values other than "true", "false" and "error" are ignored.
		string status = FeedExtensions.GetAttributeValue(element, "connected");

		switch (status)
		{
			case "true":
				this._disconnectFromError = false;
				base.OnConnected();

				return;
			case "false":
				// Pending commands are dropped before the bridge is released, because the
				// connection is gone.
				this.ResetSendQueue();
				this.OnProcessDisconnectFromError();

				return;
			case "error":
				LoggerHelper.LogError(this, "Ошибка подключения: {error}", element.Value);
				this.ResetSendQueue();
				// The error is raised before the disconnect, so listeners see the cause first.
				base.RaiseError(new Exception(element.Value));
				this.OnProcessDisconnectFromError();

				return;
		}
	}

	/// <summary>
	/// A disconnect shuts the native bridge down. It is reported as unexpected only when the user
	/// did not ask for it and no earlier error flagged it. The error flag is then cleared for the
	/// next session.
	/// </summary>
	private void OnProcessDisconnectFromError()
	{
		this.ReleaseNativeBridge();
		base.OnDisconnected(!this._disconnectByUser && !this._disconnectFromError);
		this._disconnectFromError = false;
	}

	private void ProcessError(XElement element)
	{
		LoggerHelper.LogError(this, "Ошибка: {error}", element.Value);
	}

	private void ProcessPortfolio(XElement element)
	{
		string client = FeedExtensions.GetAttributeValue(element, "id");
		// The client id serves both as the portfolio's id and as its name. The "currency" child
		// becomes a depo name, "currcode" becomes the currency, and a non-blank "comission" is
		// stored in Data.
		base.ProcessPortfolio<XElement>(client, client, element, static (el, portfolio) =>
		{
			string depoName = FeedExtensions.GetChildValue(el, "currency");
			if (depoName != null)
				FeedExtensions.AddDepoName(portfolio, depoName);
			portfolio.Currency = FeedExtensions.ToCurrency(FeedExtensions.GetChildValue(el, "currcode"));
			string comission = FeedExtensions.GetChildValue(el, "comission");
			if (!comission.IsNullOrWhiteSpace())
				portfolio.Data = comission;
		});
	}

	private void ProcessPit(XElement element)
	{
		LoggerHelper.LogInfo(this, "Получено сообщение :\n{data}", element);
	}

	private void ProcessPositions(XElement element)
	{
		// Money positions are redraw-only; spot currency limits are handled in full.
		this.ProcessMoneyPosition(element.Descendants("money_position"), true);
		this.ProcessMoneyPosition(element.Descendants("spot_limits_currency"), false);
	}

	private void ProcessMoneyPosition(IEnumerable<XElement> elements, bool redrawOnly)
	{
		foreach (XElement mpElement in elements)
		{
			this.SetCombinedPortfolio(mpElement, redrawOnly);
		}
	}

	private void ProcessPortfolioLimits(XElement element)
	{
		// The four child kinds are handled in this order.
		this.ProcessSecurityLimits(element.Descendants("security"));
		this.ProcessMoneyLimits(element.Descendants("money"));
		this.ProcessPortfolioValues(element.Descendants("value"));
		this.ProcessSecurityPositions(element.Descendants("position"));
	}

	/// <summary>
	/// Checks in order: a transaction already mapped returns its ext id. Next, an order number
	/// waiting in _orderNoTransactionDict is used, removed there and stored both ways. If neither
	/// matches while any own orders are monitored, 0 is returned. Otherwise the string map, and
	/// then the transaction id itself, supply the ext id. Example: transaction 500 with no entries,
	/// no monitored orders and no order number maps 500 to 500 in both directions.
	/// </summary>
	private long ResolveExtId(XElement element, bool isStop, long transactionId, string? orderNo)
	{
		long extId = this._transactionToExtIdDict.TryGetValue(transactionId);
		if (extId != 0)
			return extId;

		// A null order number is looked up as the empty string.
		extId = this._orderNoTransactionDict.TryGetAndRemove(orderNo ?? string.Empty);
		if (extId != 0)
		{
			this._transactionToExtIdDict[transactionId] = extId;
			this._extIdToTransactionDict[extId] = transactionId;

			return extId;
		}

		if (this._monitoredOrders.Count != 0)
			return 0;

		if (!orderNo.IsNullOrEmpty())
			extId = this._strTransactionToExtIdDict.TryGetValue(orderNo);

		if (extId == 0)
			extId = transactionId;

		// An ext id held by another transaction is moved to this one, and the move is logged.
		if (this._extIdToTransactionDict.ContainsKey(extId))
		{
			long previousTransactionId = this._extIdToTransactionDict.TryGetAndRemove(extId);
			LoggerHelper.LogInfo(this, "ExtId {extId} переназначен с транзакции {previous} на транзакцию {current}", extId, previousTransactionId, transactionId);
		}

		this._extIdToTransactionDict[extId] = transactionId;
		this._transactionToExtIdDict[transactionId] = extId;

		return extId;
	}

	private void QueueSecurityToAdd(XElement security, bool isUpdate)
	{
		// Wraps the security in a "securities" element whose update attribute records whether it
		// is an update.
		XElement element = new XElement("securities");
		element.Add(new XAttribute("update", isUpdate));
		element.Add(security);
		this._queuedSecuritiesToAdd.Add(element);
	}

	private string NormalizeCode(string code)
	{
		// Removes the second-to-last character, strips "TQBR" and swaps twelve look-alike letters
		// for Latin ones. Codes shorter than two characters make Remove throw. Example: "ABC_D"
		// becomes "ABCD".
		return code.Remove(code.Length - 2, 1)
			.Replace("TQBR", string.Empty)
			.Replace("А", "A")
			.Replace("В", "B")
			.Replace("Е", "E")
			.Replace("К", "K")
			.Replace("М", "M")
			.Replace("Н", "H")
			.Replace("О", "O")
			.Replace("Р", "P")
			.Replace("С", "C")
			.Replace("Т", "T")
			.Replace("Х", "X")
			.Replace("У", "Y");
	}

	private void UpdateAccountPnL(string accountId, TPlusLimits? tPlusLimit)
	{
		base.ProcessPortfolio<string>(accountId, string.Empty, (_, portfolio) =>
		{
			// With no limit given, every position in the portfolio counts. With a limit, positions
			// count only if it equals the configured TPlusLimit and they carry that same limit;
			// any other limit leaves both sums at zero.
			Position[] positions = this.Positions
				.Where(p => p.Portfolio == portfolio
					&& (!tPlusLimit.HasValue || (tPlusLimit == this.TPlusLimit && p.TPlusLimit == this.TPlusLimit)))
				.ToArray();
			portfolio.OpenPnL = positions.Sum(p => p.UnrealizedPnL);
			portfolio.ClosedPnL = positions.Sum(p => p.RealizedPnL);
		}, false);
	}

	private DateTime ToExchangeTime(int providerId, DateTime time)
	{
		// Only passive providers' times are converted; all others are returned unchanged.
		if (this._passiveProviders.Contains(providerId))
			time = time.ToMoscowTimeFromUtc();

		return time;
	}

	private void RegisterClientName(int clientId, string name)
	{
		// The first name registered for an id is kept; later names are logged and dropped.
		string? existingName = this._clientToNameDict.TryGetValue(clientId);
		if (existingName == null)
		{
			this._clientToNameDict.Add(clientId, name);

			return;
		}

		LoggerHelper.LogWarn(this, "Клиент {existing} с идентификатором {id} уже зарегистрирован, имя {name} пропущено", existingName, clientId, name);
	}

	private string GetClientName(int clientId)
	{
		// Falls back to "Unknown" for ids never registered.
		return this._clientToNameDict.TryGetValue(clientId) ?? "Unknown";
	}

	protected override void OnSearchSecurities(SecurityFilter filter)
	{
		// The ready flag is checked under the same lock OnCommandAfterInitialized uses, so a
		// filter is either queued before the copy is taken or run directly.
		lock (this._queuedSecuritiesToSearch.SyncRoot)
		{
			if (!this._searchOnReady)
			{
				this._queuedSecuritiesToSearch.Add(filter);

				return;
			}
		}

		string? code = !filter.Code.IsNullOrEmpty() ? filter.Code.ToLowerInvariant() : null;
		string? exchange = !filter.Exchange.IsNullOrEmpty() ? filter.Exchange.ToLowerInvariant() : null;

		Security[] securities = this.Securities.Where(s =>
		{
			// FORTS and SPBFUT securities pass the exchange test whatever exchange is asked, and
			// securities with no exchange or code pass those tests too.
			if (exchange != null && !s.Exchange.IsNullOrEmpty())
			{
				bool isForts = s.Exchange.CompareInvariant("FORTS");
				bool isFutures = s.Exchange.CompareInvariant("SPBFUT");
				if (!isForts && !isFutures && !s.Exchange.CompareInvariant(exchange))
					return false;
			}

			if (code != null && !s.Code.IsNullOrEmpty() && !s.Code.CompareInvariant(code))
				return false;

			return true;
		}).ToArray();

		// With several hits and both code and exchange given, an exact code-and-exchange match is
		// tried first, then one on CustomExchange. SingleOrDefault throws if two securities match
		// exactly. Example: a FORTS hit and one on the filter's exchange narrow to the latter.
		if (securities.Length > 1 && !code.IsNullOrWhiteSpace() && !exchange.IsNullOrWhiteSpace())
		{
			Security? found = securities.SingleOrDefault(s => s.Code.CompareInvariant(code) && s.Exchange.CompareInvariant(exchange));
			if (found == null && !this.CustomExchange.IsNullOrEmpty())
				found = securities.SingleOrDefault(s => s.Code.CompareInvariant(code) && s.Exchange.CompareInvariant(this.CustomExchange));

			if (found != null)
			{
				this.RaiseSearchSecuritiesResult(filter, null, new[] { found });

				return;
			}
		}

		this.RaiseSearchSecuritiesResult(filter, null, securities);
	}

	/// <summary>
	/// Search by id sends no command and raises no result.
	/// </summary>
	protected override void OnSearchSecurities(string securityId)
	{
	}

	protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
	{
		// MOEX maps to board TQBR. FORTS codes are replaced through _optionSecurityIsins. Each
		// requested type adds one block, and all blocks go in a single command; with no flags, an
		// empty subscribe command is still queued.
		string board = security.Exchange == "MOEX" ? "TQBR" : security.Exchange;
		string code = security.Exchange == "FORTS" ? this._optionSecurityIsins.TryGetValue(security.Code) : security.Code;
		string command = "<command id=\"subscribe\">";

		if (subscriptionTypes.HasFlag(SubscriptionType.Ticks))
			command += $"<alltrades><security><board>{board}</board><seccode>{code}</seccode></security></alltrades>";

		if (subscriptionTypes.HasFlag(SubscriptionType.Level1))
			command += $"<quotations><security><board>{board}</board><seccode>{code}</seccode></security></quotations>";

		if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
			command += $"<quotes><security><board>{board}</board><seccode>{code}</seccode></security></quotes>";

		command += "</command>";
		this.EnqueueToSend(command, 0L, false);
	}

	protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
	{
		// Mirrors the subscribe command, with the same board and code mapping.
		string board = security.Exchange == "MOEX" ? "TQBR" : security.Exchange;
		string code = security.Exchange == "FORTS" ? this._optionSecurityIsins.TryGetValue(security.Code) : security.Code;
		string command = "<command id=\"unsubscribe\">";

		if (subscriptionTypes.HasFlag(SubscriptionType.Ticks))
			command += $"<alltrades><security><board>{board}</board><seccode>{code}</seccode></security></alltrades>";

		if (subscriptionTypes.HasFlag(SubscriptionType.Level1))
			command += $"<quotations><security><board>{board}</board><seccode>{code}</seccode></security></quotations>";

		if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
			command += $"<quotes><security><board>{board}</board><seccode>{code}</seccode></security></quotes>";

		command += "</command>";
		this.EnqueueToSend(command, 0L, false);
	}

	private void OnCommandAfterInitialized()
	{
		IEnumerable<SecurityFilter> filters;

		lock (this._queuedSecuritiesToSearch.SyncRoot)
		{
			this._searchOnReady = true;
			// The queue is emptied under the lock, and the searches run outside it, because
			// OnSearchSecurities takes the same lock.
			filters = this._queuedSecuritiesToSearch.CopyAndClear();
		}

		foreach (SecurityFilter filter in filters)
			this.OnSearchSecurities(filter);
	}

	public IEnumerable<TPlusLimits> GetTPlusLimits(Security security)
	{
		if (security == null) throw new ArgumentNullException(nameof(security));

		// Stocks from passive providers or on MICEX get every T+ limit value; all other securities
		// get none.
		if (security.Type == SecType.Stock && (this._passiveProviders.Contains(security.Id) || security.Exchange == "MICEX"))
			return Enum.GetValues(typeof(TPlusLimits)).OfType<TPlusLimits>().ToArray();

		return Enumerable.Empty<TPlusLimits>();
	}

	protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
	{
		IEnumerable<Portfolio> portfolios = this.Portfolios;

		// Portfolios whose depo names include the security's ISIN id as an invariant string.
		return portfolios.Where(p => FeedExtensions.HasDepoName(p, security.IsinId.ToInvariantString())).ToArray();
	}

	protected override void OnRegisterOrder(Order order)
	{
		bool isAllCredit = order.Security.IsForts()
			? this.UseCreditForForts
			: this._securityToAllCreditDict.TryGetValue(order.Security);

		// Unsupported order types throw here, before the ext id is monitored or anything is
		// queued.
		string message = order.Type switch
		{
			OrderTypes.Limit => FeedExtensions.BuildLimitOrderText(order, isAllCredit, this._optionSecurityIsins),
			OrderTypes.Market => FeedExtensions.BuildPricedOrderText(order, isAllCredit, this._optionSecurityIsins),
			OrderTypes.Stop or OrderTypes.StopLimit => FeedExtensions.BuildStopOrderText(order, isAllCredit, this._optionSecurityIsins),
			_ => throw new ArgumentOutOfRangeException(),
		};

		// The ext id is monitored before the command is queued, and the command carries the ext id
		// as its transaction id.
		this._monitoredOrders.Add(order.ExtId);
		this.EnqueueToSend(message, order.ExtId, false);
	}

	protected override void OnModifyOrder(Order order, Order neworder)
	{
		bool isForts = order.Security.IsForts();
		bool isLimitOrder = order.Type == OrderTypes.Limit;

		// Only FORTS limit orders are changed in place using the stored transaction id; every
		// other order goes to the base implementation.
		if (isForts && isLimitOrder)
		{
			long transactionId = this._extIdToTransactionDict.TryGetValue(order.ExtId);
			if (transactionId == 0)
				throw new InvalidOperationException($"Не найден ExtId id {order.ExtId}");

			string message = FeedExtensions.BuildOrderLine(neworder, transactionId);
			this._monitoredOrders.Add(neworder.ExtId);
			this.EnqueueToSend(message, neworder.ExtId, false);

			return;
		}

		base.OnModifyOrder(order, neworder);
	}

	protected override void OnCancelOrder(Order order, long extId)
	{
		// Throws when the order's ext id was never mapped to a transaction.
		long transactionId = this._extIdToTransactionDict.TryGetValue(order.ExtId);

		if (transactionId == 0)
			throw new InvalidOperationException($"Не найден ExtId id {order.ExtId}");

		// Limit orders are cancelled by ext id text and stop orders by order id text; market
		// orders cannot be cancelled.
		string message = order.Type switch
		{
			OrderTypes.Limit => FeedExtensions.ToExtIdText(transactionId),
			OrderTypes.Stop or OrderTypes.StopLimit => FeedExtensions.ToOrderIdText(transactionId),
			OrderTypes.Market => throw new InvalidOperationException("Не удается отменить рыночную заявку."),
			_ => throw new ArgumentOutOfRangeException(),
		};

		this.EnqueueToSend(message, 0L, false);
	}

	public event Action? PasswordChangedSuccessfully;

	public event Action<Exception>? PasswordChangingFailed;

	/// <summary>
	/// Reports every failure, including mismatched confirmation and null arguments, through
	/// PasswordChangingFailed rather than throwing.
	/// </summary>
	public void ChangePassword(string oldPassword, string newPassword, string confirmPassword)
	{
		try
		{
			if (newPassword != confirmPassword)
				throw new InvalidOperationException("Пароли не совпадают");

			this.ChangePassword(oldPassword, newPassword);
		}
		catch (Exception exception)
		{
			Action<Exception>? handler = this.PasswordChangingFailed;
			if (handler != null)
				handler(exception);
		}
	}

	/// <summary>
	/// Null arguments throw to the caller, since the checks sit outside the try. The command is
	/// queued with the monitor flag set, and no success event is raised here.
	/// </summary>
	public void ChangePassword(string oldPassword, string newPassword)
	{
		if (oldPassword == null) throw new ArgumentNullException(nameof(oldPassword));
		if (newPassword == null) throw new ArgumentNullException(nameof(newPassword));
		try
		{
			LoggerHelper.LogInfo(this, "Смена пароля");
			this.EnqueueToSend(@"<command id=""change_pass"">
<oldpass>" + SecurityElement.Escape(oldPassword) + @"</oldpass>
<newpass>" + SecurityElement.Escape(newPassword) + @"</newpass>
</command>", 0L, true);
		}
		catch (Exception exception)
		{
			Action<Exception>? handler = this.PasswordChangingFailed;
			if (handler != null)
				handler(exception);
		}
	}
	#endregion
}
