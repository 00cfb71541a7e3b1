/*
 * Connects the trading platform to Bittrex and turns exchange data into securities, quotes, order
 * books, ticks, orders, positions and own trades. REST commands go through a command batch poller
 * and streaming data comes from a hub client. Every response enters OnProcess, which dispatches it
 * by channel type to a Process method. The shared map _ordersUuids links exchange order uuids to
 * platform external ids: order registration and open-order lists fill it, while cancels and order
 * deltas read it. Tick sizes learned from market summaries are kept in _tickSizes and read when
 * market lists are turned into securities.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;

using BRARIVIA.Bittrex.Rest.Base;
using BRARIVIA.Bittrex.Rest.V1_1.Commands.Account;
using BRARIVIA.Bittrex.Rest.V1_1.Commands.Market;
using BRARIVIA.Bittrex.Rest.V1_1.Commands.Public;
using BRARIVIA.Bittrex.Rest.V1_1.Model;
using BRARIVIA.Bittrex.SignalR.Model;
using BRARIVIA.Bittrex.SystemMessages;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

namespace BRARIVIA.Bittrex
{
    // ReSharper disable once UnusedType.Global
    public partial class BittrexConnector : BaseConnector<BaseResponse, string, string>
    {
        private BittrexHubClient _client;
        /// <summary>
        /// Every REST command this class issues is queued here: market lists, balances, open
        /// orders, single-order queries, and order placement and cancellation.
        /// </summary>
        private CommandBatchPoller _commandProcessor;
        private string _key;
        private string _secret;
        /// <summary>
        /// Set by OnDisconnect when a disconnect is requested, so Disconnect can tell a requested
        /// disconnect from a lost connection.
        /// </summary>
        private bool _wasDisconnecting;
        /// <summary>
        /// True from OnConnect until Connect or Disconnect finishes, so repeated connect calls are
        /// ignored while one is in flight.
        /// </summary>
        private bool _wasConnecting;

        public BittrexConnector()
        {
            BittrexApi = Constants.ApiUrl;
            BittrexFeed = Constants.FeedUrl;
            CommandProcessorInterval = TimeSpan.FromMilliseconds(100);
            LoggerName = Constants.ConnectorName;
        }

        /// <summary>
        ///     Connector API url.
        /// </summary>
        public string BittrexApi { get; set; }

        /// <summary>
        ///     Connector Feed url.
        /// </summary>
        public string BittrexFeed { get; set; }

        public TimeSpan CommandProcessorInterval { get; set; }

        public string Key
        {
            get => _key;
            set => _key = value;
        }

        public string Secret
        {
            get => _secret;
            set => _secret = value;
        }

        /// <summary>
        /// Maps an exchange order uuid (key) to the platform ExtId (value). Registration overwrites
        /// an entry, open-order lists add missing ones, and cancels look keys up by value.
        /// </summary>
        private readonly ConcurrentDictionary<string, long> _ordersUuids = new();
        /// <summary>
        /// Tick size per market name, filled by ProcessMarketSummaries and read by GetTickSize.
        /// </summary>
        private readonly Dictionary<string, decimal> _tickSizes = new();

        protected override ISecurityPositionManager CreatePositionManager(Position position)
        {
            return new SecurityPositionManager(this, position);
        }

        protected override void OnConnect()
        {
            // A second OnConnect while a connect is still pending returns here without creating
            // another client.
            if (_wasConnecting)
            {
                return;
            }

            _wasDisconnecting = false;
            _wasConnecting = true;
            CreateAsyncs();
            SubscribeClientEvents();
            // ConnectAsync is async void, so OnConnect returns before the connection exists and
            // its failures are handled inside ConnectAsync.
            ConnectAsync();
        }

        protected override void OnDisconnect()
        {
            // Marks the disconnect as requested before stopping, so Disconnect passes false to
            // base.OnDisconnected.
            _wasDisconnecting = true;
            _client.StopInBackground();
        }

        /// <summary>
        /// No caller can await an async void method, so every exception must be caught here. On
        /// failure it logs, raises the error and stops the client in the background.
        /// </summary>
        private async void ConnectAsync()
        {
            try
            {
                await _client.ConnectAsync();
            }
            catch (Exception exception)
            {
                LoggerHelper.LogError(this, "BittrexConnector.ConnectAsync error: ", exception, true);
                RaiseError(exception);
                _client?.StopInBackground();
            }
        }

        /// <summary>
        /// Order matters here: base.OnConnect, then the market commands, then the account commands
        /// and subscriptions, then base.OnConnected. The connecting flag is cleared only at the
        /// end.
        /// </summary>
        private void Connect()
        {
            base.OnConnect();
            // Summaries are queued ahead of markets. If commands are answered in queue order,
            // _tickSizes is already filled when ProcessMarket calls GetTickSize.
            SetCommandQueue();
            SetSubscriptions();
            base.OnConnected();
            _wasConnecting = false;
        }

        private void Disconnect()
        {
            RemoveSubscriptions();
            RemoveCommandQueue();
            // The flag passes true only when neither a connect nor a requested disconnect was in
            // progress, meaning the connection dropped on its own. After a user disconnect it
            // passes false.
            base.OnDisconnected(!_wasDisconnecting && !_wasConnecting);
            _wasConnecting = false;
            _wasDisconnecting = false;
        }

        private void RaiseError(Exception exception)
        {
            base.RaiseError(exception);
        }

        private void SetCommandQueue()
        {
            LoggerHelper.LogInfo(this, "Enqueue markets");
            _commandProcessor.Enqueue(new GetMarketSummariesCommand());
            _commandProcessor.Enqueue(new GetMarketCommand());
        }

        private void SetSubscriptions()
        {
            LoggerHelper.LogInfo(this, "SetSubscriptions");

            // Seeds the default portfolio with USD and a zero amount through the base Enqueue. A
            // CurrencyResponse is applied to the portfolio by ProcessPortfolio.
            var portfolio = new CurrencyResponse();
            portfolio.SetCurrencyCode(Constants.DefaultPortfolioName);
            portfolio.SetCurrency(Currencies.USD);
            portfolio.SetAmount(decimal.Zero);
            Enqueue(portfolio);

            _commandProcessor.Enqueue(new GetBalancesCommand());
            _commandProcessor.Enqueue(new GetOpenedOrdersCommand());
            LoggerHelper.LogInfo(this, "NotifyDataAllowed");
            // Balances and open orders are queued first, then the hub client resubscribes its
            // markets.
            _client.ResubscribeMarkets();
        }

        private void OnRequestFailed(string uuid, CommandBase request, BaseResponse response)
        {
            // When uuid matches the unknown-uuid constant, the REST response Message is appended
            // to it; otherwise the uuid alone is logged. An empty result falls back to
            // response.ToString().
            var message = uuid.CompareInvariant(Constants.UnknownUuid)
                ? $"{uuid} {(response as BaseRestResponse)?.Message}"
                : uuid;

            if (message.IsNullOrWhiteSpace())
            {
                message = response?.ToString();
            }

            LoggerHelper.LogError(this, "OnRequestFailed: command={0}, message={1}", request.CommandName, message);
        }

        private decimal GetTickSize(MarketResult element)
        {
            // Markets with no summary seen yet get 0.00000001 as their tick size.
            return _tickSizes.TryGetValue(element.MarketName, out var value) ? value : 0.00000001m;
        }

        protected override void OnProcess(BaseResponse message)
        {
            // Each channel type is cast to its concrete response type before dispatch. Any channel
            // not handled by a case throws NotSupportedException.
            switch (message.ChanelType)
            {
                case MessageChanelTypes.MarketResult:
                    ProcessMarket((Market)message);
                    return;
                case MessageChanelTypes.MarketSummaries:
                    ProcessMarketSummaries((MarketSummaries)message);
                    return;
                case MessageChanelTypes.SecurityFilter:
                    ProcessSearchSecurities((SecuritySearchRequest)message);
                    return;
                case MessageChanelTypes.ExchangeState:
                    ProcessExchangeState((ExchangeStateResponse)message);
                    return;
                case MessageChanelTypes.AllBittrexMarketsSummaries:
                    ProcessMarketSummaries((AllMarketsSummariesResponse)message);
                    return;
                case MessageChanelTypes.BalanceModel:
                    ProcessModelBalance((BalanceModelResponse)message);
                    return;
                case MessageChanelTypes.OrderModel:
                    ProcessModelOrder((OrderModelResponse)message);
                    return;
                case MessageChanelTypes.Portfolio:
                    ProcessPortfolio((CurrencyResponse)message);
                    return;
                case MessageChanelTypes.Balances:
                    ProcessBalances((Balances)message);
                    return;
                case MessageChanelTypes.OrderDataResult:
                    ProcessOrdersData((OrderDataResponse)message);
                    return;
                case MessageChanelTypes.GetOrderResult:
                    ProcessGetOrder((OrderDataForGetOrderResponse)message);
                    return;
                case MessageChanelTypes.RegisterOrderResult:
                    ProcessRegisterOrder((RegisterOrderResponse)message);
                    return;
                case MessageChanelTypes.CancelOrderResult:
                    ProcessCancelOrder((CancelOrderResponse)message);
                    return;
                case MessageChanelTypes.OrderBookResult:
                case MessageChanelTypes.Balance:
                case MessageChanelTypes.GetOrdersHistoryResult:
                default:
                    throw new NotSupportedException("Remove this code, this case is temporary solver.");
            }
        }

        private void ProcessSearchSecurities(SecuritySearchRequest request)
        {
            IEnumerable<Security> result = null;
            var securityFilter = request.GetFilter();
            try
            {
                // The result is reported with a null error on success. On an exception it is
                // logged and an empty sequence is reported together with the exception.
                result = Securities.Filter(securityFilter, true, true, false);

                RaiseSearchSecuritiesResult(securityFilter, null, result);
            }
            catch (Exception exception)
            {
                LoggerHelper.LogError(this, "BittrexConnector.ProcessSearchSecurities error: ", exception, true);
                RaiseSearchSecuritiesResult(securityFilter, exception, Enumerable.Empty<Security>());
            }
        }

        private void ProcessPortfolio(CurrencyResponse model)
        {
            // The default portfolio name is used as both the portfolio id and name. The callback
            // copies the currency and amount from the response.
            ProcessPortfolio<object>(Constants.DefaultPortfolioName, Constants.DefaultPortfolioName, null, (_, p) =>
            {
                p.Currency = model.GetCurrency();
                p.Balance = model.GetAmount();
            });
        }

        private void ProcessMarket(Market message)
        {
            var markets = message.Result;

            for (var i = 0; i < markets.Length; i++)
            {
                var element = markets[i];
                var instrument = element.MarketName;
                // Security code is the market name plus ".BITTREX"; for example, "BTC-LTC" becomes
                // "BTC-LTC.BITTREX".
                var code = $"{instrument}.BITTREX";

                void UpdateSecurity(MarketResult _, bool updateSecurityProperties, Security p)
                {
                    // Identity fields are written only when the base asks for property updates,
                    // but tick and lot sizes are refreshed on every call.
                    if (updateSecurityProperties)
                    {
                        p.Code = instrument;
                        p.Exchange = Constants.ConnectorName;
                        p.Instrument = element.MarketName;
                        p.Type = SecType.FUT; // We emulate FUT because CUR secutities are Replay only
                    }

                    p.TickSize = GetTickSize(element);
                    // Tick cost equals tick size, so one tick is worth its own price step.
                    p.TickCost = p.TickSize;
                    // Normalize drops trailing zeros before digits are counted. The lot size is 10
                    // to the minus that count; a count of 3 gives 0.001.
                    var digits = MathExtensions.GetDigits(element.MinTradeSize.Normalize());
                    p.LotSize = (decimal) Math.Pow(10, -digits);
                }

                ProcessSecurity(instrument, code, element, UpdateSecurity);
            }
        }

        private void ProcessMarketSummaries(MarketSummaries message)
        {
            foreach (var summaryResult in message.Result)
            {
                // Takes the largest digit count over six price fields, so the tick covers the
                // finest price seen. A maximum of 8 gives 0.00000001.
                var digits = new[]
                {
                    summaryResult.Ask.GetDigits(),
                    summaryResult.Bid.GetDigits(),
                    summaryResult.High.GetDigits(),
                    summaryResult.Low.GetDigits(),
                    summaryResult.Last.GetDigits(),
                    summaryResult.PrevDay.GetDigits()
                }.Max();

                // Each summary overwrites the previous tick size for its market.
                _tickSizes[summaryResult.MarketName] = (decimal) Math.Pow(10, -digits);
            }
        }

        private void ProcessBalances(Balances message)
        {
            foreach (var balanceResult in message.Result)
            {
                ProcessBalanceResult(balanceResult);
            }
        }

        private void ProcessOrdersData(OrderDataResponse message)
        {
            // Snapshot of the platform's orders keyed by ExtId; ToDictionary throws if two orders
            // share an ExtId. Orders found in the response are removed, and whatever remains is
            // queried one by one.
            var orders = Orders.ToDictionary(order => order.ExtId);
            foreach (var result in message.Result)
            {
                // A uuid seen for the first time gets a new ExtId from BittrexUuidToOBVENOUuid. A
                // known uuid keeps its mapped ExtId.
                var extId = _ordersUuids.GetOrAdd(result.OrderUuid, BittrexUuidToOBVENOUuid);
                orders.Remove(extId);

                ProcessOrder(Constants.DefaultPortfolioName, result.Exchange, extId, message,
                    (p, updateSecurityProperties, o) =>
                        UseOrderData(result, updateSecurityProperties, o, result.ToOrderDirection()));
            }

            // Orders the platform holds but the exchange list lacks get a GetOrderCommand each
            // through OnSearchOrders.
            foreach (var unknownOrder in orders.CopyAndClear())
            {
                OnSearchOrders(unknownOrder.Value);
            }
        }

        private void ProcessGetOrder(OrderDataForGetOrderResponse message)
        {
            // UserData carries the ExtId as a boxed long, set by OnSearchOrders.
            var orderId = (long) message.UserData;
            if (message.Success)
            {
                OrderDataForGetOrderResult result = message.Result;
                var tradeVolume = 0m;

                ProcessOrder(orderId, message, (_, order) =>
                {
                    // The fill size is computed before UseOrderData overwrites Unfilled. With
                    // Unfilled 5 and QuantityRemaining 3 the trade volume is 2; if the callback
                    // never runs it stays 0 and no trade is recorded.
                    tradeVolume = order.Unfilled - result.QuantityRemaining;
                    UseOrderData(result, order);
                });

                if (tradeVolume != decimal.Zero)
                {
                    ProcessMyTrade(result, orderId, tradeVolume);
                }
            }
            else
            {
                ProcessOrderError(orderId, message.Message);
            }
        }

        private void ProcessRegisterOrder(RegisterOrderResponse message)
        {
            var extId = (long) message.UserData;
            if (message.Success)
            {
                // Records or overwrites the uuid-to-ExtId mapping so later deltas and cancels can
                // find the order.
                _ordersUuids.AddOrUpdate(message.Result.Uuid, _ => extId, (_, _) => extId);
                ProcessOrder(extId, message, (p, order) =>
                {
                    order.Id = p.Result.Uuid;
                    // A freshly accepted order is treated as completely unfilled.
                    order.Unfilled = order.QuantityToFill;
                    order.State = OrderStates.Active;
                });
            }
            else
            {
                ProcessOrderError(extId, message.Message);
            }
        }

        private void ProcessCancelOrder(CancelOrderResponse message)
        {
            var orderId = (long) message.UserData;
            // A successful cancel needs no action here; the order changes only through later order
            // data.
            if (!message.Success)
            {
                ProcessOrderError(orderId, message.Message);
            }
        }

        private void ProcessExchangeState(ExchangeStateResponse message)
        {
            if (message == null)
            {
                return;
            }

            if (message.MarketName.IsNullOrWhiteSpace())
            {
                LoggerHelper.LogError(this, "MarketName is empty! value={0}", message);
                return;
            }

            // One timestamp is shared by every depth level of this snapshot.
            var updateTime = DateTime.UtcNow;

            // Builds all ask levels followed by all bid levels into one array for
            // ProcessMarketDepths.
            ICollection<MarketDepth> Selector(Security p)
            {
                MarketDepth UseSell(OrderBookEntry entry, Security security) =>
                    entry.ToMarketDepth(MarketDataType.Ask, updateTime, security);

                var sells =
                    from a in message.Sells
                    let marketDepth = UseSell(a, p)
                    select marketDepth;

                MarketDepth UseBuy(OrderBookEntry entry, Security security) =>
                    entry.ToMarketDepth(MarketDataType.Bid, updateTime, security);

                var buys =
                    from a in message.Buys
                    let marketDepth = UseBuy(a, p)
                    select marketDepth;

                return sells.Concat(buys).ToArray();
            }

            ProcessMarketDepths(message.MarketName, Selector);

            // Fills are walked from the last element to the first.
            for (var fillsIndex = message.Fills.Length - 1; fillsIndex >= 0; fillsIndex--)
            {
                Fill fill = message.Fills[fillsIndex];
                decimal price = fill.Price;
                // The trade id is OrderId if present, else FillId, else 0.
                long tradeId = fill.OrderId ?? (fill.FillId ?? 0);
                // A zero Price falls back to Rate. If both are zero, the fill is logged and no
                // tick is produced.
                if (price == decimal.Zero)
                {
                    price = fill.Rate;
                }

                if (price != 0)
                {
                    ProcessTick(message.MarketName, tradeId, fill.TimeStamp, fill.OrderType.ToTradeDirection(), price,
                        fill.Quantity, string.Empty, decimal.Zero);
                }
                else
                {
                    LoggerHelper.LogError(this, "BittrexConnector.ProcessDeltas with zero: value={0}",
                        fill.ReflectionToString());
                }
            }
        }

        private void ProcessMarketSummaries(AllMarketsSummariesResponse message)
        {
            // Deltas are used when present; otherwise the full Summaries list is used. Each entry
            // updates best bid and best ask with zero volume.
            var summaries = message.Deltas ?? message.Summaries;
            foreach (BittrexMarketSummary p in summaries)
            {
                ProcessBestBidAsk(p.MarketName, p.TimeStamp, MarketDataType.Bid, p.Bid, decimal.Zero, string.Empty);
                ProcessBestBidAsk(p.MarketName, p.TimeStamp, MarketDataType.Ask, p.Ask, decimal.Zero, string.Empty);
            }
        }

        private void ProcessModelBalance(BalanceModelResponse message)
        {
            BalanceDelta delta = message.Delta;
            // Balance messages without a delta are ignored.
            if (delta != null)
            {
                ProcessBalanceResult(delta);
            }
        }

        private void ProcessModelOrder(OrderModelResponse message)
        {
            var tradeVolume = 0m;

            if (message.Delta == null)
            {
                return;
            }

            // Deltas for uuids absent from _ordersUuids are logged and dropped. Only orders
            // registered here or seen in an open-order list are tracked.
            if (!_ordersUuids.TryGetValue(message.Delta.OrderUuid, out var extId))
            {
                LoggerHelper.LogWarn(this, "OBVENO not have order with BittrexUuid={0}", message.Delta.OrderUuid);
                return;
            }

            ProcessOrder(Constants.DefaultPortfolioName, message.Delta.Exchange, extId, message,
                (_, updateSecurityProperties, order) =>
                {
                    // Same rule as ProcessGetOrder: previous Unfilled minus QuantityRemaining,
                    // read before UseOrderData overwrites it.
                    tradeVolume = order.Unfilled - message.Delta.QuantityRemaining;
                    return UseOrderData(message.Delta, updateSecurityProperties, order,
                        message.Delta.ToOrderDirection());
                });

            if (tradeVolume != decimal.Zero)
            {
                ProcessMyTrade(message.Delta, extId, tradeVolume);
            }
        }

        private void OnSearchOrders(Order order)
        {
            var message = new GetOrderCommand
            {
                UserData = order.ExtId,
                Uuid = order.Id
            };

            _commandProcessor.Enqueue(message);
        }

        private void ProcessBalanceResult(IBalance message)
        {
            bool UpdatePosition(BaseResponse _, bool updatePosition, ISecurityPositionManager positionManager)
            {
                // Only the balance is passed to the position manager; every other argument is
                // null.
                return positionManager.Update(message.Balance, null, null, null, null, null, null);
            }

            // The position id is the portfolio constant, a colon and the currency, one position
            // per currency.
            var id = $"{Constants.PortfolioName}:{message.Currency}";
            ProcessPosition<BaseResponse>(Constants.DefaultPortfolioName, id, null, UpdatePosition);
        }

        private void ProcessMyTrade(IOrderDetails message, long extId, decimal volume)
        {
            // The trade id joins the uuid and the remaining quantity, so each partial fill with a
            // new remainder gets its own id: uuid X with 3 left gives "X:3".
            var tradeId = $"{message.OrderUuid}:{message.QuantityRemaining}";

            void OnNewMyTrade(BaseResponse _, MyTrade trade)
            {
                trade.Price = message.Price;
                // The trade time is the local UTC clock at processing, not an exchange timestamp.
                trade.Time = DateTime.UtcNow;
                trade.Volume = volume;
            }

            ProcessMyTrade<BaseResponse>(extId, tradeId, null, OnNewMyTrade);
        }

        /// <summary>
        /// Returns true when order properties were set for the first time, false when Unfilled or
        /// State changed, and null when nothing changed. For example, an update leaving Unfilled at
        /// 2 and State Active returns null.
        /// </summary>
        private static bool? UseOrderData(IOrderDetails p, bool updateSecurityProperties, Order order,
            OrderDirections direction)
        {
            var unfilled = order.Unfilled;
            var state = order.State;
            if (updateSecurityProperties)
            {
                order.Direction = direction;
                order.Price = p.Limit;
                order.QuantityToFill = p.Quantity;
            }

            UseOrderData(p, order);

            if (updateSecurityProperties)
            {
                return true;
            }

            return order.Unfilled != unfilled || order.State != state ? false : null;
        }

        private static void UseOrderData(IOrderDetails p, Order order)
        {
            const bool remove = true;
            order.Id = p.OrderUuid;
            order.Unfilled = p.QuantityRemaining;

            // The pattern matches IsOpen null or true. The order is Active with its Opened time
            // only if no cancel was initiated and quantity remains; otherwise it is Done with its
            // Closed time. For example, QuantityRemaining 0 gives Done.
            if (!p.CancelInitiated && p.QuantityRemaining > decimal.Zero &&
                p.IsOpen is null or remove)
            {
                order.Time = p.Opened;
                order.State = OrderStates.Active;
            }
            else
            {
                order.Time = p.Closed;
                order.State = OrderStates.Done;
            }
        }

        #region BaseConnector Method

        // Handle SecurityFilter
        protected override void OnSearchSecurities(SecurityFilter filter)
        {
            // The filter is copied into a request and enqueued; the search is answered later in
            // ProcessSearchSecurities.
            var message = new SecuritySearchRequest();
            message.Copy(filter);
            Enqueue(message);
        }

        protected override void OnSearchSecurities(string securityId)
        {
            // A search by id becomes a filter on the code for this exchange.
            OnSearchSecurities(new SecurityFilter {Code = securityId, Exchange = Constants.ConnectorName});
        }

        /// <summary>
        /// Handle SubscribeMarketData
        /// </summary>
        protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            _client.SubscribeSecurity(security, subscriptionTypes);
        }

        protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
        }

        protected override void OnRegisterOrder(Order order)
        {
            // ExtId rides along as UserData so ProcessRegisterOrder can match the response to the
            // order. Directions other than Buy and Sell throw.
            switch (order.Direction)
            {
                case OrderDirections.Buy:
                    var buy = new BuyLimitCommand
                    {
                        UserData = order.ExtId,
                        Market = order.Security.Code,
                        Rate = order.Price,
                        Quantity = order.QuantityToFill,
                    };
                    _commandProcessor.Enqueue(buy);
                    return;
                case OrderDirections.Sell:
                    var sell = new SellLimitCommand
                    {
                        UserData = order.ExtId,
                        Market = order.Security.Code,
                        Rate = order.Price,
                        Quantity = order.QuantityToFill,
                    };
                    _commandProcessor.Enqueue(sell);
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnCancelOrder(Order order, long extId)
        {
            // Reverse lookup by ExtId. It throws when no uuid is mapped, for example when the
            // registration response has not arrived yet.
            var bittrexUuuid = _ordersUuids.TryGetKeyByValue(order.ExtId);
            if (bittrexUuuid.IsNullOrWhiteSpace())
            {
                throw new InvalidOperationException($"OBVENO not have Bittrex Uuid for Order.Id={order.Id}");
            }

            var message = new CancelLimitCommand
            {
                UserData = order.ExtId,
                Uuid = bittrexUuuid
            };
            _commandProcessor.Enqueue(message);
        }

        public override bool IsSupportedServerOCO => false;

        public override bool IsSupportedStopOrders => false;

        public override bool IsSupportedTradingFunctions => true;

        public override bool IsSupportedRussianMarket => false;

        public override bool IsSupportedAmericanFutures => false;
        public override bool IsSupportedAmericanStocks => false;
        public override bool IsSupportedCrypto => true;

        /// <summary>
        /// The uuid argument is ignored; each call returns a new long from IdGenerator. GetOrAdd
        /// calls it only for uuids not yet in the map.
        /// </summary>
        private long BittrexUuidToOBVENOUuid(string _)
        {
            var value = IdGenerator.GetLong();
            return value;
        }

        #endregion
    }
}
