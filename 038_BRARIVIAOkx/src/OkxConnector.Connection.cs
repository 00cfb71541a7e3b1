/*
 * Connecting runs as a fixed chain in OnConnect: credentials, socket handlers, REST base address,
 * instruments, private login, private subscriptions, public sockets, and finally Working status. A
 * failure at any step skips the rest and ends in HandleDisconnect. _connectionStatus gates the
 * socket-close handler, so closes during connecting only fail the pending socket waits. Pushes are
 * turned into platform updates through the base's Process* methods, and per-instrument state (open
 * interest, order book levels) lives in dictionaries between pushes. Every REST call and private
 * subscription first takes a token from a RateLimiter, so a burst waits instead of being refused.
 */
namespace BRARIVIA.Okx;

using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Http;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.Okx.RestMessages;
using BRARIVIA.Okx.WsMessages;
using BRARIVIA.Okx.WsMessages.Pushes;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

/// <summary>
/// What the connector's other files call and no file holds: the connection's course (instruments over
/// REST, the private stream's login and subscriptions, the public stream), the handlers of the pushes the
/// converter reads, and the REST requests of the orders and the leverage.
/// </summary>
public partial class OkxConnector
{
    /// <summary>
    /// SendLoginRequest stores one completion source per socket here, whose task _loginTask also
    /// holds. A new login on the same socket replaces the earlier entry.
    /// </summary>
    private readonly ConcurrentDictionary<ObvenoWebSocket, TaskCompletionSource<ObvenoWebSocket>> _loginTasks = new();
    /// <summary>
    /// OnOiPush writes the latest open interest per instrument, and OnTickPush attaches it to each
    /// tick. An instrument with no push yet gives 0, because TryGetValue leaves the default.
    /// </summary>
    private readonly ConcurrentDictionary<string, decimal> _openInterest = new();
    private readonly Dictionary<string, decimal> _currencyPrecisionStore = new();
    /// <summary>
    /// Per instrument, the levels with non-zero volume that OnDomPush last kept. A snapshot
    /// compares against these to zero out the levels it drops.
    /// </summary>
    private readonly Dictionary<string, List<MarketDepth>> _domSnapshots = new();
    private readonly object _disconnectionLocker = new();

    private RateLimiter _connectionLimiter;
    private RateLimiter _publicRequestLimiter;
    private RateLimiter _privateRequestLimiter;
    private RateLimiter loginSemaphore;

    /// <summary>
    /// This starts as a finished task holding null. Before any login, IsLoggedIn is false and
    /// WaitForLoginAsync returns null at once rather than waiting forever.
    /// </summary>
    private Task<ObvenoWebSocket> _loginTask = Task.FromResult<ObvenoWebSocket>(null);
    /// <summary>
    /// Handlers are attached once for the connector's life. Without this flag, each reconnect would
    /// attach them again and every message would be handled twice.
    /// </summary>
    private bool _socketHandlersSet;

    /// <summary>The error that ended the connection, raised to the platform when it disconnects.</summary>
    private Exception LastError { get; set; }

    private void SetRateLimiters()
    {
        // The stream allows 3 connections a second and 480 subscribe and login requests an hour.
        _connectionLimiter = new RateLimiter(3);
        // The public and private streams each get their own 480-an-hour budget, so private
        // subscriptions do not use up the public ones.
        _publicRequestLimiter = new RateLimiter(480, TimeSpan.FromHours(1));
        _privateRequestLimiter = new RateLimiter(480, TimeSpan.FromHours(1));
        loginSemaphore = new RateLimiter(1);
    }

    #region Connection

