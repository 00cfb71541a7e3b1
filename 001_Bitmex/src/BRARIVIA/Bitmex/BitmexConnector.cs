/*
 * Connects a trading platform to the BitMEX real-time WebSocket API, using REST commands for the
 * instrument list and for order entry. It turns exchange messages into securities, market data,
 * portfolios, positions, orders and own trades. OnConnect resets the session state and opens the
 * socket; on the socket's Connected event the connector authenticates, a successful authentication
 * enqueues a REST instrument request, and the instrument result registers securities, subscribes
 * the private wallet, position and order channels and only then reports the connection as
 * established. Each incoming frame is deserialized through a converter that knows the registered
 * channels, queued with Enqueue, and dispatched by message type in OnProcess. Fills are derived
 * from drops in an order's leaves quantity and re-enqueued as TradeMessage objects that come back
 * through OnProcess as own trades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.Bitmex.Common;
using BRARIVIA.Bitmex.Rest.Commands;
using BRARIVIA.Bitmex.Rest.Models;
using BRARIVIA.Bitmex.SystemMessages;
using BRARIVIA.Bitmex.WebSocket.Common;
using BRARIVIA.Bitmex.WebSocket.V1.Authenticated;
using BRARIVIA.Bitmex.WebSocket.V1.Book;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Network;
using ErrorMessage = BRARIVIA.Bitmex.WebSocket.Common.ErrorMessage;

namespace BRARIVIA.Bitmex;

public partial class BitmexConnector : BaseConnector<BaseResponse, long, string>
{
    /// <summary>
    /// Socket for the current session. It is replaced on each ConnectWebSocket and set to null
    /// after its Disconnected event, which is why SendPayload, OnError and DisconnectWebSocket
    /// check it before use.
    /// </summary>
    private ObvenoWebSocket _webSocket;
    /// <summary>
    /// REST command queue for the instrument download and for order post, amend and cancel. Every
    /// use dereferences it without a null check, so these calls depend on OnConnect having prepared
    /// it.
    /// </summary>
    private CommandBatcher? _restService;

    //payload
    private string? _address;
    /// <summary>
    /// Credentials. OnConnect throws ArgumentNullException when either is null or empty, and
    /// Authenticate builds the auth arguments from both.
    /// </summary>
    private string? _key;
    private string? _secret;
    /// <summary>
    /// Selects the unit GetDisplayValue converts satoshi amounts into for balances and PnL.
    /// </summary>
    private BitmexDisplayCurrencies _displayCurrency;
    /// <summary>
    /// Passed to BitmexConverters.GetExecutionInstructions for every new order.
    /// </summary>
    private StopOrderPriceTypes _stopOrderPriceType = StopOrderPriceTypes.LastPrice;

    /// <summary>
    /// Set true only through OnDisconnect. Together with _isConnecting it decides the flag handed
    /// to the base OnDisconnected when the socket closes.
    /// </summary>
    private bool _manuallyDisconnected;
    /// <summary>
    /// True when Address contains "test" in any letter case. Portfolio names then get a "Test"
    /// suffix, so they differ from live portfolios with the same account number.
    /// </summary>
    private bool _endPointIsTestNet;
    /// <summary>
    /// True from OnConnect until the instrument list is processed. A socket close during this
    /// window is reported with false.
    /// </summary>
    private bool _isConnecting;

    /// <summary>
    /// Executions seen while an order's price is still zero, keyed by exchange order id. They are
    /// held until a price arrives and then replayed as own trades.
    /// </summary>
    private Dictionary<string, List<PendingFill>>? _openOrderUpdates;
    /// <summary>
    /// Maps exchange order ids to generated external ids for orders whose ClOrdId is not a number,
    /// so repeated updates of the same order resolve to the same ExtId.
    /// </summary>
    private Dictionary<string, long>? _orderIds;

    private TimeSpan _commandProcessorInterval = TimeSpan.FromMilliseconds(500);

    /// <summary>
    /// Set by FetchAccountInfo so that the next order-channel message is treated as the full list
    /// of open orders.
    /// </summary>
    private bool _orderIsSnapshot;

    /// <summary>
    /// Built in PrepareChannels with every channel table registered. OnNewMessage needs it to pick
    /// the concrete message type.
    /// </summary>
    private WebSocketMessageConverter? _converter;
    /// <summary>
    /// Created fresh for each connection. It keeps the book state that turns BookUpdate messages
    /// into depth per symbol.
    /// </summary>
    private DepthBuilder? _depthBuilder;

    /// <summary>
    /// Channel instances are created in PrepareChannels and shared by the converter and the
    /// subscription builders, so subscribing requires a prior connect.
    /// </summary>
    private BRARIVIA.Bitmex.WebSocket.V1.Book.Channel? _bookChannel = default!;
    private BRARIVIA.Bitmex.WebSocket.V1.Trade.Channel? _tradeChannel = default!;
    private BRARIVIA.Bitmex.WebSocket.V1.Quotes.Channel? _quoteChannel = default!;
    private BRARIVIA.Bitmex.WebSocket.V1.Instrument.Channel? _instrumentChannel = default!;

    /// <summary>
    /// Private channels, subscribed together in FetchAccountInfo after authentication.
    /// </summary>
    private BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Wallet.Channel? _walletChannel = default!;
    private BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Position.Channel? _positionChannel = default!;
    private BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Order.Channel? _orderChannel = default!;


    /// <summary>
    /// The default points at a local endpoint, so Address must be set before connecting to the
    /// exchange.
    /// </summary>
    public BitmexConnector()
    {
        Address = "ws://127.0.0.1:8080/realtime";
        LoggerName = nameof(BitmexConnector);
    }

    #region Properties

    /// <summary>
    /// Address of the WebSocket API Endpoint.
    /// </summary>
    public string Address
    {
        get => _address!;
        set => _address = value;
    }

    /// <summary>
    /// Your API Key
    /// </summary>
    public string Key
    {
        get => _key!;
        set => _key = value;
    }

    /// <summary>
    /// Your API Secret.
    /// </summary>
    public string Secret
    {
        get => _secret!;
        set => _secret = value;
    }

    public BitmexDisplayCurrencies DisplayCurrency
    {
        get => _displayCurrency;
        set => _displayCurrency = value;
    }

    public StopOrderPriceTypes StopOrderPriceType
    {
        get => _stopOrderPriceType;
        set => _stopOrderPriceType = value;
    }

    public TimeSpan CommandProcessorInterval
    {
        get => _commandProcessorInterval;
        set => _commandProcessorInterval = value;
    }

    #endregion

    #region BaseConnector

    /// <summary>
    /// Each position gets a SecurityPositionManager bound to this connector.
    /// </summary>
    protected override ISecurityPositionManager CreatePositionManager(Position position)
    {
        return new SecurityPositionManager(this, position);
    }

    /// <summary>
    /// Validates the credentials before any network work, then resets the session state. The new
    /// depth builder and order caches mean ids and pending fills from an earlier session are not
    /// reused. Completion is asynchronous: the base connection is reported later from
    /// ProcessInstrument.
    /// </summary>
    protected override void OnConnect()
    {
        if (Key.IsNullOrEmpty())
            throw new ArgumentNullException(nameof(_key));

        if (Secret.IsNullOrEmpty())
            throw new ArgumentNullException(nameof(_secret));

        _isConnecting = true;
        _manuallyDisconnected = false;
        // Any address whose text includes "testnet" matches, because the check is a
        // case-insensitive substring search.
        _endPointIsTestNet = Address.IndexOf("test",
                StringComparison.InvariantCultureIgnoreCase) !=
            -1;
        _depthBuilder = new DepthBuilder();
        _openOrderUpdates = new Dictionary<string, List<PendingFill>>();
        _orderIds = new Dictionary<string, long>();
        PrepareRestService();
        ConnectWebSocket();
    }

    protected override void OnDisconnect()
    {
        // Marks the disconnect as requested, so the later socket close is reported with false.
        Disconnect(true);
    }

    private void Disconnect(bool manually)
    {
        _manuallyDisconnected = manually;
        DisconnectWebSocket();
        StopRestService();
    }

    /// <summary>
    /// Logs the failed REST command with its name and route.
    /// </summary>
    private void OnErrorResponse(string route, BaseCommand command, BaseResponse response)
    {
        this.LogError("Request '{CommandName}' on route '{Route}' returns error '{Error}'", command.CommandName, route);
    }

    /// <summary>
    /// Dispatches each queued message by ChannelType, casting it to the concrete type produced by
    /// the converter or by the connector itself. SubscriptionResult acknowledgements are ignored,
    /// and an unknown type throws ArgumentOutOfRangeException. PostOrder and DeleteOrder results
    /// share ProcessOrderResult and differ only in the isNewOrder flag.
    /// </summary>
    protected override void OnProcess(BaseResponse message)
    {
        switch (message.ChannelType)
        {
            case MessageChannelTypes.Info:
                ProcessInfo((InfoMessage)message);
                break;

            case MessageChannelTypes.Auth:
                ProcessAuth((AuthenticationResponse)message);
                break;

            case MessageChannelTypes.Instrument:
                ProcessInstrument((InstrumentResult)message);
                break;

            case MessageChannelTypes.Status:
                ProcessStatus((StatusMessage)message);
                break;

            case MessageChannelTypes.Warning:
                ProcessWarning((WarningMessage)message);
                break;

            case MessageChannelTypes.Error:
                ProcessError((ErrorMessage)message);
                break;

            case MessageChannelTypes.SecurityFilter:
                ProcessSecurityFilter((SecurityFilterMessage)message);
                break;

            case MessageChannelTypes.BookUpdate:
                ProcessBookUpdate((BRARIVIA.Bitmex.WebSocket.V1.Book.Update)message);
                break;

            case MessageChannelTypes.TradeUpdate:
                ProcessTradeUpdate((BRARIVIA.Bitmex.WebSocket.V1.Trade.Update)message);
                break;

            case MessageChannelTypes.QuotesUpdate:
                ProcessQuotesUpdate((BRARIVIA.Bitmex.WebSocket.V1.Quotes.Update)message);
                break;

            case MessageChannelTypes.InstrumentUpdate:
                ProcessInstrumentUpdate((BRARIVIA.Bitmex.WebSocket.V1.Instrument.Update)message);
                break;

            case MessageChannelTypes.Wallet:
                ProcessWalletUpdate((BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Wallet.Update)message);
                break;

            case MessageChannelTypes.PositionUpdate:
                ProcessPositionUpdate((BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Position.Update)message);
                break;

            // Position snapshots arrive as single Data items and take the same path as each
            // element of an update.
            case MessageChannelTypes.Position:
                ProcessPositionUpdate((BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Position.Data)message);
                break;

            case MessageChannelTypes.OrderUpdate:
                ProcessOrderUpdate((BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Order.Update)message);
                break;

            case MessageChannelTypes.PostOrderResult:
                ProcessOrderResult((PostOrderResult)message, true);
                break;

            case MessageChannelTypes.PutOrderResult:
                ProcessPutOrderResult((PutOrderResult)message);
                break;

            case MessageChannelTypes.DeleteOrderResult:
                ProcessOrderResult((DeleteOrderResult)message, false);
                break;

            case MessageChannelTypes.MyTrade:
                ProcessMyTrade((TradeMessage)message);
                break;

            case MessageChannelTypes.SubscriptionResult:
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(message.ChannelType), message.ChannelType,
                    "Unexpected MessageChannel");
        }
    }

    private void ProcessInfo(InfoMessage response)
    {
        this.LogInfo("Info message: {Message}", response);
    }

    private void ProcessStatus(StatusMessage response)
    {
        this.LogInfo("Status {Status}: {Message}", response.Status, response.Message);
    }

    private void ProcessWarning(WarningMessage response)
    {
        if (response.Exception is null)
        {
            this.LogError("API return warning: {Message}", response.Message);
        }
        else
        {
            // This variant passes the exception along to the logger.
            this.LogError("API return warning: " + response.Message, response.Exception, true);
        }
    }

    private void ProcessError(ErrorMessage response)
    {
        // Fatal message, in all cases.
        this.LogError("API returned a critical error: {Status} {Message}", response.Status, response.Message);

        // Raises a fatal error before disconnecting. Disconnect(false) leaves
        // _manuallyDisconnected false, so the close is reported with true unless the connector is
        // still connecting.
        this.RaiseError(new FatalConnectionErrorEcxeption(response.Message!));
        Disconnect(false);
    }

    /// <summary>
    /// The success path finishes the connect sequence. Instruments whose State is Unlisted or
    /// Settled are skipped and the rest are registered. Then the private channels are subscribed,
    /// _isConnecting is cleared and the base OnConnected is raised. An error string ends the
    /// attempt through OnDisconnected(false).
    /// </summary>
    private void ProcessInstrument(InstrumentResult response)
    {
        if (response.ErrorMessage.IsNullOrWhiteSpace())
        {
            this.LogInfo("Received all instruments data");
            var results = response.Result.Where(t =>
                !t.State.CompareInvariant("Unlisted") &&
                !t.State.CompareInvariant("Settled"));

            foreach (var instrument in results)
            {
                ProcessInstrument(instrument);
            }

            FetchAccountInfo();
            _isConnecting = false;
            OnConnected();
        }
        else
        {
            this.LogError("Failed to retrieve instrument data: {Error:l}", response.ErrorMessage);
            OnDisconnected(false);
        }
    }

    private void ProcessInstrument(InstrumentData instrument)
    {
        var symbol = instrument.Symbol.ToUpperInvariant();
        var key = $"{symbol}@{nameof(BitmexConnector)}";
        ProcessSecurity<InstrumentData>(symbol, key, instrument, (data, isNew, target) =>
        {
            if (isNew)
            {
                target.Code = symbol;
                target.Exchange = nameof(BitmexConnector);
                target.Instrument = symbol;
                target.Type = SecType.Crypto;
            }

            target.TickSize = data.TickSize;
            target.TickCost = data.TickSize;
            target.LotSize = data.LotSize;
            var expiry = data.Expiry;
            if (expiry.HasValue)
            {
                target.Expiration = expiry.Value;
            }
        });
    }

    /// <summary>
    /// Answers a search from the already loaded Securities. A match is kept when its Expiration is
    /// today or later, or is DateTime.MinValue for instruments without an expiry. No match yields
    /// an error plus an empty array, and any exception is logged and reported with an empty result.
    /// </summary>
    private void ProcessSecurityFilter(SecurityFilterMessage message)
    {
        SecurityFilter filter = message.GetSecurityFilter();

        try
        {
            var securities = Securities
                .Filter(filter, true, true, false)
                .Where(static (Security t) => t.Expiration >= DateTime.Today ||
                                              t.Expiration == DateTime.MinValue)
                .ToArray();

            Exception? error = securities.Length == 0
                ? new Exception("No one instruments found")
                : null;

            RaiseSearchSecuritiesResult(filter, error, securities);
        }
        catch (Exception ex)
        {
            this.LogError("Failed to search securities", ex, true);
            RaiseSearchSecuritiesResult(filter, ex, Enumerable.Empty<Security>());
        }
    }

    /// <summary>
    /// Instruments are requested only after a successful authentication, through the REST queue
    /// with a null configure callback.
    /// </summary>
    private void ProcessAuth(AuthenticationResponse response)
    {
        if (response.RequestSuccess)
        {
            this.LogInfo("Api succesfully authenticated");

            _restService!.Enqueue<GetInstrument>(null);
        }
        else
        {
            this.LogError("Api not authenticated");
            OnDisconnected(false);
        }
    }

    /// <summary>
    /// Each wallet row updates a portfolio named after its account number. For example, account
    /// 12345 becomes "12345" on a live endpoint and "12345Test" when _endPointIsTestNet is set. The
    /// balance itself is set by the ProcessWalletUpdate overload further down.
    /// </summary>
    private void ProcessWalletUpdate(BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Wallet.Update response)
    {
        foreach (var item in response.Data)
        {
            var walletNumber = item.Account;
            string portfolio =
                !_endPointIsTestNet
                    ? $"{walletNumber}"
                    : $"{walletNumber}Test";

            this.ProcessPortfolio<BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Wallet.Data>(walletNumber, portfolio, item,
                ProcessWalletUpdate);
        }
    }

    private void ProcessPositionUpdate(BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Position.Update update)
    {
        foreach (var data in update.Data)
        {
            ProcessPositionUpdate(data);
        }
    }

    /// <summary>
    /// The average price is forced to 0 when the position is flat (CurrentQty 0), and PnL values
    /// are converted to the display unit. The owning portfolio's PnL is recomputed on every update,
    /// and the lambda returns whatever target.Update returns.
    /// </summary>
    private void ProcessPositionUpdate(BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Position.Data response)
    {
        this.ProcessPosition(response.Account, response.Symbol, response, (data, isNew, target) =>
        {
            var openQty = data.CurrentQty;
            decimal? averagePrice = openQty != 0
                ? data.AvgEntryPrice
                : 0m;

            var openPnl = this.GetDisplayValue(data.UnrealisedPnl);
            var closePnl = this.GetDisplayValue(data.RealisedPnl);

            this.RequestPortfolioInformation(response.Account);

            return target.Update(openQty, averagePrice, openPnl, closePnl, null, null, null);
        });
    }

    /// <summary>
    /// Requests new portfolio information based on the account.
    /// </summary>
    private void RequestPortfolioInformation(long account)
    {
        // Passes null as both the portfolio name and the data. UpdatePortfolioPnl ignores the data
        // and reads only the current positions.
        this.ProcessPortfolio<BaseResponse>(account, null, UpdatePortfolioPnl, false);
    }

    /// <summary>
    /// Converts an amount in satoshi to DisplayCurrency. For example, 250,000,000 gives 2.5 for
    /// Xbt, 2,500 for MilliXbt and 2,500,000 for MicroXbt. An undefined enum value throws.
    /// </summary>
    private decimal GetDisplayValue(decimal amount)
    {
        return DisplayCurrency switch
        {
            BitmexDisplayCurrencies.Satoshi => amount,
            BitmexDisplayCurrencies.MicroXbt => amount / 100m,
            BitmexDisplayCurrencies.MilliXbt => amount / 100000m,
            BitmexDisplayCurrencies.Xbt => amount / 100000000m,
            _ => throw new ArgumentOutOfRangeException(nameof(DisplayCurrency), DisplayCurrency, null)
        };
    }

    /// <summary>
    /// A null amount stays null, so missing PnL fields are not reported as zero.
    /// </summary>
    private decimal? GetDisplayValue(decimal? amount)
    {
        if (amount is null) return null;

        return GetDisplayValue(amount.GetValueOrDefault());
    }

    private void ProcessBookUpdate(BRARIVIA.Bitmex.WebSocket.V1.Book.Update update)
    {
        // One timestamp covers all symbols in the message, and it is taken on receipt rather than
        // from the exchange.
        var updateTime = DateTime.UtcNow;
        foreach (var symbol in _depthBuilder!.MessageSymbols(update))
        {
            this.ProcessMarketDepths(symbol, security =>
            {
                return _depthBuilder
                    .Update(update, security, updateTime);
            });
        }
    }

    /// <summary>
    /// Trade sizes are made positive with Abs because direction comes from Side. Each tick carries
    /// the security's current OpenInterest, which ProcessInstrumentUpdate keeps up to date, and an
    /// empty trade id.
    /// </summary>
    private void ProcessTradeUpdate(BRARIVIA.Bitmex.WebSocket.V1.Trade.Update response)
    {
        foreach (var trade in response.Data)
        {
            this.ProcessSecurity(trade.Symbol, security =>
            {
                this.ProcessTick(security, 0, trade.Timestamp,
                    BitmexConverters.ToTradeDirection(trade.Side),
                    trade.Price,
                    trade.Amount.Abs(), string.Empty,
                    security.OpenInterest);
            });
        }
    }

    /// <summary>
    /// Each quote row produces two best-bid-ask updates, bid first and then ask, both stamped with
    /// the exchange timestamp.
    /// </summary>
    private void ProcessQuotesUpdate(BRARIVIA.Bitmex.WebSocket.V1.Quotes.Update response)
    {
        foreach (var data in response.Data)
        {
            this.ProcessBestBidAsk(data.Symbol, data.Timestamp,
                MarketDataType.Bid, data.BidPrice,
                data.BidSize, string.Empty);

            this.ProcessBestBidAsk(data.Symbol, data.Timestamp,
                MarketDataType.Ask, data.AskPrice,
                data.AskSize, string.Empty);
        }
    }

    private void ProcessInstrumentUpdate(BRARIVIA.Bitmex.WebSocket.V1.Instrument.Update response)
    {
        foreach (BRARIVIA.Bitmex.WebSocket.V1.Instrument.Data instrument in response.Data)
        {
            this.ProcessSecurity(instrument.Symbol, target =>
            {
                target.OpenInterest = instrument.OpenInterest;
            });
        }
    }

    /// <summary>
    /// Receives the synthetic TradeMessage built in TrackExecutions. Its Id holds the order's
    /// ExtId, and its Symbol holds the "orderId@leaves" string, which is used here as the
    /// transaction id.
    /// </summary>
    private void ProcessMyTrade(TradeMessage response)
    {
        var orderId = response.GetId();
        var transactionId = response.GetSymbol();

        this.ProcessMyTrade(orderId, transactionId, response, (order, target) =>
        {
            target.Price = order.GetPrice();
            target.Time = order.GetTimestamp();
            target.Volume = order.GetQuantity();
        });
    }

    #endregion

    #region Search Securities

    /// <summary>
    /// Searches run on the message queue. The filter is wrapped in a SecurityFilterMessage and
    /// answered in ProcessSecurityFilter, in order with the other messages.
    /// </summary>
    protected override void OnSearchSecurities(SecurityFilter filter)
    {
        var searchSecurity = new SecurityFilterMessage();
        searchSecurity.SetSecurityFilter(filter);

        Enqueue(searchSecurity);
    }

    /// <summary>
    /// A plain id is searched as both the Id and the Code of a crypto security.
    /// </summary>
    protected override void OnSearchSecurities(string securityId)
    {
        this.OnSearchSecurities(new SecurityFilter
        {
            Id = securityId,
            Code = securityId,
            Type = SecType.Crypto
        });
    }

    #endregion

    #region Market Data

    /// <summary>
    /// Builds one subscribe request for the security's code, with one channel per requested flag.
    /// TimeAndSales also subscribes the instrument channel, so ticks can carry open interest.
    /// </summary>
    protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
    {
        var request = new SubscriptionBuilder(RequestOperations.Subscribe, security.Code);

        if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
        {
            request.AddChannel(_bookChannel!);
        }

        if (subscriptionTypes.HasFlag(SubscriptionType.BestBidOffer))
        {
            request.AddChannel(_quoteChannel!);
        }

        if (subscriptionTypes.HasFlag(SubscriptionType.TimeAndSales))
        {
            request.AddChannel(_tradeChannel!);
            request.AddChannel(_instrumentChannel!);
        }

        var command = request.Build();

        SendCommand(command);
    }

    protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
    {
        var request = new SubscriptionBuilder(RequestOperations.Unsubscribe, security.Code);

        if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
        {
            request.AddChannel(_bookChannel!);
        }

        if (subscriptionTypes.HasFlag(SubscriptionType.BestBidOffer))
        {
            request.AddChannel(_quoteChannel!);
        }

        if (subscriptionTypes.HasFlag(SubscriptionType.TimeAndSales))
        {
            request.AddChannel(_tradeChannel!);
        }

        var command = request.Build();

        SendCommand(command);
    }

    /// <summary>
    /// Get all needed account data and subscribe to update events.
    /// </summary>
    private void FetchAccountInfo()
    {
        this.LogInfo("Start subscribe private data");
        // Snapshot handling is armed before subscribing, so the first order message (the current
        // open orders) is compared against the orders already known.
        _orderIsSnapshot = true;

        var request = new SubscriptionBuilder(RequestOperations.Subscribe)
            .AddChannel(_walletChannel!)
            .AddChannel(_positionChannel!)
            .AddChannel(_orderChannel!)
            .Build();
        SendCommand(request);
    }

    #endregion

    #region Order functionality

    /// <summary>
    /// New orders go out over REST with ClOrdId and UserData set to the order's ExtId. The ExtId
    /// returns as UserData in the PostOrderResult for error reporting. The numeric ClOrdId later
    /// lets ProcessOrderUpdate match websocket updates to this order.
    /// </summary>
    protected override void OnRegisterOrder(Order order)
    {
        _restService!.Enqueue<PostOrder>(command =>
        {
            command.ClOrdId = order.ExtId.ToString();
            command.Symbol = order.Security.Code;
            command.OrderType = BitmexConverters.ToBitmexOrderType(order.Type);
            command.OrderQty = order.QuantityToFill;
            command.TimeInForce = BitmexConverters.ToTimeInForce(order.ExpiryDate);
            command.Side = order.Direction;
            command.UserData = order.ExtId;
            command.ExecutionInstructions = BitmexConverters.GetExecutionInstructions(order, this.StopOrderPriceType);

            InitRestCommand(order, command, null);
        });
    }

    /// <summary>
    /// Amends by client id: the order's ExtId is sent as OrigClOrdId and the new order's ExtId as
    /// ClOrdId. The old price is passed to InitRestCommand so an unchanged limit price is not sent
    /// again.
    /// </summary>
    protected override void OnModifyOrder(Order order, Order newOrder)
    {
        // PutOrderIds travels as UserData, so ProcessPutOrderResult can reach both external ids.
        var userData = new PutOrderIds();
        userData.SetOrigExtId(newOrder.ExtId);
        userData.SetNewExtId(order.ExtId);

        _restService!.Enqueue<PutOrder>(command =>
        {
            command.OrigClOrdId = order.ExtId.ToInvariantString();
            command.ClOrdId = newOrder.ExtId.ToInvariantString();
            command.UserData = userData;
            // The new order's QuantityToFill is what it has left to fill (the old order's Unfilled
            // when only the price moves), so a changed quantity is sent as the leaves quantity.
            if (newOrder.QuantityToFill != order.Unfilled)
            {
                command.LeavesQty = newOrder.QuantityToFill;
            }

            InitRestCommand(newOrder, command, order.Price);
        });
    }

    /// <inheritdoc />
    protected override void OnCancelOrder(Order order, long extId)
    {
        // Cancels by exchange order id. The ExtId rides along as UserData so a failed cancel can
        // be reported against the order.
        _restService!.Enqueue<DeleteOrder>(command =>
        {
            command.OrderId = order.Id;
            command.UserData = order.ExtId;
        });
    }

    /// <summary>
    /// Success needs no handling here, because order state arrives on the order channel. On error,
    /// the UserData (the ExtId set when the command was built) is cast back to long and reported.
    /// </summary>
    private void ProcessOrderResult(BaseRestResponse response, bool isNewOrder)
    {
        var errorMessage = response.ErrorMessage;
        if (errorMessage.IsNullOrWhiteSpace())
        {
            return;
        }

        this.ProcessOrderError((long)response.UserData!, errorMessage, isNewOrder);
    }

    /// <summary>
    /// Results without PutOrderIds as UserData are ignored. On success, the returned order report
    /// is applied as an insert and the order keyed by GetNewExtId is set to Done. On error, the
    /// failure is reported against GetOrigExtId.
    /// </summary>
    private void ProcessPutOrderResult(PutOrderResult response)
    {
        if (response.UserData is not PutOrderIds ids)
        {
            return;
        }

        if (response.ErrorMessage.IsNullOrWhiteSpace())
        {
            OrderReport order = response.Result!;
            ProcessOrderUpdate(order, OperationActions.Insert);

            this.ProcessOrder<BaseResponse>(ids.GetNewExtId(), null,
                (_, t) => t.State = OrderStates.Done); // cancelReplace need to send new status
        }
        else
        {
            this.ProcessOrderError(ids.GetOrigExtId(), response.ErrorMessage!, true);
        }
    }

    /// <summary>
    /// On the first message after FetchAccountInfo, every known order is collected by Id and each
    /// entry present in the message is removed. The orders left over are not open on the exchange
    /// and are set to Done. Later messages skip this step.
    /// </summary>
    private void ProcessOrderUpdate(BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Order.Update response)
    {
        Dictionary<string, Order>? activeOrders = default;
        if (_orderIsSnapshot)
        {
            _orderIsSnapshot = false;
            activeOrders = this.Orders.ToDictionary<Order, string>(static t => t.Id);
        }

        foreach (OrderReport order in response.Data)
        {
            activeOrders?.Remove(order.OrderId);

            ProcessOrderUpdate(order, response.Action);
        }

        if (activeOrders is null) return;

        foreach (var item in activeOrders.Values)
        {
            this.ProcessOrder<BaseResponse>(item.ExtId, null, (_, orderState) => orderState.State = OrderStates.Done);
        }
    }

    /// <summary>
    /// The external id comes from ClOrdId when it parses as a long; otherwise it comes from
    /// _orderIds, where it is generated once per exchange order id. The callback returns true for a
    /// new order, false when Unfilled or State changed, and null when neither changed.
    /// </summary>
    private void ProcessOrderUpdate(OrderReport order, OperationActions action)
    {
        long extId;
        if (!long.TryParse(order.ClOrdId, out extId))
        {
            extId = _orderIds!.GetOrAdd(order.OrderId, _ => this.IdGenerator.GetLong());
        }

        this.ProcessOrder<BaseResponse>(order.Account,
            order.Symbol,
            extId, null, (_, isNew, target) =>
            {
                var unfilled = target.Unfilled;
                var orderState = target.State;

                UpdateOrderInformation(order, target, action, isNew, extId);

                if (isNew) return true;
                return target.Unfilled != unfilled || target.State != orderState
                    ? false
                    : null;
            });
    }

    /// <summary>
    /// Applies a report in a fixed order: ids and time, then price (flushing pending fills the
    /// first time a non-zero price arrives), trigger price, leaves quantity and status, and finally
    /// any new fill. The fill is tracked only after Unfilled and State have been updated.
    /// </summary>
    private void UpdateOrderInformation(OrderReport response, Order target, OperationActions action,
        bool isNew, long extId)
    {
        if (isNew)
        {
            CreateOrderUpdateCache(response, target, action, extId);
        }

        target.Id = response.OrderId;
        target.Time = response.Timestamp;
        // A price of zero means the price is unknown. Executions parked earlier under this order
        // id can only be priced now.
        if (target.Price == decimal.Zero &&
            response.Price is not null and not decimal.Zero)
        {
            target.Price = response.Price.Value;
            EnqueueOrderUpdates(response, target);
        }

        if (response.Price != null)
            target.Price = response.Price.Value;

        if (response.StopPx != null)
            target.TriggerPrice = response.StopPx.Value;

        // Example: Unfilled 10 with LeavesQty 4 gives an execution of 6, and Unfilled becomes 4.
        // For a canceled or rejected order the remaining quantity is not a fill, so neither the
        // execution nor Unfilled changes. A leaves value at or above Unfilled also yields no
        // execution.
        var isCanceled = IsCanceledOrRejected(response);
        var updatedExecution = 0m;
        if (response.LeavesQty is not null)
        {
            var leaves = response.LeavesQty.Value.Abs();
            var needTrack = !isCanceled
                            && target.Unfilled > leaves;

            updatedExecution = needTrack
                ? target.Unfilled - leaves
                : decimal.Zero;

            if (!isCanceled)
                target.Unfilled = leaves;
        }

        // An unknown OrdStatus string leaves State unchanged.
        if (BitmexConverters.TryParseOrderState(response.OrdStatus, out var state))
        {
            target.State = state;
        }

        if (updatedExecution != decimal.Zero)
        {
            EnqueueOrderUpdates(response, target, updatedExecution);
        }
    }

    /// <summary>
    /// Replays parked executions once the order has a price. Each PendingFill's price slot holds
    /// the leaves quantity it was stored with, and that value is passed back as leaves. The list is
    /// removed before the replay, so each entry is replayed only once.
    /// </summary>
    private void EnqueueOrderUpdates(OrderReport response, Order target)
    {
        var pendingExecutions = _openOrderUpdates!.TryGetAndRemove(target.Id);
        if (pendingExecutions is null)
        {
            return;
        }

        foreach (var oldExecution in pendingExecutions)
        {
            TrackExecutions(target, oldExecution.GetQuantity(), oldExecution.GetPrice(), response.Timestamp);
        }
    }

    /// <summary>
    /// Inserts require full order details, while other actions fill in only what the report
    /// carries. ExtId falls back to _orderIds when none is given.
    /// </summary>
    private void CreateOrderUpdateCache(OrderReport response, Order target, OperationActions? action,
        long? extId)
    {
        if (action is OperationActions.Insert)
        {
            UpdateNewOrder(response, target);
        }
        else
        {
            UpdateOldOrder(response, target);
        }

        target.ExtId = extId ?? _orderIds!.GetOrAdd(target.Id, CreateOrderExtId);
    }

    /// <summary>
    /// Uses SimpleLeavesQty, or 0 when absent, as the leaves part of the trade's transaction id.
    /// While the order price is still zero the fill is parked in _openOrderUpdates instead, because
    /// the trade is priced from the order.
    /// </summary>
    private void EnqueueOrderUpdates(OrderReport response, Order target, decimal execution)
    {
        var leavesAbs = response.SimpleLeavesQty.GetValueOrDefault().Abs();

        if (target.Price == decimal.Zero)
        {
            var values = _openOrderUpdates!.GetOrAdd(target.Id);
            var pendingFill = new PendingFill();
            pendingFill.SetPrice(leavesAbs);
            pendingFill.SetQuantity(execution);
            values.Add(pendingFill);
            return;
        }

        TrackExecutions(target, execution.Abs(), leavesAbs, response.Timestamp);
    }

    /// <summary>
    /// Emits a TradeMessage through Enqueue, so the fill comes back through OnProcess as MyTrade.
    /// For example, order "abc" with leaves 4 gives the transaction id "abc@4". The id differs for
    /// each fill as long as the leaves quantity keeps falling.
    /// </summary>
    private void TrackExecutions(Order order, decimal execQuantity, decimal leaves, DateTime time)
    {
        var execInstruction = $"{order.Id}@{leaves}";

        var myTrade = new TradeMessage();
        myTrade.SetId(order.ExtId);
        myTrade.SetPrice(order.Price);
        myTrade.SetTimestamp(time);
        myTrade.SetSymbol(execInstruction);
        myTrade.SetQuantity(execQuantity);

        Enqueue(myTrade);
    }

    /// <summary>
    /// Throws ArgumentNullException when the quantity, side or type is missing or cannot be parsed.
    /// The quantity is stored as a positive number because direction comes from Side.
    /// </summary>
    private static void UpdateNewOrder(OrderReport response, Order target)
    {
        var quantity = response.OrderQty;
        if (!quantity.HasValue)
        {
            throw new ArgumentNullException(nameof(OrderReport.OrderQty), "Order quantity is not specified");
        }

        if (!BitmexConverters.TryParseOrderDirection(response.Side, out var direction))
        {
            throw new ArgumentNullException(nameof(OrderReport.Side), "Order direction is not specified");
        }

        if (!BitmexConverters.TryParseOrderType(response.OrdType, out var type))
        {
            throw new ArgumentNullException(nameof(OrderReport.OrdType), "Order type is not specified");
        }

        target.Direction = direction;
        target.QuantityToFill = quantity.Value.Abs();
        target.Type = type;
    }

    /// <summary>
    /// Updates only the fields that are present and can be parsed.
    /// </summary>
    private static void UpdateOldOrder(OrderReport response, Order target)
    {
        if (BitmexConverters.TryParseOrderDirection(response.Side, out var direction))
        {
            target.Direction = direction;
        }

        if (response.OrderQty.HasValue)
        {
            target.QuantityToFill = response.OrderQty.Value.Abs();
        }

        if (BitmexConverters.TryParseOrderType(response.OrdType, out var type))
        {
            target.Type = type;
        }
    }

    /// <summary>
    /// Example: amending a limit order from 100 to 100 leaves Price unset. A new order passes
    /// previousPrice as null, so its price is always sent. Market orders carry no price, and types
    /// not listed set nothing.
    /// </summary>
    private static void InitRestCommand<T>(Order order, BaseOrderCommand<T> command, decimal? previousPrice)
        where T : BaseRestResponse, new()
    {
        switch (order.Type)
        {
            case OrderTypes.Limit:
                if (previousPrice != order.Price)
                {
                    command.Price = order.Price;
                }

                break;

            case OrderTypes.Market:
                break;

            case OrderTypes.Stop:
                command.StopPx = order.TriggerPrice;
                break;

            case OrderTypes.StopLimit:
                command.Price = order.Price;
                command.StopPx = order.TriggerPrice;
                break;
        }
    }

    /// <summary>
    /// Compares case-insensitively through ToUpper. A null status counts as neither canceled nor
    /// rejected.
    /// </summary>
    private static bool IsCanceledOrRejected(OrderReport response)
    {
        var status = response.OrdStatus?.ToUpper();
        return status == "CANCELED" || status == "REJECTED";
    }

    #endregion

    #region Common

    public override bool IsSupportedServerOCO => false;

    public override bool IsSupportedStopOrders => true;

    public override bool IsSupportedTradingFunctions => true;

    public override bool IsSupportedRussianMarket => false;

    public override bool IsSupportedAmericanFutures => false;

    public override bool IsSupportedAmericanStocks => false;

    public override bool IsSupportedCrypto => true;

    #endregion

    #region Private methods

    #region Websocket

    /// <summary>
    /// Creates fresh channel objects for each connection and registers all of them with a new
    /// converter. Subscriptions and deserialization both use these same instances.
    /// </summary>
    private void PrepareChannels()
    {
        //Channels
        _bookChannel = new BRARIVIA.Bitmex.WebSocket.V1.Book.Channel();
        _tradeChannel = new BRARIVIA.Bitmex.WebSocket.V1.Trade.Channel();
        _quoteChannel = new BRARIVIA.Bitmex.WebSocket.V1.Quotes.Channel();
        _instrumentChannel = new BRARIVIA.Bitmex.WebSocket.V1.Instrument.Channel();

        _walletChannel = new BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Wallet.Channel();
        _positionChannel = new BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Position.Channel();
        _orderChannel = new BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Order.Channel();

        var converter = new WebSocketMessageConverter();
        converter.RegisterTable(_bookChannel);
        converter.RegisterTable(_tradeChannel);
        converter.RegisterTable(_quoteChannel);
        converter.RegisterTable(_instrumentChannel);
        converter.RegisterTable(_walletChannel);
        converter.RegisterTable(_positionChannel);
        converter.RegisterTable(_orderChannel);
        _converter = converter;
    }

    private void ConnectWebSocket()
    {
        // Interpolating the bool renders "True" in the query string.
        var url = $"{Address}?heartbeat={true}";
        this.LogInfo("Bitmex real-time data connector is connecting to {Url}..", url);

        // Channels are prepared before the socket starts, so the first messages can already be
        // converted.
        PrepareChannels();

        _webSocket = new ObvenoWebSocket(this);

        _webSocket.Connected += OnConnected;
        _webSocket.Disconnected += OnDisconnected;
        _webSocket.Error += OnError;
        _webSocket.Message += OnNewMessage;
        _webSocket.StartClient(url);
    }

    private void DisconnectWebSocket()
    {
        if (_webSocket is not null)
        {
            _webSocket.Stop();
        }
        else
        {
            this.LogError("WebSocket not started!");
        }
    }

    /// <summary>
    /// Calls the base OnConnect and then sends the credentials. The connection is not reported
    /// complete until ProcessInstrument runs.
    /// </summary>
    private void OnConnected(ObvenoWebSocket _)
    {
        this.LogInfo("WebSocket connected");

        base.OnConnect();
        Authenticate();
    }

    /// <summary>
    /// Detaches the handlers and disposes the socket so a later ConnectWebSocket starts clean. The
    /// disconnect is then reported with true only when it was neither requested through
    /// OnDisconnect nor happened during setup.
    /// </summary>
    private void OnDisconnected(ObvenoWebSocket _, ObvenoWebSocket.CloseEventArgs __)
    {
        this.LogInfo("API is connectiong");

        if (_webSocket is not null)
        {
            // Remove all event listeners.
            _webSocket.Connected -= OnConnected;
            _webSocket.Disconnected -= OnDisconnected;
            _webSocket.Error -= OnError;
            _webSocket.Message -= OnNewMessage;
            _webSocket.Dispose();
            _webSocket = null!;
        }

        OnDisconnected(!_manuallyDisconnected && !_isConnecting);
    }

    /// <summary>
    /// Raises the error, then stops a socket that is still open; stopping it leads to
    /// OnDisconnected and its cleanup.
    /// </summary>
    private void OnError(ObvenoWebSocket _, Exception e)
    {
        this.LogError("WebSocket error", e, true);
        this.RaiseError(e);
        if (_webSocket is { IsConnected: true })
        {
            DisconnectWebSocket();
        }
    }

    /// <summary>
    /// Deserialization failures are logged and the frame is dropped, so one bad message does not
    /// stop the stream. Null results are skipped.
    /// </summary>
    private void OnNewMessage(ObvenoWebSocket _, string message)
    {
        try
        {
            this.LogDebug("Receive message: {Response:l}", message);
            var msg = JsonConvert.DeserializeObject<BaseResponse>(message,
                new JsonConverter[]
                {
                    _converter!
                });
            if (msg is not null)
            {
                Enqueue(msg);
            }
        }
        catch (Exception ex)
        {
            this.LogError("Cannot deserialize response", ex, true);
        }
    }

    private void SendCommand(WebSocketRequest command)
    {
        SendPayload(command);
    }

    /// <summary>
    /// The request arguments come from BuildAuthParameters using Key and Secret.
    /// </summary>
    private void Authenticate()
    {
        var request = new WebSocketRequest
        {
            Operation = RequestOperations.Authentication,
            Arguments = BitmexConverters.BuildAuthParameters(Key, Secret)
        };

        SendCommand(request);
    }

    /// <summary>
    /// Failures, including a closed socket, are logged but not rethrown, so callers such as
    /// subscriptions do not fail on a dropped connection. Authentication payloads are kept out of
    /// the debug log because their arguments are built from Key and Secret.
    /// </summary>
    private void SendPayload(object? payload)
    {
        try
        {
            if (_webSocket is not { IsConnected: true })
                throw new InvalidOperationException("Websocket not connected");

            var jsonPayload = JsonConvert.SerializeObject(payload);

            if (payload is not WebSocketRequest { Operation: RequestOperations.Authentication })
                this.LogDebug("Sending payload {@Payload}", jsonPayload);

            _webSocket.SendAsync(jsonPayload);
        }
        catch (Exception ex)
        {
            this.LogError("Cannot send a command", ex, true);
        }
    }

    #endregion

    /// <summary>
    /// Called for each wallet row by ProcessPortfolio. The balance is converted from satoshi to the
    /// display unit.
    /// </summary>
    private void ProcessWalletUpdate(BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Wallet.Data data,
        Portfolio portfolio)
    {
        portfolio.Balance = GetDisplayValue(data.Amount);
    }

    /// <summary>
    /// The portfolio's open and closed PnL are the sums of its positions' UnrealizedPnL and
    /// RealizedPnL. With no positions, both become 0.
    /// </summary>
    private void UpdatePortfolioPnl(BaseResponse? _, Portfolio portfolio)
    {
        decimal pnl = default;
        decimal realizedPnl = default;
        var positions = Positions.Where(t => t.Portfolio == portfolio);
        foreach (var position in positions)
        {
            pnl += position.UnrealizedPnL;
            realizedPnl += position.RealizedPnL;
        }

        portfolio.OpenPnL = pnl;
        portfolio.ClosedPnL = realizedPnl;
    }

    /// <summary>
    /// The signature matches GetOrAdd's factory; the exchange order id argument is ignored.
    /// </summary>
    private long CreateOrderExtId(string _)
    {
        return IdGenerator.GetLong();
    }

    #endregion

    /// <summary>
    /// One parked execution. The quantity is the filled amount, and the price slot holds the leaves
    /// quantity passed in from EnqueueOrderUpdates.
    /// </summary>
    private sealed class PendingFill
    {
        private decimal _price;
        private decimal _quantity;

        public decimal GetPrice()
        {
            return _price;
        }

        public void SetPrice(decimal value)
        {
            _price = value;
        }

        public decimal GetQuantity()
        {
            return _quantity;
        }

        public void SetQuantity(decimal value)
        {
            _quantity = value;
        }
    }

    /// <summary>
    /// Holds the two external ids of an amend. They are set in OnModifyOrder and read in
    /// ProcessPutOrderResult.
    /// </summary>
    private sealed class PutOrderIds
    {
        private long _origExtId;
        private long _newExtId;

        public long GetOrigExtId()
        {
            return _origExtId;
        }

        public void SetOrigExtId(long value)
        {
            _origExtId = value;
        }

        public long GetNewExtId()
        {
            return _newExtId;
        }

        public void SetNewExtId(long value)
        {
            _newExtId = value;
        }
    }
}
