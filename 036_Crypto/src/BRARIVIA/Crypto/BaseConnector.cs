/*
 * Connects a StockSharp message adapter, built by a derived exchange class, to the generic
 * connector base. On connect it creates the adapter and wraps it in a MessageChannelForwarder,
 * which every outgoing request passes through, then sends a connect message. Each message the
 * adapter emits is pushed into the base queue with Enqueue and dispatched by type in OnProcess to
 * the security, portfolio, position, order, trade, quote and level-1 handlers. Subscription
 * requests are stored by transaction id in a synchronized map so that replies can be matched and
 * removed. Security searches are held back until the first security lookup is answered, and are
 * then served from FilterSecurities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StockSharp.Localization;
using StockSharp.Logging;
using StockSharp.Messages;
using OBVENO.DataFeedsCore;
using Messages = StockSharp.Messages;
using Security = OBVENO.DataFeedsCore.Security;
using Order = OBVENO.DataFeedsCore.Order;
using OrderTypes = OBVENO.DataFeedsCore.OrderTypes;
using OrderStates = OBVENO.DataFeedsCore.OrderStates;
using OrderCondition = StockSharp.Messages.OrderCondition;
using LoggerHelper = Utils.Common.Logging.LoggerHelper;
using Utils.Common;
using Utils.Common.Collections.Synchronized;

namespace BRARIVIA.Crypto
{
    /// <summary>
    /// Derived classes supply the adapter, the exchange names and the mapping between exchange
    /// security ids and local codes. This class keeps the connection state, message routing and
    /// order translation the same across exchanges.
    /// </summary>
    public abstract class BaseConnector : BaseConnector<Messages.Message, string, string>
    {
        [Obsolete]
        static BaseConnector()
        {
            // Loads the Russian string table from the resources of the StockSharp localization
            // assembly and registers it under "ru". This runs once per type, before the
            // LocalizedStrings texts used below are first needed.
            using (var stream = typeof(LocalizedStrings).Assembly.GetManifestResourceStream("StockSharp.Localization.Strings.ru.loc"))
                LocalizedStrings.AddLanguage("ru", stream);
        }
        private string _key;
        public string Key
        {
            get => _key;
            set => _key = value;
        }
        private string _secret;
        public string Secret
        {
            get => _secret;
            set => _secret = value;
        }
        /// <summary>
        /// Read only in CreateMessageAdapter, where it is passed to the forwarder's SetRetryCount,
        /// so a change made while connected takes effect only on the next connect.
        /// </summary>
        private int _requestsPerInterval;
        public int RequestsPerInterval
        {
            get => _requestsPerInterval;
            set => _requestsPerInterval = value;
        }
        /// <summary>
        /// Read only in CreateMessageAdapter and passed to the forwarder's SetTimeout, so like
        /// RequestsPerInterval it applies from the next connect.
        /// </summary>
        private TimeSpan _requestsInterval;
        public TimeSpan RequestsInterval
        {
            get => _requestsInterval;
            set => _requestsInterval = value;
        }

        /// <summary>
        /// Used as the logger name for every log line once OnConnect has run.
        /// </summary>
        public abstract string Exchange { get; }
        public abstract string ExchangeCode { get; }

        /// <summary>
        /// Capability flags reported to the base connector: no server-side OCO or stop orders and
        /// no Russian or American markets, but trading functions are enabled.
        /// </summary>
        public override bool IsSupportedServerOCO => false;
        public override bool IsSupportedStopOrders => false;
        public override bool IsSupportedTradingFunctions => true;
        public override bool IsSupportedRussianMarket => false;
        public override bool IsSupportedAmericanFutures => false;
        public override bool IsSupportedAmericanStocks => false;
        /// <summary>
        /// Checked when the adapter is created. When set, transactional support is removed from the
        /// adapter and its heartbeat becomes one minute, so it must be set before connecting.
        /// </summary>
        private bool _useOnlyMarketData;
        public bool UseOnlyMarketData
        {
            get => _useOnlyMarketData;
            set => _useOnlyMarketData = value; 
        }

        protected override void OnSearchSecurities(SecurityFilter filter)
        {
            // Queued rather than handled at once, so the request comes back through OnProcess
            // under SecurityFilterMessageType and is answered in ProcessSecurity in order with the
            // adapter's own messages.
            Enqueue(new SecurityFilterMessage(filter));
        }

        protected override void OnSearchSecurities(string securityId)
        {
        }

        protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            SecurityMarketDataChanged(security, subscriptionTypes, true);
        }

        protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            SecurityMarketDataChanged(security, subscriptionTypes, false);
        }

        /// <summary>
        /// Sends one MarketDataMessage for each flag set in subscriptionType. For example, a value
        /// with two flags produces two messages, each with its own transaction id. Each message is
        /// registered before it is sent, so ProcessSubResponse can match the reply and log a failed
        /// subscription.
        /// </summary>
        private void SecurityMarketDataChanged(Security security, SubscriptionType subscriptionType, bool subscribe)
        {
            foreach (var type in subscriptionType.GetFlags())
            {
                var message = new MarketDataMessage
                {
                    TransactionId = NextTransId(),
                    IsSubscribe = subscribe,
                    SecurityId = CreateSecurityId(security),
                    DataType = EnumMappingExtensions.ToMarketDataTypes(type)
                };

                RegisterAdapterMessage(message);
                _adapterWrapper.Enqueue(message);
            }
        }

        /// <summary>
        /// The flags are reset before the adapter exists, so messages from the new adapter see a
        /// fresh connecting state. The ConnectMessage is queued only after the base has been told
        /// about the connect. The real result arrives later as a Connect message handled in
        /// OnConnected.
        /// </summary>
        protected override void OnConnect()
        {
            base.LoggerName = Exchange;
            _isConnecting = true;
            _isManualDisconnected = false;
            _isHistoryOnline = false;

            CreateMessageAdapter();
            base.OnConnect();
            _adapterWrapper.Enqueue(new StockSharp.Messages.ConnectMessage());
        }

        /// <summary>
        /// Marks the disconnect as user-initiated before queuing the request. The adapter is closed
        /// only when the Disconnect reply arrives in OnDisconnected.
        /// </summary>
        protected override void OnDisconnect()
        {
            _isConnecting = false;
            _isManualDisconnected = true;

            _adapterWrapper.Enqueue(new StockSharp.Messages.DisconnectMessage());
        }

        private IMessageAdapter _adapter;
        private MessageChannelForwarder _adapterWrapper;
        /// <summary>
        /// Becomes true once the security lookup sent at connect is answered. Until then, search
        /// requests wait in _searchSecurities.
        /// </summary>
        private bool _isHistoryOnline;
        /// <summary>
        /// Accumulates bid and ask levels per security from quote changes, so each update can
        /// return the whole book and not just the changed levels.
        /// </summary>
        private readonly IDepthProvider _marketDepths = new DepthBookStore();
        private readonly List<SecurityFilterMessage> _searchSecurities = new List<SecurityFilterMessage>();
        /// <summary>
        /// Maps the transaction id of each request sent through RegisterAdapterMessage to that
        /// request. Entries are removed when a response, online or finished message for the id
        /// arrives.
        /// </summary>
        private readonly SyncDictionary<long, ISubscriptionMessage> _transactionIdSubscriptionMessage = new SyncDictionary<long, ISubscriptionMessage>();

        /// <summary>
        /// Custom message type. OnProcess treats messages of this type as SecurityFilterMessage and
        /// routes them to ProcessSecurity.
        /// </summary>
        private const MessageTypes SecurityFilterMessageType = (MessageTypes)(-1000);

        /// <summary>
        /// Builds a fresh adapter on each connect, giving it an id generator that wraps the
        /// connector's own, so the adapter's transaction ids come from the same source as
        /// NextTransId. The event handlers attached here are detached in CloseMessageAdapter, which
        /// keeps a reconnect from delivering each message twice.
        /// </summary>
        private void CreateMessageAdapter()
        {
            _adapter = CreateMessageAdapter(new WrappedIdGenerator(IdGenerator));
            _adapter.Log += OnLog;
            _adapter.NewOutMessage += OnNewOutMessage;

            UpdateSettings();

            if (UseOnlyMarketData)
            {
                _adapter.RemoveTransactionalSupport();
                _adapter.HeartbeatInterval = TimeSpan.FromMinutes(1);
            }

            _adapterWrapper = new MessageChannelForwarder(_adapter)
            {
                ParentLoggerSource = this
            };
            // Request pacing comes from the two public settings as they stand at this moment.
            _adapterWrapper.SetRetryCount(RequestsPerInterval);
            _adapterWrapper.SetTimeout(RequestsInterval);
            _adapterWrapper.StartTimer();
        }

        /// <summary>
        /// Returns at once when no adapter exists, so calling it again after a disconnect or a
        /// connection error does nothing. It stops the forwarder's timer before disposing it, then
        /// unhooks the adapter events.
        /// </summary>
        private void CloseMessageAdapter()
        {
            if (_adapter == null)
                return;

            _adapterWrapper.StopTimer();
            LoggerHelper.DisposeLogger(_adapterWrapper);
            _adapterWrapper = null;

            _adapter.Log -= OnLog;
            _adapter.NewOutMessage -= OnNewOutMessage;
            _adapter = null;
        }

        /// <summary>
        /// Copies the connector's current logging level to the adapter. It is skipped when no
        /// adapter exists.
        /// </summary>
        private void UpdateSettings()
        {
            if (_adapter == null)
                return;

            _adapter.LogLevel = EnumMappingExtensions.ToLogLevels(LoggerHelper.GetLoggingLevel(this));
        }

        /// <summary>
        /// Re-logs adapter output under this connector. Verbose and Debug both map to debug, and
        /// any other level throws inside the adapter's Log event.
        /// </summary>
        private void OnLog(LogMessage message)
        {
            switch (message.Level)
            {
                case LogLevels.Verbose:
                case LogLevels.Debug:
                    LoggerHelper.LogDebug(this, "{0}", message.Message);
                    break;
                case LogLevels.Info:
                    LoggerHelper.LogInfo(this, "{0}", message.Message);
                    break;
                case LogLevels.Warning:
                    LoggerHelper.LogWarn(this, "{0}", message.Message);
                    break;
                case LogLevels.Error:
                    LoggerHelper.LogError(this, "{0}", message.Message);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("message", message.Level, "Unexpected message level");
            }
        }

        /// <summary>
        /// Every adapter output message goes through the base queue, so handling happens in
        /// OnProcess and not on the adapter's calling thread.
        /// </summary>
        private void OnNewOutMessage(Messages.Message message)
        {
            Enqueue(message);
        }

        /// <summary>
        /// Central dispatcher for queued messages. Every message is logged at debug level first.
        /// Board messages and type 36 are accepted and ignored, while any type not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected override void OnProcess(Messages.Message message)
        {
            LoggerHelper.LogDebug(this, "P {0}", message);

            switch (message.Type)
            {
                case MessageTypes.Security:
                    OnSecurityMessage((SecurityMessage)message);
                    break;
                case SecurityFilterMessageType:
                    ProcessSecurity((SecurityFilterMessage)message);
                    break;
                case MessageTypes.Connect:
                    OnConnected((ConnectMessage)message);
                    break;
                case MessageTypes.Disconnect:
                    OnDisconnected((DisconnectMessage)message);
                    break;
                case MessageTypes.Error:
                    OnConnectionError((ErrorMessage)message);
                    break;
                case MessageTypes.SubscriptionResponse:
                    OnSubscriptionResponseMessage((SubscriptionResponseMessage)message);
                    break;
                case MessageTypes.SubscriptionFinished:
                    OnSubscriptionFinishedMessage((SubscriptionFinishedMessage)message);
                    break;
                case MessageTypes.SubscriptionOnline:
                    OnSubscriptionOnlineMessage((SubscriptionOnlineMessage)message);
                    break;
                case MessageTypes.Level1Change:
                    OnLevel1ChangeMessage((Level1ChangeMessage)message);
                    break;
                case MessageTypes.QuoteChange:
                    OnQuoteChangeMessage((QuoteChangeMessage)message);
                    break;
                case MessageTypes.Portfolio:
                    OnPortfolioMessage((PortfolioMessage)message);
                    break;
                case MessageTypes.PositionChange:
                    OnPositionChangeMessage((PositionChangeMessage)message);
                    break;
                case MessageTypes.Execution:
                    OnExecutionMessage((ExecutionMessage)message);
                    break;
                case MessageTypes.Board:
                case (MessageTypes)36:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("message", message.Type, "Unexpected message type");
            }
        }

        protected override ISecurityPositionManager CreatePositionManager(Position position) => new SecurityPositionManager(this, position);
        protected virtual string GetSecurityId(StockSharp.Messages.SecurityId securityId) => ToLocalSecurityCode(securityId);
        /// <summary>
        /// By default the server time is converted to UTC and the security argument is ignored.
        /// Derived classes can override this to adjust time per security.
        /// </summary>
        protected virtual DateTime GetTime(IServerTimeMessage msg, Security security = null) => msg.ServerTime.UtcDateTime;

        #region Адаптер
        protected abstract IMessageAdapter CreateMessageAdapter(Ecng.Common.IdGenerator idGenerator);
        private bool _isManualDisconnected;
        private bool _isConnecting;

        /// <summary>
        /// A connect without an error completes the connection, then asks for securities,
        /// portfolios and orders in that order. A connect that fails goes through the same teardown
        /// as other connection errors.
        /// </summary>
        private void OnConnected(StockSharp.Messages.ConnectMessage message)
        {
            if (message.Error == null)
            {
                _isConnecting = false;
                base.OnConnected();

                RequestSecurities();
                RequestPortfolios();
                RequestOrders();
            }
            else
                RiseConnectionError(message.Error);
        }

        /// <summary>
        /// A disconnect error is only logged. The adapter is closed and the base is told about the
        /// disconnect with false in either case.
        /// </summary>
        private void OnDisconnected(DisconnectMessage message)
        {
            if (message.Error != null)
                LoggerHelper.LogError(this, @"REST TCP connection error", message.Error, true);

            CloseMessageAdapter();
            base.OnDisconnected(false);
        }

        /// <summary>
        /// Errors arriving while a connect is still pending end the connection attempt. Once
        /// connected, errors are only logged and the connection stays up.
        /// </summary>
        private void OnConnectionError(ErrorMessage message)
        {
            if (_isConnecting)
                RiseConnectionError(message.Error);
            else
                LoggerHelper.LogError(this, @"REST error received", message.Error, true);
        }

        /// <summary>
        /// Tears down the adapter, raises the error to the base, and reports a disconnect whose
        /// flag is true only when the user did not disconnect and no connect is in progress.
        /// </summary>
        private void RiseConnectionError(Exception error)
        {
            LoggerHelper.LogError(this, LocalizedStrings.Str2959Params1, error, true);

            CloseMessageAdapter();
            base.RaiseError(error);
            base.OnDisconnected(!_isManualDisconnected && !_isConnecting);
        }

        private void OnSubscriptionOnlineMessage(SubscriptionOnlineMessage message)
        {
            ProcessSubResponse(message.OriginalTransactionId, null);
        }

        private void OnSubscriptionResponseMessage(SubscriptionResponseMessage message)
        {
            ProcessSubResponse(message.OriginalTransactionId, message.Error);
        }

        private void OnSubscriptionFinishedMessage(SubscriptionFinishedMessage message)
        {
            ProcessSubResponse(message.OriginalTransactionId, null);
        }

        /// <summary>
        /// The registration is removed whatever the outcome. A security lookup reply releases any
        /// searches waiting for securities. Market data replies are passed on to error logging. An
        /// id that is not registered, or that belongs to a portfolio or order request, gives null
        /// in the cast and is dropped.
        /// </summary>
        private void ProcessSubResponse(long originalTransactionId, Exception error)
        {
            var subMessage = _transactionIdSubscriptionMessage.TryGetAndRemove(originalTransactionId);

            if (!(subMessage is SecurityLookupMessage)) //marketDataMessage
            {
                var mdMsg = subMessage as MarketDataMessage;

                if (mdMsg == null)
                    return;

                RaiseSubscriptionResult(mdMsg, error);
            }
            else // SecurityLookupMessage
                ProcessSecurities();
        }

        /// <summary>
        /// The security is keyed by GetSecurityId, and the "code@exchange" string is passed
        /// alongside the key. Code, exchange, instrument and type are set only on the first call
        /// for a security, while tick size, lot size and expiry are refreshed on every message.
        /// </summary>
        protected virtual void OnSecurityMessage(SecurityMessage message)
        {
            var type = GetSecType(message);
            var code = ToLocalSecurityCode(message.SecurityId);
            var exchange = ToLocalExchange(message.SecurityId, type);

            ProcessSecurity(GetSecurityId(message.SecurityId), $"{code}@{exchange}", message, (sMsg, firstTime, sec) =>
            {
                if(firstTime)
                {
                    sec.Code = code;
                    sec.Exchange = exchange;
                    sec.Instrument = code;
                    sec.Type = type;
                }
                // When the exchange gives no step, both tick size and lot size default to new
                // decimal(1, 0, 0, false, 8), which is 1 scaled by 10^-8, or 0.00000001. Tick cost
                // always mirrors tick size here.
                sec.TickSize = sMsg.PriceStep ?? new decimal(1, 0, 0, false, 8);
                sec.TickCost = sec.TickSize;
                sec.LotSize = sMsg.VolumeStep ?? new decimal(1, 0, 0, false, 8);

                if (sMsg.ExpiryDate.HasValue)
                {
                    sec.Expiration = sMsg.ExpiryDate.Value.DateTime;
                }
            });
        }

        protected abstract SecType GetSecType(SecurityMessage message);
        protected abstract string ToLocalSecurityCode(Messages.SecurityId securityId);
        protected abstract string ToExchangeSecurityCode(Security security);
        protected abstract string ToLocalExchange(Messages.SecurityId securityId, SecType securityType);
        protected abstract Messages.SecurityId CreateSecurityId(Security security);

        /// <summary>
        /// Called when the security lookup completes. Setting the flag first makes each queued
        /// request answer directly in ProcessSecurity and not re-queue itself, and the list is
        /// cleared afterwards.
        /// </summary>
        private void ProcessSecurities()
        {
            _isHistoryOnline = true;

            foreach (var mes in _searchSecurities)
            {
                ProcessSecurity(mes);
            }
            _searchSecurities.Clear();
        }

        /// <summary>
        /// Requests that arrive before the lookup completes are parked and answered later by
        /// ProcessSecurities. An empty result is reported as an error, and any exception is logged
        /// and reported with an empty security list.
        /// </summary>
        private void ProcessSecurity(SecurityFilterMessage message)
        {
            var filter = message.GetSecurityFilter();

            try
            {
                if (!_isHistoryOnline)
                {
                    _searchSecurities.Add(message);
                    return;
                }

                var securities = FilterSecurities(filter).ToArray();
                var error = securities.Length == 0 ? new Exception(LocalizedStrings.Str2967) : null;

                RaiseSearchSecuritiesResult(filter, error, securities);

            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, LocalizedStrings.Str724, ex, true);
                RaiseSearchSecuritiesResult(filter, ex, Enumerable.Empty<Security>());
            }
        }

        protected abstract IEnumerable<Security> FilterSecurities(SecurityFilter filter);

        /// <summary>
        /// Successful subscriptions produce no callback. Only failures are logged, with the local
        /// security code and the data type.
        /// </summary>
        private void RaiseSubscriptionResult(MarketDataMessage mdMessage, Exception error)
        {
            if (error == null)
                return;

            var securityCode = GetSecurityId(mdMessage.SecurityId);
            LoggerHelper.LogError(this, $"Error series subscribe for {securityCode}/{mdMessage.DataType}.", error, true);
        }

        /// <summary>
        /// Only makes sure the portfolio exists under its name. The callback does nothing.
        /// </summary>
        private void OnPortfolioMessage(PortfolioMessage message) => ProcessPortfolio(message.PortfolioName, message.PortfolioName, message, (_, __) =>{});

        /// <summary>
        /// Money changes update portfolio totals, while all other position changes go to the
        /// per-security position path.
        /// </summary>
        private void OnPositionChangeMessage(PositionChangeMessage message)
        {
            if (message.IsMoney())
                UpdatePortfolio(message);
            else
                OnPositionChanged(message);
        }

        /// <summary>
        /// Copies each known change key onto the portfolio. Keys not listed are ignored, so a
        /// message without a key leaves that portfolio field unchanged.
        /// </summary>
        private void UpdatePortfolio(PositionChangeMessage message)
        {
            ProcessPortfolio(message.PortfolioName, message.PortfolioName, message, (pMsg, portfolio) =>
            {
                foreach (var change in message.Changes)
                {
                    switch (change.Key)
                    {
                        case PositionChangeTypes.CurrentValue:
                            portfolio.Balance = (decimal)change.Value;
                            break;
                        case PositionChangeTypes.BlockedValue:
                            portfolio.BlockedMargin = (decimal)change.Value;
                            break;
                        case PositionChangeTypes.UnrealizedPnL:
                            portfolio.OpenPnL = (decimal)change.Value;
                            break;
                        case PositionChangeTypes.RealizedPnL:
                            portfolio.ClosedPnL = (decimal)change.Value;
                            break;
                        case PositionChangeTypes.Leverage:
                            portfolio.Leverage = (decimal)change.Value;
                            break;
                        case PositionChangeTypes.Commission:
                            portfolio.Commission = (decimal)change.Value;
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Fields missing from the message stay null when passed to manager.Update, and its result
        /// is returned to ProcessPosition. Derived classes can override this to read other keys.
        /// </summary>
        protected virtual void OnPositionChanged(PositionChangeMessage message) => ProcessPosition(message.PortfolioName, GetSecurityId(message.SecurityId), message, (pMsg, firstUpdate, manager) =>
        {
            decimal? currentValue = null;
            decimal? averagePrice = null;
            decimal? unrealizedPnl = null;
            decimal? realizedPnl = null;

            foreach (var change in message.Changes)
            {
                switch (change.Key)
                {
                    case PositionChangeTypes.CurrentValue:
                        currentValue = (decimal)change.Value;
                        break;
                    case PositionChangeTypes.UnrealizedPnL:
                        unrealizedPnl = (decimal)change.Value;
                        break;
                    case PositionChangeTypes.RealizedPnL:
                        realizedPnl = (decimal)change.Value;
                        break;
                    case PositionChangeTypes.AveragePrice:
                        averagePrice = (decimal)change.Value;
                        break;
                }
            }

            return manager.Update(currentValue, averagePrice, unrealizedPnl, realizedPnl);
        });

        /// <summary>
        /// Only tick trades and transaction reports are handled. Other execution types are dropped
        /// without logging.
        /// </summary>
        private void OnExecutionMessage(ExecutionMessage message)
        {
            switch (message.ExecutionType)
            {
                case ExecutionTypes.Tick:
                    OnTickTrade(message);
                    break;
                case ExecutionTypes.Transaction:
                    OnOrderUpdate(message);
                    break;
            }
        }

        /// <summary>
        /// One execution report can carry both order state and a fill. Order info is applied before
        /// the trade, so the trade is processed after the order has been updated.
        /// </summary>
        private void OnOrderUpdate(ExecutionMessage message)
        {
            if (message.HasOrderInfo)
                OnOrderUpdate1(message);

            if (message.HasTradeInfo)
                OnOrderUpdate2(message);
        }

        /// <summary>
        /// The time is computed once and shared by both sides. A bid or ask depth entry is built
        /// only when that side's best price is present, and the matching volume field is read
        /// alongside it.
        /// </summary>
        private void OnLevel1ChangeMessage(Level1ChangeMessage message)
        {
            var securityCode = GetSecurityId(message.SecurityId);
            var time = GetTime(message);

            ProcessSecurity(securityCode, (security => { ProcessLevel1(message, security); }));

            if (message.Changes.ContainsKey(Level1Fields.BestBidPrice))
                ProcessBestBidAsk(securityCode, EnumMappingExtensions.ToMarketDepthFromLevel1(message, MarketDataType.Bid, time, Level1Fields.BestBidPrice, Level1Fields.BestBidVolume));

            if (message.Changes.ContainsKey(Level1Fields.BestAskPrice))
                ProcessBestBidAsk(securityCode, EnumMappingExtensions.ToMarketDepthFromLevel1(message, MarketDataType.Ask, time, Level1Fields.BestAskPrice, Level1Fields.BestAskVolume));
        }

        /// <summary>
        /// Copies only the fields present in the change set, leaving the others as they were.
        /// VolumeStep maps to LotSize and StepPrice to TickCost.
        /// </summary>
        private void ProcessLevel1(Level1ChangeMessage message, Security security)
        {
            if (message.Changes.TryGetValue(Level1Fields.PriceStep, out var value))
                security.TickSize = (decimal)value;

            if (message.Changes.TryGetValue(Level1Fields.StepPrice, out value))
                security.TickCost = (decimal)value;

            if (message.Changes.TryGetValue(Level1Fields.MinPrice, out value))
                security.MinPrice = (decimal)value;

            if (message.Changes.TryGetValue(Level1Fields.MaxPrice, out value))
                security.MaxPrice = (decimal)value;

            if (message.Changes.TryGetValue(Level1Fields.OpenInterest, out value))
                security.OpenInterest = (decimal)value;

            if (message.Changes.TryGetValue(Level1Fields.VolumeStep, out value))
                security.LotSize = (decimal)value;
        }

        /// <summary>
        /// A missing trade id, price or volume becomes 0. The open interest recorded on the
        /// security is attached to each tick.
        /// </summary>
        private void OnTickTrade(ExecutionMessage message)
        {
            var securityCode = GetSecurityId(message.SecurityId);
            var id = message.TradeId ?? 0L;
            var time = GetTime(message);
            var dir = EnumMappingExtensions.ToTradeDirectionFromMessage(message);
            var price = message.TradePrice ?? 0;
            var vol = message.TradeVolume ?? 0;
            ProcessSecurity(securityCode, (security => ProcessTick(security, id, time, dir, price, vol, string.Empty, security.OpenInterest)));
        }

        /// <summary>
        /// Each bid and ask level is merged into the stored book for the security before the whole
        /// book is returned. The quote time is taken once per message.
        /// </summary>
        private void OnQuoteChangeMessage(StockSharp.Messages.QuoteChangeMessage message)
        {
            var securityCode = GetSecurityId(message.SecurityId);

            ProcessMarketDepths(securityCode, security =>
            {
                var time = GetTime(message, null);

                foreach (var quote in message.Bids)
                    _marketDepths.UpdateDepth(security, EnumMappingExtensions.ToMarketDepthFromQuote(quote, security, time, MarketDataType.Bid));
                foreach (var quote in message.Asks)
                    _marketDepths.UpdateDepth(security, EnumMappingExtensions.ToMarketDepthFromQuote(quote, security, time, MarketDataType.Ask));
                return _marketDepths.GetDepths(security);
            });
        }
        #endregion

        #region Работа с сообщениями

        /// <summary>
        /// The reply to this lookup is what sets _isHistoryOnline through ProcessSubResponse.
        /// </summary>
        private void RequestSecurities()
        {
            var requestSecurities = new SecurityLookupMessage { TransactionId = NextTransId() };
            RegisterAdapterMessage(requestSecurities);
            _adapterWrapper.Enqueue(requestSecurities);
        }
        private void RequestPortfolios()
        {
            var requestPortfolios = new PortfolioLookupMessage { TransactionId = NextTransId(), IsSubscribe = true };
            RegisterAdapterMessage(requestPortfolios);
            _adapterWrapper.Enqueue(requestPortfolios);
        }

        private void RequestOrders()
        {
            var requestOrders = new OrderStatusMessage { TransactionId = NextTransId(), IsSubscribe = true };
            RegisterAdapterMessage(requestOrders);
            _adapterWrapper.Enqueue(requestOrders);
        }

        /// <summary>
        /// Each request is registered before it is queued, so the entry already exists if the
        /// adapter answers at once.
        /// </summary>
        private void RegisterAdapterMessage(Messages.ISubscriptionMessage message)
        {
            _transactionIdSubscriptionMessage.Add(message.TransactionId, message);
        }

        private long NextTransId()
        {
            return IdGenerator.GetLong();
        }
        #endregion

        #region Торговля

        /// <summary>
        /// The order's ExtId becomes the transaction id, which later execution reports carry back
        /// as TransactionId or OriginalTransactionId. Orders are always sent with PutInQueue. Stop
        /// and stop-limit orders also get an exchange-specific condition from CreateOrderCondition.
        /// </summary>
        protected override void OnRegisterOrder(Order order)
        {
            var message = new OrderRegisterMessage
            {
                TransactionId = order.ExtId,
                PortfolioName = order.Portfolio.AccountID,
                SecurityId = CreateSecurityId(order.Security),
                Side = EnumMappingExtensions.ToSides(order.Direction),
                Price = GetPrice(order),
                Volume = order.QuantityToFill,
                OrderType = EnumMappingExtensions.ToObvenoOrderTypes(order.Type),
                Comment = order.Comment,
                TimeInForce = Messages.TimeInForce.PutInQueue,
                TillDate = GetExpiryDate(order),
            };

            switch (order.Type)
            {
                case OrderTypes.Stop:
                case OrderTypes.StopLimit:
                    message.Condition = CreateOrderCondition(order);
                    break;
            }
            _adapterWrapper.Enqueue(message);
        }

        protected abstract OrderCondition CreateOrderCondition(Order order);

        /// <summary>
        /// extId is the new transaction id of the cancel request, and OriginalTransactionId points
        /// back to the order's own ExtId. The order id is sent both as parsed from its string id
        /// and as the string itself, and the volume sent is the unfilled quantity.
        /// </summary>
        protected override void OnCancelOrder(Order order, long extId)
        {
            var message = new OrderCancelMessage
            {
                TransactionId = extId,
                PortfolioName = order.Portfolio.AccountID,
                SecurityId = CreateSecurityId(order.Security),
                OriginalTransactionId = order.ExtId,
                OrderId = order.Id.ToInt64Invariant(NumberStyles.Integer),
                OrderStringId = order.Id,
                Volume = order.Unfilled,
                Side = EnumMappingExtensions.ToSides(order.Direction)
            };

            _adapterWrapper.Enqueue(message);
        }

        /// <summary>
        /// When the adapter accepts OrderReplace, the old order is identified by its id and ExtId,
        /// and the replacement carries the new order's fields under its own ExtId. Otherwise the
        /// base implementation handles the change.
        /// </summary>
        protected override void OnModifyOrder(Order order, Order newOrder)
        {
            if (IsSupportModifyOrder())
            {
                var message = new OrderReplaceMessage
                {

                    TransactionId = newOrder.ExtId,
                    OldOrderId = order.Id.ToInt64Invariant(NumberStyles.Integer),
                    OldOrderStringId = order.Id,
                    OriginalTransactionId = order.ExtId,
                    PortfolioName = newOrder.Portfolio.AccountID,
                    SecurityId = CreateSecurityId(newOrder.Security),
                    Side = EnumMappingExtensions.ToSides(newOrder.Direction),
                    Price = newOrder.Price,
                    Volume = newOrder.QuantityToFill,
                    OrderType = EnumMappingExtensions.ToObvenoOrderTypes(newOrder.Type),
                    Comment = newOrder.Comment,
                    TimeInForce = Messages.TimeInForce.PutInQueue,
                    TillDate = GetExpiryDate(newOrder)
                };

                _adapterWrapper.Enqueue(message);
                return;
            }
            base.OnModifyOrder(order, newOrder);
        }

        /// <summary>
        /// Only limit and stop-limit orders send their price. Market, stop and any other type send
        /// 0, so a stop order's trigger level has to travel in its condition.
        /// </summary>
        protected virtual decimal GetPrice(Order order)
        {
            switch (order.Type)
            {
                case OrderTypes.Market:
                    return decimal.Zero;
                case OrderTypes.Limit:
                case OrderTypes.StopLimit:
                    return order.Price;
                default:
                    return decimal.Zero;
            }
        }

        protected virtual DateTime? GetExpiryDate(Order order) => order.ExpiryDate;

        /// <summary>
        /// Reads the current adapter, so it is only valid between CreateMessageAdapter and
        /// CloseMessageAdapter.
        /// </summary>
        protected virtual bool IsSupportModifyOrder() => _adapter.SupportedInMessages.Contains(MessageTypes.OrderReplace);

        /// <summary>
        /// Reports without a TransactionId are matched by OriginalTransactionId. When the report
        /// names both portfolio and security, the order is looked up under those as well and its
        /// direction is taken from the message. Otherwise it is matched by transaction id alone. A
        /// report carrying an error goes to ProcessOrderError.
        /// </summary>
        private void OnOrderUpdate1(ExecutionMessage message)
        {
            LoggerHelper.LogInfo(this, "Орер обновлен {0}", message);

            var transId = message.TransactionId;

            if (transId == 0)
                transId = message.OriginalTransactionId;

            if (message.Error == null)
            {
                var portfolioName = message.PortfolioName;
                var securityId = GetSecurityId(message.SecurityId);

                if(!portfolioName.IsNullOrWhiteSpace() && !securityId.IsNullOrWhiteSpace()){
                    ProcessOrder(portfolioName, securityId, transId, message, (execMsg, firstTime, order) =>
                    {
                        order.Direction = EnumMappingExtensions.ToObvenoOrderDirections(execMsg.Side);
                        ProcessOrder(order, message);
                    });
                }
                else
                {
                    ProcessOrder(transId, message, (execMsg, order) =>
                    {
                        ProcessOrder(order, message);
                    });
                }
            }
            else
                ProcessOrderError(transId, message.Error.Message);
        }

        /// <summary>
        /// Each field is changed only when the report carries it, and an order price of 0 counts as
        /// missing. When both ids are present, the string id is applied last and wins.
        /// </summary>
        private void ProcessOrder(Order order, ExecutionMessage message)
        {
            order.Time = GetTime(message, order.Security);

            if (message.OrderId != null)
                order.Id = message.OrderId.Value.ToInvariantString();
            if (message.OrderStringId != null)
                order.Id = message.OrderStringId;
            if (message.OrderType != null)
                order.Type = EnumMappingExtensions.ToObvenoOrderTypes(message.OrderType.Value);
            if (message.OrderPrice != 0)
                order.Price = message.OrderPrice;
            if (message.OrderVolume != null)
                order.QuantityToFill = message.OrderVolume.Value;
            if (message.Balance != null)
                order.Unfilled = message.Balance.Value;
            if (message.OrderState != null)
                order.State = EnumMappingExtensions.ToObvenoOrderStates(message.OrderState.Value);

            // A Done order with no balance in the report and an unfilled quantity of 0 gets
            // Unfilled set to QuantityToFill. For example, an order for 5 that is reported Done
            // with no balance ends with Unfilled 5.
            if (message.Balance == null && order.State == OrderStates.Done && order.Unfilled == 0)
                order.Unfilled = order.QuantityToFill;
        }

        /// <summary>
        /// Fills are tied to their order through OriginalTransactionId. A missing trade id becomes
        /// the string "0", and a missing price or volume becomes 0.
        /// </summary>
        private void OnOrderUpdate2(ExecutionMessage message)
        {
            var transId = message.OriginalTransactionId;
            var tradeId = Utils.Common.StringExtensions.ToInvariantString(message.TradeId ?? 0L);

            ProcessMyTrade(transId, tradeId, message, (execMsg, trade) =>
            {
                trade.Time = GetTime(message, trade.Security);
                trade.Price = message.TradePrice ?? 0;
                trade.Volume = message.TradeVolume ?? 0;
            });
        }

        #endregion
    }
}