    /// <summary>
    /// This method is async void, so nothing awaits it. Every failure must be caught below, or it
    /// would go unobserved.
    /// </summary>
    protected override async void OnConnect()
    {
        base.OnConnect();
        // Because the status is Connecting, OnWsDisconnected returns early during this sequence
        // and starts no reconnects. A socket that drops mid-connect instead fails its pending
        // wait, which throws here.
        _connectionStatus = OkxConnectionStatus.Connecting;

        try
        {
            CheckCredentials(ApiSettings);
            SetSocketHandlers();

            // HttpClient throws if BaseAddress is set after it has sent a request. The address is
            // therefore replaced only when the settings changed, so a reconnect with the same URL
            // leaves it alone.
            if (_httpClient.BaseAddress?.OriginalString != ApiSettings.RestUrl)
                _httpClient.BaseAddress = new Uri(ApiSettings.RestUrl);

            // A failed instrument load throws before any socket is touched.
            await LoadInstrumentsAsync().ConfigureAwait(false);

            // A false result becomes a WebException, which goes to the catch like any other
            // failure.
            if (!await WebsocketAuthorization().ConfigureAwait(false))
                throw new WebException("Login to the private stream failed.");

            await SubscribePrivateAsync().ConfigureAwait(false);

            // Only sockets that are not connected are connected, so a reconnect leaves live public
            // sockets and their subscriptions in place.
            foreach (var socket in _websockets)
                if (!socket.IsConnected)
                    await ConnectWsAsync(socket, GetWsUrl(ApiSettings.PublicWsUrl)).ConfigureAwait(false);

            // The status change and OnConnected run on the connector's thread, as the security
            // updates in LoadInstrumentsAsync do.
            await SwitchToConnectorThreadAsync();
            _connectionStatus = OkxConnectionStatus.Working;
            OnConnected();
        }
        catch (Exception ex)
        {
            this.LogError("Connection failed", ex);
            LastError = ex;
            // The error is stored first so the disconnect can report it. This path passes false,
            // where a private socket closing while Working passes true.
            HandleDisconnect(false);
        }
    }

    protected override void OnDisconnect() => HandleDisconnection();

    protected override void OnSendHeartbeat() => WaitWsRequestsAsync();

    /// <summary>
    /// Connect is called synchronously and an already completed task is returned, so awaiting this
    /// does not wait for the connection to be up.
    /// </summary>
    private Task ConnectAsync()
    {
        Connect();
        return Task.CompletedTask;
    }

    private void SetSocketHandlers()
    {
        if (_socketHandlersSet)
            return;

        _socketHandlersSet = true;

        _privateWebsocket.Message += OnWsMessage;
        _privateWebsocket.Disconnected += OnWsDisconnected;
        _privateWebsocket.Error += OnError;

        // The public socket made with the connector; InitPublicWs sets those it adds.
        foreach (var socket in _websockets)
        {
            socket.Connected += OnWebSocketConnected;
            socket.Message += OnWsMessage;
            socket.Disconnected += OnWsDisconnected;
            socket.Error += OnError;
        }
    }

    /// <summary>
    /// The pending connect wait is removed before failing it, so each wait is failed at most once
    /// even if the socket reports several closes.
    /// </summary>
    private void OnWsDisconnected(ObvenoWebSocket socket, ObvenoWebSocket.CloseEventArgs args)
    {
        // A connect still waiting for this socket fails.
        if (_socketTasks.TryRemove(socket, out var pending))
            pending.TrySetException(new WebException($"Web socket {socket.Url} closed: {args.CloseStatusDescription}"));

        // Before Working, nothing is restarted and the connection is not taken down; OnConnect's
        // own failure path handles that.
        if (_connectionStatus != OkxConnectionStatus.Working)
            return;

        // A public socket stopped to be reset connects again with its subscriptions; the private one
        // takes the connection down.
        if (socket is OkxPublicWebsocket { NeedReset: true })
            Start_(socket);
        else if (socket == _privateWebsocket)
            HandleDisconnect(true);
    }

    private void EnterWsSubscriptionContext(ObvenoWebSocket socket, string url)
    {
        LogCommand(socket, "Connected to " + url);
    }

