/*
 * Connects to Bitfinex over WebSockets, turning its channel messages into securities, market data,
 * portfolios, positions and orders for the base connector. Initialize opens a single account
 * channel; when it opens, an auth request goes out, and a successful auth reply creates the
 * exchange and margin portfolios and reports the connector as connected. Market data subscriptions
 * share a pool of extra channels, each serving up to forty subscriptions. Every channel's messages
 * are queued with Enqueue and later dispatched by type in OnProcess. Order ids from the exchange
 * are tied to local ids through an OrderIdMapper, and a watchdog timer tears everything down when
 * the account channel stays closed.
 */
namespace BRARIVIA.Bitfinex
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Authentication;
    using System.Text;
    using OBVENO.DataFeedsCore;
    using Utils.Common;
    using Utils.Common.Collections;
    using Utils.Common.Collections.Synchronized;
    using Utils.Common.Logging;
    using BRARIVIA.Bitfinex.SystemMessages;
    using BRARIVIA.Bitfinex.WebSocket.Common;
    using BRARIVIA.Bitfinex.WebSocket.V2;
    using BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels;
    using V2 = BRARIVIA.Bitfinex.WebSocket.V2;
    using V2Ticker = BRARIVIA.Bitfinex.WebSocket.V2.Ticker;

    public partial class BitfinexConnector : BaseConnector<BaseResponse, string, string>
    {
        /// <summary>
        /// Links exchange order ids to local order ids. Orders this connector places carry their
        /// local id to the exchange; orders it never placed get a fresh id from the generator the
        /// first time their exchange id is seen.
        /// </summary>
        private sealed class OrderIdMapper
        {
            private readonly IIdGenerator idGenerator;
            private readonly HashSet<long> localIds = new HashSet<long>();
            /// <summary>
            /// Key is the exchange order id and value is the local id. A later MapOrderId call for
            /// the same exchange id replaces the stored value.
            /// </summary>
            private readonly Dictionary<long, long> exchangeIds = new Dictionary<long, long>();

            public OrderIdMapper(IIdGenerator idGenerator)
            {
                this.idGenerator = idGenerator;
            }

            public void RegisterOrderId(long localId)
            {
                this.localIds.Add(localId);
            }

            public long GetOrCreateLocalId(long exchangeId)
            {
                // For an exchange id not yet known, a new id is drawn from the generator and
                // stored, so every later fill or update for that exchange id resolves to the same
                // local id.
                return this.exchangeIds.GetOrAdd(exchangeId, _ => this.idGenerator.GetLong());
            }

            public void MapOrderId(long exchangeId, long localId)
            {
                // Overwrites whatever GetOrCreateLocalId may have made up earlier for this
                // exchange id, so the client-supplied local id takes precedence from then on.
                this.exchangeIds[exchangeId] = localId;
                this.RegisterOrderId(localId);
            }
        }

        /// <summary>
        /// Set true by Initialize and false by ProcessAuthOk and ProcessAuthFailure.
        /// OnAccountSocketDisconnected and the watchdog read it, together with needReconnect, to
        /// pick how a dropped account channel is handled.
        /// </summary>
        private bool isAuthenticated;
        /// <summary>
        /// Set true only by DeInitialize, so a close that follows a requested disconnect goes
        /// straight to OnDisconnected instead of waiting on the watchdog. It is cleared again after
        /// each account channel close.
        /// </summary>
        private bool needReconnect;
        private string key;
        private string secret;
        private string marginAccount;
        private string exchangeAccount;
        private bool placePostOnlyLimitOrders;
        /// <summary>
        /// Created anew in Initialize, so id mappings from an earlier session do not carry over
        /// across reconnects.
        /// </summary>
        private OrderIdMapper orderIdStorage;
        /// <summary>
        /// Fires every 30 seconds once reset. Its handler gives up on the session only when the
        /// account channel is still not open at that moment.
        /// </summary>
        private ResettableTimer watchdogTimer;
        /// <summary>
        /// The one authenticated channel. It carries auth, order requests, wallet, position, order
        /// and own-trade updates, and it is pinged on every heartbeat.
        /// </summary>
        private BitfinexWebSocketClient accountsChannel;

        /// <summary>
        /// Maps a (security, subscription type) pair to the channel serving it and the action that
        /// sends the subscribe request. The action is kept so it can be replayed whenever that
        /// channel opens again.
        /// </summary>
        private readonly Dictionary<Tuple<Security, SubscriptionType>, Tuple<BitfinexWebSocketClient, Action<BitfinexWebSocketClient>>> activeChannelsBySecurity;
        /// <summary>
        /// Pool of market data channels. Each channel's reconnect count is used here as the number
        /// of subscriptions placed on it.
        /// </summary>
        private readonly SyncList<BitfinexWebSocketClient> activeChannels;
        /// <summary>
        /// Guards activeChannelsBySecurity, which is reached from subscribe and unsubscribe calls
        /// and from channel opened callbacks.
        /// </summary>
        private readonly SyncRoot activeChannelsSync;

        public string Key
        {
            get => this.key;
            set => this.key = value;
        }

        public string Secret
        {
            get => this.secret;
            set => this.secret = value;
        }

        public string MarginAccount
        {
            get => this.marginAccount;
            set => this.marginAccount = value;
        }

        public string ExchangeAccount
        {
            get => this.exchangeAccount;
            set => this.exchangeAccount = value;
        }

        public bool PlacePostOnlyLimitOrders
        {
            get => this.placePostOnlyLimitOrders;
            set => this.placePostOnlyLimitOrders = value;
        }

        public BitfinexConnector()
        {
            this.activeChannelsBySecurity = new Dictionary<Tuple<Security, SubscriptionType>, Tuple<BitfinexWebSocketClient, Action<BitfinexWebSocketClient>>>();
            this.activeChannels = new SyncList<BitfinexWebSocketClient>();
            this.activeChannelsSync = new SyncRoot();

            // Pings go out from OnSendHeartbeat, presumably at intervals derived from this timeout
            // by the base class.
            this.HeartbeatTimeout = TimeSpan.FromSeconds(30);
            this.LoggerName = ResourceStrings.LookupString(106670131);
            this.MarginAccount = ResourceStrings.LookupString(106670116);
            this.ExchangeAccount = ResourceStrings.LookupString(106670103);
        }

        /// <summary>
        /// Only positions on the margin account get opened PnL calculated; exchange-account
        /// positions are plain wallet balances and keep the default manager settings.
        /// </summary>
        protected override ISecurityPositionManager CreatePositionManager(Position position)
        {
            var manager = new SecurityPositionManager(this, position);

            if (position.Portfolio.AccountID.CompareInvariant(this.MarginAccount))
            {
                manager.CalculateOpenedPnL = true;
            }

            return manager;
        }

        /// <summary>
        /// Key and Secret are both required for the auth request sent once the account channel
        /// opens, so a missing value fails here, before any channel is created.
        /// </summary>
        protected override void OnConnect()
        {
            if (this.Key.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(this.Key));
            }

            if (this.Secret.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(this.Secret));
            }

            this.Initialize();
        }

        protected override void OnDisconnect()
        {
            this.DeInitialize();
        }

        /// <summary>
        /// Besides reporting the error, this tears the session down through DeInitialize. An auth
        /// failure therefore stops every channel.
        /// </summary>
        private void RaiseError(Exception exception)
        {
            base.RaiseError(exception);
            this.OnDisconnect();
        }

        /// <summary>
        /// Dispatches each queued message by its channel type. Symbol names, ticker data and any
        /// type not listed throw, because they must not reach this queue. Funding messages are
        /// logged and dropped, Rest and ChannelDisconnected are ignored, and REST order messages
        /// only log an error.
        /// </summary>
        protected override void OnProcess(BaseResponse message)
        {
            switch (message.ChannelType)
            {
                case MessageChannelTypes.SymbolNames:
                case MessageChannelTypes.TickersData:
                default:
                    throw new ArgumentOutOfRangeException(nameof(message.ChannelType), message.ChannelType, "Should be processed in another place");

                case MessageChannelTypes.SymbolDetails:
                    this.ProcessSymbolDetailsResponse((SymbolDetailsMessage)message);
                    break;

                case MessageChannelTypes.SecurityFilter:
                    this.ProcessSecurityFilter((SecurityFilterResponse)message);
                    break;

                case MessageChannelTypes.AuthOk:
                    this.ProcessAuthOk((AuthOkResponse)message);
                    break;

                case MessageChannelTypes.AuthFail:
                    this.ProcessAuthFailure((AuthFailureResponse)message);
                    break;

                case MessageChannelTypes.NotParsedResponse:
                    this.ProcessNotParsedMessage((NotParsedResponse)message);
                    break;

                case MessageChannelTypes.Info:
                    this.ProcessInfoResponse((InfoWebResponse)message);
                    break;

                case MessageChannelTypes.ChannelMessage:
                    this.ProcessChannelMessage((ChannelMessage)message);
                    break;

                case MessageChannelTypes.ChannelError:
                    this.ProcessErrorResponse((ErrorResponse)message);
                    break;

                case MessageChannelTypes.ChannelException:
                    this.ProcessChannelException((ExceptionResponse)message);
                    break;

                case MessageChannelTypes.Pong:
                    this.ProcessPongResponse((PongResponse)message);
                    break;

                case MessageChannelTypes.BookResponse:
                    this.ProcessBookResponse((V2.Book.ResponseRaw)message);
                    break;

                case MessageChannelTypes.BookSnapshot:
                    this.ProcessBookUpdate((DataWebSocketResponse<V2.Book.UpdateRaw[]>)message);
                    break;

                case MessageChannelTypes.BookUpdate:
                    this.ProcessBookUpdate((DataWebSocketResponse<V2.Book.UpdateRaw>)message);
                    break;

                case MessageChannelTypes.TradeResponse:
                    this.ProcessTradeResponse((V2.Trade.ResponseRaw)message);
                    break;

                case MessageChannelTypes.TradeSnapshot:
                    this.ProcessTradeUpdate((DataWebSocketResponse<V2.Trade.UpdateRaw[]>)message);
                    break;

                case MessageChannelTypes.TradeUpdate:
                    this.ProcessTradeUpdate((DataWebSocketResponse<V2.Trade.UpdateRaw>)message);
                    break;

                case MessageChannelTypes.TickerResponse:
                    this.ProcessTickerResponse((V2Ticker.ResponseRaw)message);
                    break;
                // Snapshot and update tickers have the same payload shape, so both go through
                // ProcessTickerUpdate.
                case MessageChannelTypes.TickerSnapshot:
                case MessageChannelTypes.TickerUpdate:
                    this.ProcessTickerUpdate((DataWebSocketResponse<V2Ticker.UpdateRaw>)message);
                    break;

                case MessageChannelTypes.PositionSnapshot:
                    this.ProcessPositionSnapshot((PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Positions.Snapshot[]>)message);
                    break;
                case MessageChannelTypes.PositionUpdate:
                    this.ProcessPositionUpdate((PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Positions.Update>)message);
                    break;
                case MessageChannelTypes.WalletsSnapshot:
                    this.ProcessWalletsSnapshot((PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Wallets.Update[]>) message);
                    break;
                case MessageChannelTypes.WalletsUpdate:
                    this.ProcessWalletsUpdate((PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Wallets.Update>)message);
                    break;

                case MessageChannelTypes.MyTradeTe:
                    this.ProcessMyTradeTeUpdate((PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Trade.UpdateTe>)message);
                    break;
                case MessageChannelTypes.MyTradeTu:
                    this.ProcessMyTradeTuUpdate((PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Trade.UpdateTu>)message);
                    break;

                case MessageChannelTypes.OrdersSnapshot:
                    this.ProcessMyOrdersSnapshot((PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Orders.Snapshot[]>)message);
                    break;

                // A single order snapshot arrives as a message of its own rather than wrapped in a
                // data response, so it is cast straight to Snapshot.
                case MessageChannelTypes.OrdersSnapshotSingle:
                    this.ProcessMyOrdersSnapshot((V2.AuthenticatedChannels.Orders.Snapshot)message);
                    break;

                case MessageChannelTypes.OrderUpdate:
                    this.ProcessMyOrderUpdate((PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Orders.Update>)message);
                    break;

                case MessageChannelTypes.OrderNotification:
                    this.ProcessOrderNotification((PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Orders.Notification>)message);
                    break;

                case MessageChannelTypes.FundingOffersSnapshot:
                case MessageChannelTypes.FundingOffersUpdate:
                case MessageChannelTypes.FundingCreditsSnapshot:
                case MessageChannelTypes.FundingCreditsUpdate:
                case MessageChannelTypes.FundingLoansSnapshot:
                case MessageChannelTypes.FundingLoansUpdate:
                case MessageChannelTypes.FundingTradesSnapshot:
                case MessageChannelTypes.FundingTradesUpdate:
                    this.ProcessSkippedMessage(message);
                    break;

                case MessageChannelTypes.Rest:
                case MessageChannelTypes.ChannelDisconnected:
                    break;

                case MessageChannelTypes.OrderNewRest:
                case MessageChannelTypes.OrderReplaceRest:
                case MessageChannelTypes.OrderCancelRest:
                    LoggerHelper.LogError(this, ResourceStrings.LookupString(106670193));
                    break;
            }
        }

        /// <summary>
        /// The account channel is pinged first, then every pooled market data channel. Cache is
        /// iterated, so channels added or removed during the loop do not disturb it.
        /// </summary>
        protected override void OnSendHeartbeat()
        {
            this.accountsChannel.SendPing();

            foreach (var channel in this.activeChannels.Cache)
            {
                channel.SendPing();
            }
        }

        private void ProcessPongResponse(PongResponse response)
        {
            LoggerHelper.LogDebug(this, "PONG cid {0} on {1}", response.Cid, BitfinexExtensions.FromUnixMilliseconds(response.Ts));
        }

        /// <summary>
        /// Nothing is done when the WebSocket is no longer connected, so a late auth reply cannot
        /// mark a closed session as connected.
        /// </summary>
        private void ProcessAuthOk(AuthOkResponse message)
        {
            LoggerHelper.LogInfo(this, "User '{0}' successfully authenticated: {1}", message.UserId, message);

            if (!this.IsWebSocketConnected())
            {
                return;
            }

            this.isAuthenticated = false;

            // Both portfolios are created with no-op match actions, so they exist before any
            // wallet, position or order update refers to them; only then is the connection
            // reported.
            this.ProcessPortfolio<BaseResponse>(this.ExchangeAccount, this.ExchangeAccount, null, (_, __) => { });
            this.ProcessPortfolio<BaseResponse>(this.MarginAccount, this.MarginAccount, null, (_, p) => { });
            this.OnConnected();
        }

        /// <summary>
        /// RaiseError also disconnects through OnDisconnect. The flag is cleared afterwards, so the
        /// watchdog and close handler see an unauthenticated state.
        /// </summary>
        private void ProcessAuthFailure(AuthFailureResponse message)
        {
            var messageError = $"Authentication failure: {message.Code}{message.Message}.";
            LoggerHelper.LogInfo(this, messageError);
            this.RaiseError(new AuthenticationException(messageError));
            this.isAuthenticated = false;
        }

        /// <summary>
        /// Null is tolerated and ignored. Every other error is logged in full, and responses whose
        /// raw text contains the looked-up marker are also logged as an invalid symbol or pair.
        /// </summary>
        private void ProcessErrorResponse(ErrorResponse? message)
        {
            if (message == null)
            {
                return;
            }

            LogErrorResponseInformation(message);

            if (message.RawResponse.Contains(ResourceStrings.LookupString(106670349)))
            {
                this.HandleUnknownPairException(message);
            }
        }

        /// <summary>
        /// Code and Message appear in the log line only when they hold non-blank text. Event and
        /// the raw response are always included.
        /// </summary>
        private void LogErrorResponseInformation(ErrorResponse message)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("Event: {0}. ", message.Event);
            if (!message.ErrorCode.IsNullOrWhiteSpace())
            {
                sb.AppendFormat("Code: {0}. ", message.ErrorCode);
            }

            if (!message.Message.IsNullOrWhiteSpace())
            {
                sb.AppendFormat("Message: {0}. ", message.Message);
            }

            sb.AppendFormat("Raw response: {0}", message.RawResponse);
            LoggerHelper.LogError(this, "Socket Error: {0}", sb);
        }

        private void HandleUnknownPairException(ErrorResponse message)
        {
            LoggerHelper.LogError(this, "Symbol/Pair seems to be invalid: {0}", message.RawResponse);
        }

        private void ProcessChannelException(ExceptionResponse exception)
        {
            LoggerHelper.LogError(
                this,
                $"{exception.Description}{ResourceStrings.LookupString(106670472)}{exception.RawResponse}{ResourceStrings.LookupString(106670562)}{exception.ExistingValue}",
                exception.Exception,
                true);
        }

        private void ProcessChannelMessage(ChannelMessage message)
        {
            LoggerHelper.LogDebug(this, "Channel name : {0}. Response : {1}", message.ChannelName, message.Event);
        }

        private void ProcessNotParsedMessage(NotParsedResponse message)
        {
            LoggerHelper.LogError(this, "Error processing message : {0}", message);
        }

        /// <summary>
        /// An info message with no version is either an error report, when a code is present, or an
        /// unparsed reply. A version that differs from the expected value is logged as an error but
        /// does not stop the connection.
        /// </summary>
        private void ProcessInfoResponse(InfoWebResponse response)
        {
            if (response.Version.IsNullOrEmpty())
            {
                if (!response.Code.IsNullOrEmpty())
                {
                    LoggerHelper.LogError(this, "INFO: Error occured! Code: {0}. Msg: {1}",
                        response.Code, response.Message);
                }
                else
                {
                    LoggerHelper.LogWarn(this, "Failed to parse info response : {0}", response);
                }
            }
            else if (!response.Version.CompareInvariant(ResourceStrings.LookupString(106670674)))
            {
                LoggerHelper.LogError(this, "Invalid firmware version {0}", response.Version);
            }
        }

        private void ProcessSkippedMessage(BaseResponse response)
        {
            LoggerHelper.LogDebug(this, "Received update of type {0} but we doesn't support it", response);
        }

        private void ProcessBookResponse(V2.Book.ResponseRaw response)
        {
        }

        /// <summary>
        /// A single book level becomes a one-element depth array, stamped with the local UTC
        /// receive time because the update carries no timestamp of its own.
        /// </summary>
        private void ProcessBookUpdate(DataWebSocketResponse<V2.Book.UpdateRaw> message)
        {
            this.ProcessMarketDepths(message.SymbolCode, security => new[]
            {
                BitfinexExtensions.ToMarketDepth(message.Data, security, DateTime.UtcNow)
            });
        }

        /// <summary>
        /// For a snapshot, one receive time is taken and shared by every level, so all levels of
        /// that snapshot carry the same time.
        /// </summary>
        private void ProcessBookUpdate(DataWebSocketResponse<V2.Book.UpdateRaw[]> message)
        {
            this.ProcessMarketDepths(message.SymbolCode, security =>
            {
                var time = DateTime.UtcNow;
                return message.Data
                    .Select(update => BitfinexExtensions.ToMarketDepth(update, security, time))
                    .ToArray();
            });
        }

        private void ProcessTradeResponse(V2.Trade.ResponseRaw response)
        {
        }

        private void ProcessTradeUpdate(DataWebSocketResponse<V2.Trade.UpdateRaw> message)
        {
            this.ProcessTradeUpdate(message.SymbolCode, message.Data);
        }

        private void ProcessTradeUpdate(DataWebSocketResponse<V2.Trade.UpdateRaw[]> message)
        {
            foreach (var update in message.Data)
            {
                this.ProcessTradeUpdate(message.SymbolCode, update);
            }
        }

        /// <summary>
        /// Amount is signed. Its sign decides the trade direction and its absolute value becomes
        /// the volume, so an Amount of -0.5 gives a volume of 0.5. Bitfinex trades carry no origin
        /// side or open interest, so empty and zero are passed.
        /// </summary>
        private void ProcessTradeUpdate(string symbolCode, V2.Trade.UpdateRaw update)
        {
            var time = BitfinexExtensions.FromUnixMilliseconds(update.MillisecondTimeStamp);
            var direction = BitfinexExtensions.ToTradeDirection(update.Amount);
            var currentPrice = update.Price;
            var volume = update.Amount.Abs();
            var originSide = string.Empty;
            var openInterest = decimal.Zero;
            this.ProcessTick(symbolCode, update.Id, time, direction, currentPrice, volume, originSide, openInterest);
        }

        /// <summary>
        /// The exchange order id is turned into a local id, creating one if the order has not been
        /// seen, so a fill that arrives before its order update still attaches to one consistent
        /// order. Executed amount is signed, so its absolute value is used as volume.
        /// </summary>
        private void ProcessMyTradeTuUpdate(PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Trade.UpdateTu> message)
        {
            var data = message.Data;
            var id = data.Id.ToInvariantString();
            var orderExchangeId = data.OrderId;
            var orderId = this.orderIdStorage.GetOrCreateLocalId(orderExchangeId);

            this.ProcessMyTrade(orderId, id, data, (trade, myTrade) =>
            {
                myTrade.Price = trade.ExecPrice;
                myTrade.Time = BitfinexExtensions.FromUnixMilliseconds(trade.MtsCreate);
                myTrade.Volume = trade.ExecAmount.Abs();
            });
        }

        private void ProcessMyTradeTeUpdate(PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Trade.UpdateTe> message)
        {
        }

        private void ProcessTickerResponse(V2Ticker.ResponseRaw response)
        {
        }

        /// <summary>
        /// Bid and ask are each reported only when both price and size are present, so a ticker
        /// with a bid but no bid size yields no bid update.
        /// </summary>
        private void ProcessTickerUpdate(DataWebSocketResponse<V2Ticker.UpdateRaw> message)
        {
            var time = DateTime.Now.ToUniversalTime();
            if (message.Data.BestBid.HasValue && message.Data.BidSize.HasValue)
            {
                this.ProcessBestBidAsk(message.SymbolCode,
                    time,
                    MarketDataType.Bid, message.Data.BestBid.Value, message.Data.BidSize.Value, string.Empty);
            }

            if (message.Data.BestAsk.HasValue && message.Data.AskSize.HasValue)
            {
                this.ProcessBestBidAsk(message.SymbolCode,
                    time,
                    MarketDataType.Ask, message.Data.BestAsk.Value, message.Data.AskSize.Value, string.Empty);
            }
        }

        /// <summary>
        /// Each element of a snapshot goes through the same path as a single update.
        /// </summary>
        private void ProcessPositionSnapshot(PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Positions.Snapshot[]> message)
        {
            foreach (var update in message.Data)
            {
                this.ProcessPositionUpdate(update);
            }
        }

        private void ProcessPositionUpdate(PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Positions.Update> message)
        {
            this.ProcessPositionUpdate(message.Data);
        }

        /// <summary>
        /// Every position lands in the margin account under the position's own symbol.
        /// </summary>
        private void ProcessPositionUpdate(V2.AuthenticatedChannels.Positions.PositionData position)
        {
            bool MatchPosition(V2.AuthenticatedChannels.Positions.PositionData innerUpdate, bool added, ISecurityPositionManager currentPosition)
            {
                var qty = innerUpdate.Amount;
                // A flat position gets an average price of zero whatever the base price says, and
                // a missing base price also counts as zero; an Amount of 0 with BasePrice 120
                // gives (0, 0).
                var avgPrice = qty == 0 ? 0 : innerUpdate.BasePrice ?? 0;

                return currentPosition.Update(
                    qty,
                    avgPrice);
            }

            this.ProcessPosition(this.MarginAccount, position.Symbol, position, MatchPosition);
        }

        private void ProcessWalletsSnapshot(PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Wallets.Update[]> message)
        {
            foreach (var update in message.Data)
            {
                this.ProcessWalletsUpdate(message, update);
            }
        }

        private void ProcessWalletsUpdate(PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Wallets.Update> message)
        {
            this.ProcessWalletsUpdate(message, message.Data);
        }

        /// <summary>
        /// Wallet balances are stored as positions of the exchange account. The security code wraps
        /// the currency in two looked-up strings, and no average price is passed, only the balance.
        /// </summary>
        private void ProcessWalletsUpdate(BaseResponse message, V2.AuthenticatedChannels.Wallets.Update balanceUpdate)
        {
            bool MatchProperty(BaseResponse innerUpdate, bool added, ISecurityPositionManager ownPosition)
            {
                return ownPosition.Update(
                    balanceUpdate.Balance,
                    null);
            }

            this.ProcessPosition(this.ExchangeAccount, $"{ResourceStrings.LookupString(106670721)}{balanceUpdate.Currency}{ResourceStrings.LookupString(106670729)}", message, MatchProperty);
        }

        /// <summary>
        /// Every symbol in the response becomes a crypto security whose code is the upper-cased
        /// pair with a looked-up prefix. The code, exchange, instrument and type are set only when
        /// the security is newly added, while tick and lot sizes are refreshed on every update.
        /// </summary>
        private void ProcessSymbolDetailsResponse(SymbolDetailsMessage response)
        {
            foreach (var symbolDetails in response.GetSymbolDetails())
            {
                var convertedSecurityCode = $"{ResourceStrings.LookupString(106670721)}{symbolDetails.Pair.ToUpperInvariant()}";

                void MatchSecurity(SymbolDetails2 details, bool added, Security security)
                {
                    if (added)
                    {
                        security.Code = convertedSecurityCode;
                        security.Exchange = ResourceStrings.LookupString(106670131);
                        security.Instrument = convertedSecurityCode;
                        security.Type = SecType.Crypto;
                    }

                    // Tick size is fixed at 0.00000001 for every pair, and tick cost is taken
                    // equal to it.
                    security.TickSize = 0.00000001m;
                    security.TickCost = security.TickSize;
                    // The lot size comes from the number of digits that GetDigits reports for the
                    // normalized minimum order size. If it reports 3, the lot size is 10^-3, which
                    // is 0.001.
                    var precision = details.MinimumOrderSize.Normalize().GetDigits();
                    security.LotSize = (decimal)Math.Pow(10, -precision);
                }

                this.ProcessSecurity(convertedSecurityCode, $"{convertedSecurityCode}{ResourceStrings.LookupString(106670903)}", symbolDetails, MatchSecurity);
            }
        }

        /// <summary>
        /// Runs on the processing queue, since OnSearchSecurities only enqueues the request. A
        /// failure is logged and still reported to the caller, along with an empty result.
        /// </summary>
        private void ProcessSecurityFilter(SecurityFilterResponse request)
        {
            var filter = request.GetFilter();

            try
            {
                var securities = OBVENO.DataFeedsCore.Extensions.Filter(this.Securities, filter, true, false, false);
                this.RaiseSearchSecuritiesResult(filter, null, securities);
            }
            catch (Exception exception)
            {
                LoggerHelper.LogError(this, "Error processing message : {0}", exception, true);
                this.RaiseSearchSecuritiesResult(filter, exception, Enumerable.Empty<Security>());
            }
        }

        protected override void OnSearchSecurities(SecurityFilter filter)
        {
            var @event = new SecurityFilterResponse();
            @event.SetFilter(filter);
            this.Enqueue(@event);
        }

        /// <summary>
        /// A search by id is turned into a filter carrying only that id and goes through the same
        /// queued path.
        /// </summary>
        protected override void OnSearchSecurities(string securityId)
        {
            this.OnSearchSecurities(new SecurityFilter { Id = securityId });
        }

        /// <summary>
        /// Each requested flag gets its own channel entry: MarketDepth subscribes to the book,
        /// BidAsk to the ticker and Level1 to trades. A combined flag value therefore makes up to
        /// three separate subscriptions.
        /// </summary>
        protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            var securityCode = security.Code;

            if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
            {
                this.StartSubscribingChannel(security, SubscriptionType.MarketDepth, ownChannel =>
                {
                    ownChannel.SendBookRequest(channel => channel.CreateRequest(request => request.Symbol = securityCode));
                });
            }

            if (subscriptionTypes.HasFlag(SubscriptionType.BidAsk))
            {
                this.StartSubscribingChannel(security, SubscriptionType.BidAsk, ownChannel =>
                {
                    ownChannel.SendTickerRequest(channel => channel.CreateRequest(request => request.Symbol = securityCode));
                });
            }

            if (subscriptionTypes.HasFlag(SubscriptionType.Level1))
            {
                this.StartSubscribingChannel(security, SubscriptionType.Level1, ownChannel =>
                {
                    ownChannel.SendTradeRequest(channel => channel.CreateRequest(request => request.Symbol = securityCode));
                });
            }
        }

        /// <summary>
        /// Each flag is removed separately. A flag that was never subscribed for this security
        /// makes StopSubscribingChannel throw, and flags after it in this method are then not
        /// processed.
        /// </summary>
        protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
            {
                this.StopSubscribingChannel(security, SubscriptionType.MarketDepth, ownChannel =>
                {
                    ownChannel.SendBookRequest(channel => channel.Unsubscribe(security.Code));
                });
            }

            if (subscriptionTypes.HasFlag(SubscriptionType.BidAsk))
            {
                this.StopSubscribingChannel(security, SubscriptionType.BidAsk, ownChannel =>
                {
                    ownChannel.SendTickerRequest(channel => channel.Unsubscribe(security.Code));
                });
            }

            if (subscriptionTypes.HasFlag(SubscriptionType.Level1))
            {
                this.StopSubscribingChannel(security, SubscriptionType.Level1, ownChannel =>
                {
                    ownChannel.SendTradeRequest(channel => channel.Unsubscribe(security.Code));
                });
            }
        }

        /// <summary>
        /// Reuses the first pooled channel that holds fewer than forty subscriptions; a channel
        /// with 39 is reused and ends at 40, while one with 40 is skipped. When none qualifies, a
        /// new channel is created, given handlers, started and added to the pool.
        /// </summary>
        private void StartSubscribingChannel(Security security, SubscriptionType subscriptionType, Action<BitfinexWebSocketClient> subscribe)
        {
            var activeChannelOnPortfolio = this.activeChannels.Cache.FirstOrDefault(channel => channel.GetReconnectCount() < 40);
            if (activeChannelOnPortfolio == null)
            {
                activeChannelOnPortfolio = new BitfinexWebSocketClient(this.IdGenerator, ResourceStrings.LookupString(106670847), true)
                {
                    LoggerName = $"{ResourceStrings.LookupString(106670872)}{this.activeChannels.Cache.Length}",
                    ParentLoggerSource = this
                };

                activeChannelOnPortfolio.AddOpenedHandler(this.OnChannelIsConnected);
                activeChannelOnPortfolio.AddMessageHandler(this.OnChannelMessageProcessed);
                activeChannelOnPortfolio.Start2();
                this.activeChannels.Add(activeChannelOnPortfolio);
            }

            // The channel's reconnect count serves here as its subscription count. It is raised
            // before the subscribe request so concurrent callers see the slot as taken.
            activeChannelOnPortfolio.SetReconnectCount(activeChannelOnPortfolio.GetReconnectCount() + 1);

            // When the channel is already open, the request goes out now. Either way the action is
            // stored under the lock, so OnChannelIsConnected sends it once the channel opens or
            // reopens.
            lock (this.activeChannelsSync)
            {
                if (activeChannelOnPortfolio.IsOpen())
                {
                    subscribe(activeChannelOnPortfolio);
                }

                this.activeChannelsBySecurity[Tuple.Create(security, subscriptionType)] = Tuple.Create(activeChannelOnPortfolio, subscribe);
            }
        }

        /// <summary>
        /// The entry is removed under the lock, so it is found at most once. Then the unsubscribe
        /// request is sent and the channel's subscription count lowered.
        /// </summary>
        private void StopSubscribingChannel(Security security, SubscriptionType subscriptionType, Action<BitfinexWebSocketClient> unsubscribe)
        {
            var key = Tuple.Create(security, subscriptionType);
            Tuple<BitfinexWebSocketClient, Action<BitfinexWebSocketClient>> managementAction;

            lock (this.activeChannelsSync)
            {
                managementAction = this.activeChannelsBySecurity.TryGetAndRemove(key);
            }

            if (managementAction == null)
            {
                throw new InvalidOperationException($"Can't remove untracked subscription {key}");
            }

            var activeChannel = managementAction.Item1;
            unsubscribe(activeChannel);

            activeChannel.SetReconnectCount(activeChannel.GetReconnectCount() - 1);
            // Only a channel whose count drops to zero stops handling messages, is stopped and
            // leaves the pool; other channels keep serving their remaining subscriptions.
            if (activeChannel.GetReconnectCount() != 0)
            {
                return;
            }

            activeChannel.RemoveMessageHandler(this.OnChannelMessageProcessed);

            activeChannel.Stop2();
            this.activeChannels.Remove(activeChannel);
        }

        private void ProcessMyOrdersSnapshot(PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Orders.Snapshot[]> response)
        {
            LoggerHelper.LogDebug(this, "Processing orders:{0}", response);

            foreach (var order in response.Data)
            {
                this.ProcessMyOrdersSnapshot(order);
            }
        }

        private void ProcessMyOrdersSnapshot(V2.AuthenticatedChannels.Orders.Snapshot order)
        {
            this.ProcessOrderDataResponse(order, ResourceStrings.LookupString(106671061));
        }

        private void ProcessMyOrderUpdate(PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Orders.Update> orderUpdate)
        {
            this.ProcessOrderDataResponse(orderUpdate.Data, ResourceStrings.LookupString(106671050));
        }

        /// <summary>
        /// An order carrying a client order id is one this connector placed, so that id is used as
        /// the local id. Snapshots go to ProcessExistingOrder and updates to ProcessNewOrder, and
        /// both map the exchange id to the local id. Orders without a client id come from elsewhere
        /// and get a generated local id.
        /// </summary>
        private void ProcessOrderDataResponse<TOrderData>(TOrderData responseOrderData, string messageSource)
            where TOrderData : V2.AuthenticatedChannels.Orders.OrderResponseBase
        {
            LoggerHelper.LogDebug(this, messageSource, responseOrderData);
            var apiId = responseOrderData.OrderId;
            var isMarketOrder = responseOrderData is V2.AuthenticatedChannels.Orders.Snapshot;
            // The portfolio is picked from the order type string, exchange-style orders going to
            // the exchange account and all others to the margin account.
            var portfolioId = this.GetPortfolioIdByAccountType(responseOrderData.Type);
            var securityId = responseOrderData.Symbol;
            var clientOrderId = responseOrderData.ClientOrderId;
            if (clientOrderId != null)
            {
                var localId = clientOrderId.Value;
                if (isMarketOrder)
                {
                    this.ProcessExistingOrder(responseOrderData, localId, apiId, portfolioId, securityId);
                }
                else
                {
                    this.ProcessNewOrder(responseOrderData, localId, apiId, responseOrderData.PlacedId, portfolioId, securityId);
                }
            }
            else
            {
                this.ProcessNotSupportedOrder(responseOrderData, apiId, portfolioId, securityId);
            }
        }

        private void ProcessExistingOrder(V2.AuthenticatedChannels.Orders.OrderResponseBase orderData, long localId, long apiId, string portfolioId, string securityId)
        {
            this.orderIdStorage.MapOrderId(apiId, localId);

            this.ProcessOrder(portfolioId, securityId, localId, orderData, UpdateOrder<V2.AuthenticatedChannels.Orders.OrderResponseBase>);
        }

        private void ProcessNewOrder<TOrderData>(TOrderData orderData, long localId, long apiId, long? placedId, string portfolioId, string securityId) where TOrderData : V2.AuthenticatedChannels.Orders.OrderResponseBase
        {
            this.ProcessMappedOrder(orderData, localId, apiId, portfolioId, securityId);
        }

        private void ProcessMappedOrder<TOrderData>(TOrderData orderData, long localId, long apiId, string portfolioId, string securityId) where TOrderData : V2.AuthenticatedChannels.Orders.OrderResponseBase
        {
            this.orderIdStorage.MapOrderId(apiId, localId);

            this.ProcessOrder(portfolioId, securityId, localId, orderData, UpdateOrder<TOrderData>);
        }

        /// <summary>
        /// The generated local id is written back into ClientOrderId, so UpdateOrder copies it into
        /// the order's ExtId when the order is first added.
        /// </summary>
        private void ProcessNotSupportedOrder<TOrderData>(TOrderData orderData, long apiId, string portfolioId, string securityId) where TOrderData : V2.AuthenticatedChannels.Orders.OrderResponseBase
        {
            var localId = this.orderIdStorage.GetOrCreateLocalId(apiId);

            orderData.ClientOrderId = localId;
            this.ProcessOrder(portfolioId, securityId, localId, orderData, UpdateOrder<TOrderData>);
        }

        /// <summary>
        /// A null message or payload is ignored. An error that names an order is routed to
        /// ProcessOrderError for that order id, while any other notification, including an error
        /// without an id, is only logged.
        /// </summary>
        private void ProcessOrderNotification(PrivateDataWebSocketResponse<V2.AuthenticatedChannels.Orders.Notification> message)
        {
            if (message?.Data == null)
            {
                return;
            }

            var data = message.Data;

            var responseMessage = data.Message;
            var orderExternalId = data.OrderExtId;

            LoggerHelper.LogDebug(this, "Id {1}, Command name {2} Status '{0}', Message '{3}'", data.Id, data.CommandName, data.Status, responseMessage);
            if (data.HasError)
            {
                if (orderExternalId.HasValue)
                {
                    this.ProcessOrderError(orderExternalId.Value, responseMessage);
                    return;
                }
            }

            LoggerHelper.LogInfo(this, "Order id {0}: '{1}'", orderExternalId.GetValueOrDefault(), responseMessage);
        }

        /// <summary>
        /// Fills a new-order request from the order. ExtId becomes the client id that order
        /// responses later carry as ClientOrderId, and the exchange order type name depends on
        /// whether the order belongs to the margin account.
        /// </summary>
        private void ProcessNewOrderRequest(V2.AuthenticatedChannels.Orders.NewOrderRequestRaw request, Order order)
        {
            var orderType = order.Type;

            request.ClientId = order.ExtId;
            request.Type = BitfinexExtensions.GetOrderTypeName(orderType, this.IsMarginAccount(order));

            switch (orderType)
            {
                case OrderTypes.Limit:
                    request.Price = order.Price.ToInvariantString();
                    // This flag value is set only for limit orders, and only when
                    // PlacePostOnlyLimitOrders is on.
                    if (this.PlacePostOnlyLimitOrders)
                    {
                        request.Flags = 4096;
                    }
                    break;

                case OrderTypes.Market:
                    request.Price = null;
                    break;

                case OrderTypes.Stop:
                    request.Price = order.TriggerPrice.ToInvariantString();
                    break;

                // For stop-limit orders the trigger price goes in Price and the limit price in
                // PriceAuxLimit, while a plain stop puts only its trigger in Price.
                case OrderTypes.StopLimit:
                    request.Price = order.TriggerPrice.ToInvariantString();
                    request.PriceAuxLimit = order.Price.ToInvariantString();
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(order.Type), orderType, ResourceStrings.LookupString(106671121));
            }

            // The exchange reads direction from the sign of the amount: a sell of 2 is sent as
            // "-2" and a buy of 2 as "2".
            request.Amount = (order.Direction == OrderDirections.Buy ? order.QuantityToFill : -order.QuantityToFill).ToInvariantString();
            request.Symbol = order.Security.Code;
        }

        private bool IsMarginAccount(Order order)
        {
            return order.Portfolio.AccountID.CompareInvariant(this.MarginAccount);
        }

        /// <summary>
        /// The match is done on the upper-cased type string, so lower-case type names still land in
        /// the exchange account.
        /// </summary>
        private string GetPortfolioIdByAccountType(string accountTypeString)
        {
            return accountTypeString.ToUpperInvariant().Contains(ResourceStrings.LookupString(106671217))
                ? this.ExchangeAccount
                : this.MarginAccount;
        }

        /// <summary>
        /// Copies order data onto the order. Direction, price, quantity, type and ExtId are set
        /// only when the order is first added. Later updates of stop orders store the price as
        /// TriggerPrice. The result is true for an added order, false when unfilled quantity or
        /// state changed, and null when neither changed.
        /// </summary>
        private static bool? UpdateOrder<TOrderData>(TOrderData componentParts, bool added, Order order)
            where TOrderData : V2.AuthenticatedChannels.Orders.OrderResponseBase
        {
            // The update time is preferred and the create time is used only when no update time is
            // present.
            var time = componentParts.MtsUpdate ?? componentParts.MtsCreate;
            var price = componentParts.Price;
            var direction = componentParts.Amount > 0 ? OrderDirections.Buy : OrderDirections.Sell;
            var quantity = componentParts.Amount.Abs();
            // Status comes from Status on an Update or from OrderStatus on a Snapshot; for any
            // other response type it stays null.
            var status = ((componentParts as V2.AuthenticatedChannels.Orders.Update)?.Status) ?? (componentParts as V2.AuthenticatedChannels.Orders.Snapshot)?.OrderStatus;
            var orderType = componentParts.Type;
            var clientOrderId = componentParts.ClientOrderId;
            var prevUnfilled = order.Unfilled;
            var prevState = order.State;

            if (added)
            {
                order.Direction = direction;
                order.Price = price;
                order.QuantityToFill = quantity;
                order.Type = BitfinexExtensions.ParseOrderType(orderType);

                if (clientOrderId != null)
                {
                    order.ExtId = clientOrderId.Value;
                }
            }
            else if (order.Type == OrderTypes.Stop || order.Type == OrderTypes.StopLimit)
            {
                order.TriggerPrice = price;
            }

            order.Id = componentParts.OrderId.ToInvariantString();
            order.Time = BitfinexExtensions.FromUnixMilliseconds(time);
            // Unfilled is taken as the absolute remaining amount, so an Amount of -1.5 leaves 1.5
            // unfilled on a sell order.
            order.Unfilled = quantity;
            order.State = BitfinexExtensions.ToOrderState(status);

            if (added)
            {
                return true;
            }

            if (order.Unfilled != prevUnfilled || order.State != prevState)
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// The local id is registered before the request goes out, so responses that carry it as
        /// ClientOrderId map back to this order.
        /// </summary>
        protected override void OnRegisterOrder(Order order)
        {
            this.orderIdStorage.RegisterOrderId(order.ExtId);
            this.accountsChannel.SendOrdersRequest(channel => channel.CreateNewRequestArray(request => this.ProcessNewOrderRequest(request, order)));
        }

        /// <summary>
        /// Cancels by exchange order id, which UpdateOrder stored in order.Id as an invariant
        /// integer string, so the order must already have received an exchange update.
        /// </summary>
        protected override void OnCancelOrder(Order order, long extId)
        {
            this.accountsChannel.SendOrdersRequest(channel => channel.CreateCancelRequestArray(request => request.Id = order.Id.ToInt64Invariant(System.Globalization.NumberStyles.Integer)));
        }

        public override bool IsSupportedServerOCO => false;
        public override bool IsSupportedStopOrders => true;
        public override bool IsSupportedTradingFunctions => true;
        public override bool IsSupportedRussianMarket => false;
        public override bool IsSupportedAmericanFutures => false;
        public override bool IsSupportedAmericanStocks => false;
        public override bool IsSupportedCrypto => true;

        /// <summary>
        /// Resets the per-session state, clearing channel tables and flags and creating a new
        /// watchdog and id mapper, then starts the account channel. Authentication waits for that
        /// channel to report open.
        /// </summary>
        private void Initialize()
        {
            this.needReconnect = false;
            this.isAuthenticated = true;

            this.activeChannels.Clear();
            lock (this.activeChannelsSync)
            {
                activeChannelsBySecurity.Clear();
            }

            this.watchdogTimer = new ResettableTimer
            {
                Period = TimeSpan.FromSeconds(30)
            };
            this.watchdogTimer.Activated += this.WatchdogTimerOnActivated;

            this.orderIdStorage = new OrderIdMapper(this.IdGenerator);

            this.accountsChannel = new BitfinexWebSocketClient(this.IdGenerator, ResourceStrings.LookupString(106670847), true)
            {
                LoggerName = ResourceStrings.LookupString(106671202),
                ParentLoggerSource = this
            };

            this.accountsChannel.AddOpenedHandler(this.OnAccountSocketConnected);
            this.accountsChannel.AddClosedHandler(this.OnAccountSocketDisconnected);
            this.accountsChannel.AddErrorHandler(this.OnAccountChannelError);
            this.accountsChannel.AddMessageHandler(this.OnChannelMessageProcessed);
            this.accountsChannel.Start2();
        }

        /// <summary>
        /// needReconnect is set before channels are stopped, so the close callback that follows
        /// reports the disconnect directly instead of resetting the watchdog.
        /// </summary>
        private void DeInitialize()
        {
            this.needReconnect = true;

            this.watchdogTimer.Dispose();

            foreach (var channel in this.activeChannels.Cache)
            {
                channel.Stop2();
            }

            this.accountsChannel?.Stop2();
        }

        /// <summary>
        /// base.OnConnect runs before the auth request is sent; the connector reports connected
        /// only after ProcessAuthOk.
        /// </summary>
        private void OnAccountSocketConnected(BitfinexWebSocketClient channel)
        {
            LoggerHelper.LogInfo(this, "Connection to account management channel has been established");

            base.OnConnect();

            this.accountsChannel.Send(BitfinexAuthentication.CreateAuthRequest(this.Key, this.Secret));
        }

        private void OnAccountSocketDisconnected(BitfinexWebSocketClient channel)
        {
            LoggerHelper.LogInfo(this, "Connection to account management channel has been terminated");

            // A close while isAuthenticated or needReconnect is set is reported as a disconnect at
            // once; otherwise the watchdog is reset and decides 30 seconds later whether the
            // channel recovered.
            if (this.isAuthenticated || this.needReconnect)
            {
                this.OnDisconnected(false);
            }
            else
            {
                this.watchdogTimer.Reset();
            }

            this.needReconnect = false;
        }

        /// <summary>
        /// Errors are logged and reported through the base class only. Unlike the private
        /// RaiseError, this does not disconnect.
        /// </summary>
        private void OnAccountChannelError(BitfinexWebSocketClient ownChannel, Exception exception)
        {
            LoggerHelper.LogError(this, "Error on account management channel", exception, true);
            base.RaiseError(exception);
        }

        /// <summary>
        /// Every channel's messages go through the connector's queue, so OnProcess handles them one
        /// at a time, apart from the socket threads.
        /// </summary>
        private void OnChannelMessageProcessed(BitfinexWebSocketClient ownChannel, BaseWebSocketResponse message)
        {
            this.Enqueue((BaseResponse)message);
        }

        /// <summary>
        /// Detaches all four handlers before dropping the reference, so a late callback from the
        /// stopped channel does not reach this connector.
        /// </summary>
        private void DeInitializeAccountChannel()
        {
            if (this.accountsChannel == null)
            {
                return;
            }
            this.accountsChannel.RemoveOpenedHandler(OnAccountSocketConnected);
            this.accountsChannel.RemoveClosedHandler(OnAccountSocketDisconnected);
            this.accountsChannel.RemoveErrorHandler(OnAccountChannelError);
            this.accountsChannel.RemoveMessageHandler(OnChannelMessageProcessed);
            this.accountsChannel = null;
        }

        /// <summary>
        /// Replays every stored subscribe action bound to this channel, so the subscriptions come
        /// back after the channel opens for the first time or reconnects.
        /// </summary>
        private void OnChannelIsConnected(BitfinexWebSocketClient ownChannel)
        {
            lock (this.activeChannelsSync)
            {
                foreach (var action in this.activeChannelsBySecurity.Values
                    .Where(managementAction => managementAction.Item1 == ownChannel))
                {
                    action.Item2(ownChannel);
                }
            }
        }

        /// <summary>
        /// Does nothing when the account channel has come back in time. Otherwise every channel is
        /// stopped and the pool emptied; the flag passed to OnDisconnected is true only when the
        /// session is neither authenticated nor marked for reconnect.
        /// </summary>
        private void WatchdogTimerOnActivated()
        {
            if (this.accountsChannel.IsOpen())
            {
                return;
            }

            this.accountsChannel.Stop2();

            foreach (var channel in this.activeChannels.CopyAndClear())
            {
                channel.Stop2();
            }

            this.DeInitializeAccountChannel();
            this.OnDisconnected(!this.isAuthenticated && !this.needReconnect);
        }
    }
}