    /// <summary>
    /// Spot instruments are loaded first, then swaps. A null response, a code other than success,
    /// or a missing list each throws, and with a null response the message part of the error is
    /// empty.
    /// </summary>
    private async Task LoadInstrumentsAsync()
    {
        foreach (var instType in new[] { Resources.SpotInstType, Resources.SwapInstType })
        {
            var response = await RequestToServer<InstrumentRestResponse>($"/api/v5/public/instruments?instType={instType}").ConfigureAwait(false);
            if (response?.Code != Resources.SuccessCode || response.Instruments is null)
                throw new HttpRequestException($"Instruments {instType} request failed: {response?.Message}");

            // Securities are registered on the connector's thread; the HTTP continuation may
            // resume on any thread.
            await SwitchToConnectorThreadAsync();

            foreach (var info in response.Instruments)
            {
                var initializer = new SecurityInitializer
                {
                    Info = info,
                    Exchange = "OKX",
                    InstType = info.InstType,
                    ErrorPrefix = info.InstId + ": ",
                    Connector = this,
                };

                ProcessSecurity(info.InstId, info.InstId, info, initializer.Fill);
            }
        }
    }

    #endregion

    #region Platform requests

    /// <summary>
    /// Subscribe and unsubscribe both go through OnSubscribe with a flag and return at once, so the
    /// platform does not wait for the exchange to confirm.
    /// </summary>
    protected override Task OnSearchSecuritiesAsync(SecurityFilter filter) => SearchSecuritiesAsync(filter);

    protected override Task OnSubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
    {
        OnSubscribe(security, subscriptionTypes, true);
        return Task.CompletedTask;
    }

    protected override Task OnUnsubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
    {
        OnSubscribe(security, subscriptionTypes, false);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The cancel is sent by order; the extId argument is not passed on.
    /// </summary>
    protected override Task OnCancelOrderAsync(Order order, long extId) => CancelOrderAsync(order);

    protected override Task OnChangeMarginParametersAsync(Position position, bool? isolated, decimal? leverage)
        => SetLeverageInfo(position, isolated, leverage);

    /// <summary>
    /// Only the updated copy is touched: its state is set to Cancelled directly.
    /// </summary>
    private static void MarkCanceling(Order order, Order updated)
    {
        updated.State = OrderStates.Cancelled;
    }

    #endregion

    #region Pushes

    /// <summary>
    /// For each trade: a side other than buy or sell becomes Between; an id or time that does not
    /// parse becomes 0, which turns the time into the Unix epoch; and open interest is the last
    /// value OnOiPush stored for the instrument.
    /// </summary>
    private void OnTickPush(WsTickPush push)
    {
        foreach (var tick in push.Ticks)
        {
            var side = tick.Side switch
            {
                Resources.Buy => TradeDirection.Buy,
                Resources.Sell => TradeDirection.Sell,
                _ => TradeDirection.Between,
            };

            _openInterest.TryGetValue(tick.Instrument, out var openInterest);
            ProcessTick(tick.Instrument, tick.TradeId.ToInt64().GetValueOrDefault(),
                tick.Time.ToInt64().GetValueOrDefault().FromUnixTimestampMs(), side,
                tick.Price.StrToDecimal(), tick.Size.StrToDecimal(), string.Empty, openInterest);
        }
    }

    /// <summary>
    /// The value is stored first so the next ticks carry it, then the security itself is updated.
    /// </summary>
    private void OnOiPush(OiData[] data)
    {
        foreach (var item in data)
        {
            _openInterest[item.InstId] = item.Oi.StrToDecimal();
            ProcessSecurity(item.InstId, security => UpdateOpenInterest(security, item));
        }
    }

    /// <summary>
    /// Bid and ask are sent with the one timestamp of the ticker.
    /// </summary>
    private void OnBestPush(string instId, TickerInfo ticker)
    {
        var time = ticker.Ts.ToInt64().GetValueOrDefault().FromUnixTimestampMs();
        ProcessBestBidAsk(instId, time, MarketDataType.Bid, ticker.BidPx.StrToDecimal(), ticker.BidSz.StrToDecimal(), string.Empty);
        ProcessBestBidAsk(instId, time, MarketDataType.Ask, ticker.AskPx.StrToDecimal(), ticker.AskSz.StrToDecimal(), string.Empty);
    }

    /// <summary>
    /// A snapshot (any push but an "update") replaces the security's book: its levels that the snapshot
    /// leaves out go with volume zero; an update changes the levels it names (volume zero removes one).
    /// </summary>
    private void OnDomPush(WsDomPush push)
    {
        var instId = push.Info.InstId;

        foreach (var dom in push.Dom)
        {
            var time = dom.Time.ToInt64().GetValueOrDefault().FromUnixTimestampMs();
            // The bids come first in the list, then the asks, each parsed with the entry's own
            // time.
            var levels = dom.Bids.Select(level => ParseDepth(level, MarketDataType.Bid, time))
                .Concat(dom.Asks.Select(level => ParseDepth(level, MarketDataType.Ask, time)))
                .ToList();

            // Each book entry in the push gets its own tracker, so changes and best prices are
            // published per entry.
            var tracker = _orderBooksManager.BeginChanges(instId);
            _domSnapshots.TryGetValue(instId, out var book);
            book ??= new List<MarketDepth>();

            // Example: the book holds bids at 100 and 101, and a snapshot brings bids at 101 and
            // 102. Bid 100 is tracked with volume 0 and the book is emptied. The loop below then
            // tracks 101 and 102 and keeps both.
            if (push.Action != "update")
            {
                foreach (var old in book.Where(old => !levels.Any(l => l.Type == old.Type && l.Price == old.Price)))
                    tracker.TrackChange(new MarketDepth { Price = old.Price, Type = old.Type, Volume = 0, Time = time });
                book = new List<MarketDepth>();
            }

            foreach (var level in levels)
            {
                tracker.TrackChange(level);
                // The old entry at the same side and price is always removed before adding, so the
                // book holds at most one level per side and price, and a zero-volume update leaves
                // it out.
                book.RemoveAll(l => l.Type == level.Type && l.Price == level.Price);
                if (level.Volume != 0)
                    book.Add(level);
            }

            _domSnapshots[instId] = book;

            var changes = tracker.GetChanges();
            ProcessMarketDepths(instId, security => AssignSecurity(changes, security));

            // Best bid and ask are sent only when the tracker reports a new one, so an update deep
            // in the book sends none.
            if (tracker.NewBestBid is { } bestBid)
                ProcessBestBidAsk(instId, bestBid);
            if (tracker.NewBestAsk is { } bestAsk)
                ProcessBestBidAsk(instId, bestAsk);
        }
    }

    /// <summary>
    /// The balance's currency serves as both identifiers of the portfolio.
    /// </summary>
    private void ApplyBalance(BalanceInfo balance)
    {
        ProcessPortfolio(balance.Ccy, balance.Ccy, portfolio => UpdatePortfolio(portfolio, balance));
    }

    private void OnPositionPush(OkxPosition position)
    {
        // UpdatePositionRisk passes its fourth value as the volume and its fifth as the price.
        ProcessPosition(position.Ccy, position.InstId, (_, manager) => UpdatePositionRisk(manager, position,
            position.LiqPx.StrToDecimal(), position.UnrealizedPl.StrToDecimal(), position.Pos.StrToDecimal(), position.AvgPx.StrToDecimal()));
    }

    /// <summary>A position push holding one instrument and side twice.</summary>
    private static bool CheckDuplciatePositions(OkxPosition[] positions)
    {
        // Margin mode is part of the key, so one instrument and side held in both cross and
        // isolated mode is not a duplicate.
        return positions.GroupBy(p => (p.InstId, p.PosSide, p.MgnMode)).Any(g => g.Count() > 1);
    }

    /// <summary>The order's account is the portfolio of its security's quote currency.</summary>
    private string GetOrderAccount(string instId, string ccy)
        => GetSecurity(instId)?.QuoteCurrency ?? ccy;

    /// <summary>
    /// A client id that does not parse as a number gives 0.
    /// </summary>
    private static long GetExtId(string clOrdId) => clOrdId.ToInt64().GetValueOrDefault();

    /// <summary>
    /// Plain orders go through OrderStreamProcessing with the push's request id, while the algo
    /// overload below goes through UpdateStopOrder.
    /// </summary>
    private void OnOrderPush(OkxOrder order)
    {
        ProcessOrder(GetOrderAccount(order.InstId, order.Ccy), order.InstId, GetExtId(order.ClOrdId),
            (_, item) => OrderStreamProcessing(order.ReqId, order, item));
    }

    private void OnOrderPush(OkxStopOrder order)
    {
        ProcessOrder(GetOrderAccount(order.InstId, order.Ccy), order.InstId, GetExtId(order.ClOrdId),
            (_, item) => UpdateStopOrder(order, item));
    }

    /// <summary>
    /// The fee is negated into the commission: a fee of "-0.5" gives a commission of 0.5.
    /// </summary>
    private void OnMyTradePush(OkxOrder order)
    {
        ProcessMyTrade(GetExtId(order.ClOrdId), order.TradeId, trade =>
        {
            trade.Price = order.FillPx.StrToDecimal();
            trade.Volume = order.FillSz.StrToDecimal();
            trade.Time = order.FillTime.ToInt64().GetValueOrDefault().FromUnixTimestampMs();
            trade.Commission = -order.FillFee.StrToDecimal();
        });
    }

    /// <summary>
    /// With no risk data, leverage can be changed in steps of 0.01.
    /// </summary>
    private OkxRiskInfo GetDefaultRisk() => new() { LeverageIncrement = 0.01m };

    #endregion

    #region Private stream requests

    /// <summary>
    /// Orders and algo orders are subscribed for every instrument type ("ANY"); the account channel
    /// takes no type.
    /// </summary>
    private Task WebsocketOrdersSubscribe() => SendPrivateSubscription("orders", "ANY");

    private Task WebsocketAlgoOrdersSubscribe() => SendPrivateSubscription("orders-algo", "ANY");

    private Task WebsocketAccountsSubscribe() => SendPrivateSubscription("account", null);

    /// <summary>
    /// Each subscription waits for one token of the private budget before it is sent.
    /// </summary>
    private async Task SendPrivateSubscription(string channel, string instType)
    {
        await _privateRequestLimiter.WaitAsync(1).ConfigureAwait(false);
        SendMessage(new WsSubscriptionRequest
        {
            Operation = "subscribe",
            Args = new List<IWsRequest> { new WsPrivateSubscription { Channel = channel, InstType = instType } }
        }, _privateWebsocket);
    }

    /// <summary>
    /// True only when the latest login task finished without error and produced a socket.
    /// </summary>
    private bool IsLoggedIn() => _loginTask is { IsCompletedSuccessfully: true, Result: not null };

    /// <summary>
    /// The completion source is stored before the request goes out, so even an immediate reply
    /// finds it. _loginTask is replaced, so WaitForLoginAsync follows the newest login.
    /// </summary>
    private void SendLoginRequest(WsLoginRequest request, ObvenoWebSocket socket)
    {
        var login = new TaskCompletionSource<ObvenoWebSocket>();
        _loginTasks[socket] = login;
        _loginTask = login.Task;
        SendMessage(request, socket);
    }

    private Task WaitForLoginAsync() => _loginTask;

    #endregion

    #region REST requests

    /// <summary>
    /// Placing plain and algo orders share the order20 limiter, both cancels share cancelOrder20,
    /// and amends use amendOrder20.
    /// </summary>
    private Task<OrderReqResponse> OkxPlaceOrder(string body)
        => PostAsync<OrderReqResponse>("/api/v5/trade/order", body, order20);

    private Task<OrderReqResponse> RequestCreateStopOrder(string body)
        => PostAsync<OrderReqResponse>("/api/v5/trade/order-algo", body, order20);

    private Task<OrderReqResponse> OkxCancelOrder(string body)
        => PostAsync<OrderReqResponse>("/api/v5/trade/cancel-order", body, cancelOrder20);

    private Task<OrderReqResponse> SendCancelAlgoOrders(string body)
        => PostAsync<OrderReqResponse>("/api/v5/trade/cancel-algos", body, cancelOrder20);

    private Task<OrderReqResponse> OkxAmendOrder(string body)
        => PostAsync<OrderReqResponse>("/api/v5/trade/amend-order", body, amendOrder20);

    /// <summary>
    /// The leverage is written with the invariant culture, so 2.5 is sent as "2.5" on any machine.
    /// This call draws on _globalLimiter rather than an order limiter.
    /// </summary>
    private Task<LeverageResponse> OkxSetSecurityLeverage(string instrumentId, string marginMode, decimal leverage)
        => PostAsync<LeverageResponse>("/api/v5/account/set-leverage", JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            ["instId"] = instrumentId,
            ["lever"] = leverage.ToString(CultureInfo.InvariantCulture),
            ["mgnMode"] = marginMode,
        }), _globalLimiter);

    private Task<LeverageResponse> SetLeverageRequest(string instrumentId, string marginMode, decimal leverage)
        => SetSecurityLeverage(instrumentId, marginMode, leverage);

    /// <summary>
    /// One token is taken before the POST, which goes out with the same true flag as
    /// SendPrivateRequest's signed request.
    /// </summary>
    private async Task<T> PostAsync<T>(string path, string body, RateLimiter limiter)
    {
        await limiter.WaitAsync(1).ConfigureAwait(false);
        return await RestRequestAsync<T>(true, HttpMethod.Post, path, body).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends a signed request; the reply's first entry is the result, and each entry's order goes to the
    /// handler (a new order only where <paramref name="allowCreate"/>).
    /// </summary>
    private async Task<PrivateRequestResult> SendPrivateRequest<TItem, TResponse>(string path, HttpMethod method, object request,
        Action<string, TItem, Order> handler, bool allowCreate, Order order)
        where TResponse : OrderReqResponse
    {
        // The path is prefixed with "/api/v5/", and the request object is serialized with Json.NET
        // as the body.
        var response = await RestRequestAsync<TResponse>(true, method, "/api/v5/" + path, JsonConvert.SerializeObject(request)).ConfigureAwait(false);
        // A null response, no order list, or an empty one all return null; otherwise only the
        // first entry is read.
        var result = response?.Orders?.FirstOrDefault();
        if (result is null)
            return null;

        // With allowCreate, the exchange's order id is written onto the order passed in.
        if (allowCreate)
            order.Id = result.OrdId;

        return new PrivateRequestResult(result.SCode, result.SMsg);
    }

    /// <summary>
    /// Carries the first entry's sCode and sMsg back to the caller.
    /// </summary>
    private sealed record PrivateRequestResult(string sCode, string sMsg);

    #endregion
}

/// <summary>
/// The body of a new limit or market order, as <see cref="OkxConnector.PlaceOrder(Order)"/> makes it; null
/// for the other types.
/// </summary>
internal static class OrderReq
{
    /// <summary>
    /// Any type but limit or market returns null. A price is set only for limit orders, any
    /// direction other than Buy becomes a sell, the size is QuantityToFill, and the trade mode is
    /// always cross.
    /// </summary>
    public static PlaceOrderRequest Create(Order order)
    {
        if (order.Type is not (OrderTypes.Limit or OrderTypes.Market))
            return null;

        return new PlaceOrderRequest
        {
            ClOrdId = order.ExtId.ToString(),
            Side = order.Direction == OrderDirections.Buy ? Resources.Buy : Resources.Sell,
            Price = order.Type == OrderTypes.Limit ? order.Price.ToString(CultureInfo.InvariantCulture) : null,
            InstId = order.Security.Code,
            Size = order.QuantityToFill.ToString(CultureInfo.InvariantCulture),
            OrdType = order.Type == OrderTypes.Limit ? Resources.Limit : Resources.Market,
            TdMode = Resources.Cross,
            Tag = Resources.OrderTag,
        };
    }
}
