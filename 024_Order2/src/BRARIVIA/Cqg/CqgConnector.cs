/*
 * Connects to a trading server over a secure WebSocket that exchanges protobuf-serialized
 * ClientMsg and ServerMsg messages. It maps the server's logon, account, balance, contract,
 * market-data, order and position reports onto the base connector's securities, portfolios,
 * positions, orders and trades. Incoming frames are deserialized on the socket's event thread and
 * enqueued to the base class, which later passes them to OnProcess; every outgoing message goes
 * through SendRequest. A successful logon fixes the base time used to turn server millisecond
 * offsets into DateTime values, then sends the account, balance and trade-subscription requests
 * that the contract and portfolio lookups depend on. Security searches and market-data changes are
 * queued and drained by one background task at a time, and a separate socket and lock serve a
 * queue of demo-credential requests.
 */
using System;
using OBVENO.DataFeedsCore;
using BRARIVIA.Attributes;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using MarketData2;
using ProtoBuf;
using UserSession2;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using WebAPI2;
using WebSocketSharp;
using Order2;
using TradingAccount2;
using TradeRouting2;
using Metadata2;
using TradingSession2;
using Order = OBVENO.DataFeedsCore.Order;
using OrderStatus = Order2.OrderStatus;

// ReSharper disable StringLiteralTypo
namespace BRARIVIA.Cqg;

public class CqgConnector : BaseConnector<ServerMsg, string, string, CqgPositionManager>
{
    #region Constructors

    /// <summary>
    /// Sets the log name and a default 100 ms pause, which ProcessOrderBook awaits after each
    /// market-data subscription request.
    /// </summary>
    public CqgConnector()
    {
        LoggerName = "CQG";
        SubscriptionDelay = TimeSpan.FromMilliseconds(100);
    }

    #endregion

    #region Fields and properties

    /// <summary>
    /// A nullable enum's default is null. A null currency marks an account's base portfolio from
    /// the accounts report; currency-specific portfolios are keyed by the currency from balances or
    /// contract metadata.
    /// </summary>
    private static readonly Currencies? s_defaultCurrency = default;
    /// <summary>
    /// Maps (account id, currency) to a portfolio key. ProcessAccountsReports fills the
    /// null-currency entries and GetOrCreatePortfolioId adds the others; ResetCaches clears it on
    /// every connect.
    /// </summary>
    private readonly Dictionary<Tuple<int, Currencies?>, string> m_portfolioIds = new();
    /// <summary>
    /// Maps a contract id to its contract symbol, which is used as the instrument key, and to its
    /// currency. Filled by ProcessContractMetadata; lookups of an unknown contract id throw
    /// InvalidOperationException.
    /// </summary>
    private readonly Dictionary<uint, Tuple<string, Currencies?>> m_instrumentPortfolios = new();
    /// <summary>
    /// Symbol-resolution requests still waiting for an answer, keyed by request id. Every access
    /// locks the dictionary, because the background order-book task adds entries while message
    /// processing removes them.
    /// </summary>
    private readonly Dictionary<long, SearchData> m_searchDatas = new();
    /// <summary>
    /// Holds the first order of an OCO group until the second order of the same group arrives in
    /// OnRegisterOrder; both are then sent together.
    /// </summary>
    private readonly Dictionary<string, Order> m_waitingOCOOrders = new();
    /// <summary>
    /// 0 or 1, switched with Interlocked, so that at most one ProcessOrderBook task drains
    /// m_orderBook at a time.
    /// </summary>
    private int m_baseTimeProcessInProcess;
    private WebSocket? m_webSocket;
    /// <summary>
    /// The last market-data level requested for each security. SendMarketDataRequest skips
    /// unchanged levels, and the subscription-status handler checks confirmations against this map.
    /// </summary>
    private readonly SyncDictionary<Security, MarketDataSubscription.Level> m_subscriptions = new();
    /// <summary>
    /// Taken from the logon result. Quote, ping and expiration times arrive as millisecond offsets
    /// from this moment.
    /// </summary>
    private DateTime m_baseTime;

    /// <summary>
    ///     Флаг попытки переподключения к серверу
    /// </summary>
    private bool m_reconnecting;

    /// <summary>
    /// Set by OnDisconnect and cleared by OnConnect. On a forced logoff it is set to the inverse of
    /// ReconnectOnForced.
    /// </summary>
    private bool m_disconnecting;
    private string m_address;
    private int m_port;
    private string m_login;
    private string m_password;
    /// <summary>
    /// Holds SecurityFilter items (searches) and Security items (subscription changes) in arrival
    /// order. ProcessOrderBook takes and drops items of any other type.
    /// </summary>
    private readonly BlockingCollection<object> m_orderBook = new();
    /// <summary>
    /// Collects order-book levels from one real-time message; it is reset at the start of each
    /// message.
    /// </summary>
    private readonly InvalidQuoteHelper m_invalidQuoteHelper = new();
    private TimeSpan m_subscriptionDelay;
    private bool m_reconnectOnForced;
    /// <summary>
    /// Socket used only for demo-credential requests, separate from m_webSocket. It is set and
    /// cleared under m_demoLock.
    /// </summary>
    private WebSocket? m_demoWebSocket;
    /// <summary>
    /// FIFO of pending demo requests. The head is the request currently sent to the server; results
    /// are matched to the head in order.
    /// </summary>
    private readonly Queue<(DemoCredentials request, TaskCompletionSource<DemoCredentials> source)> m_demoRequests = new();
    private readonly object m_demoLock = new();
    /// <summary>
    /// Null when no demo connection cycle is running. Set to 3 when the first request starts a
    /// cycle, and lowered by one each time the socket closes with requests still pending.
    /// </summary>
    private int? m_demoAttempts;
    private readonly TimeSpan m_demoRetryDelay = TimeSpan.FromSeconds(5);

    #endregion

    #region Public and private methods

    /// <summary>
    /// Capability flags read by the base connector: server-side OCO, stop orders, trading and
    /// American futures are supported; the Russian market and American stocks are not.
    /// </summary>
    public override bool IsSupportedServerOCO => true;
    public override bool IsSupportedStopOrders => true;
    public override bool IsSupportedTradingFunctions => true;
    public override bool IsSupportedRussianMarket => false;
    public override bool IsSupportedAmericanFutures => true;
    public override bool IsSupportedAmericanStocks => false;

    /// <summary>
    ///     IP-адрес торгового сервера CQG API
    /// </summary>
    public string Address
    {
        get => m_address;
        set => m_address = value;
    }

    /// <summary>
    ///     Порт торгового сервера CQG API
    /// </summary>
    public int Port
    {
        get => m_port;
        set => m_port = value;
    }

    /// <summary>
    ///     Логин для входа на сервер CQG API
    /// </summary>
    public string Login
    {
        // Read by WebSocket_OnOpen into the Logon message; the demo-credential flow does not use
        // it.
        get => m_login;
        set => m_login = value;
    }

    /// <summary>
    ///     Пароль для входа на сервер CQG API
    /// </summary>
    public string Password
    {
        // Sent in plain form inside the Logon message, which travels over the TLS socket.
        get => m_password;
        set => m_password = value;
    }

    /// <summary>
    /// When true, a forced logoff leaves m_disconnecting false, so the following socket close
    /// passes true to OnDisconnected once logon had succeeded.
    /// </summary>
    public bool ReconnectOnForced
    {
        get => m_reconnectOnForced;
        set => m_reconnectOnForced = value;
    }

    /// <summary>
    ///     Delay before next subscription request
    /// </summary>
    public TimeSpan SubscriptionDelay
    {
        // Awaited after each market-data subscription request in ProcessOrderBook; it does not
        // delay search requests.
        get => m_subscriptionDelay;
        set => m_subscriptionDelay = value;
    }

    /// <summary>
    /// One manager per position, each holding a reference back to this connector.
    /// </summary>
    protected override CqgPositionManager CreatePositionManager(
        Position position)
    {
        return new CqgPositionManager(this, position);
    }

    protected override void OnConnect()
    {
        // Stays true until ProcessLogonResult sees success; until then WebSocket_OnClose passes
        // false to OnDisconnected.
        m_reconnecting = true;
        m_disconnecting = false;

        // Maps and queued signals from an earlier session are dropped before the new socket
        // exists, so contract ids, portfolio ids and subscriptions are rebuilt from this session's
        // reports only.
        ResetCaches();
        ClearOrderBook();

        // No path is appended; the server is addressed by host and port alone.
        var address = $"wss://{Address}:{Port}";

        LoggerHelper.LogInfo(this, "Connection to {0}", address);

        m_webSocket = new WebSocket(address);

        m_webSocket.SslConfiguration.EnabledSslProtocols =
            SslProtocols.Tls |
            SslProtocols.Tls11 |
            SslProtocols.Tls12 |
            SslProtocols.Tls13;

        // Handlers are attached before Connect because the open event, which sends the logon,
        // fires during the connect call.
        m_webSocket.OnOpen += WebSocket_OnOpen;
        m_webSocket.OnClose += WebSocket_OnClose;
        m_webSocket.OnError += WebSocket_OnError;
        m_webSocket.OnMessage += WebSocket_OnMessage;
        // WebSocketSharp's Connect blocks until the handshake finishes or fails. On success
        // WebSocket_OnOpen sends the logon; on failure the error and close handlers run.
        m_webSocket.Connect();
    }

    protected override void OnDisconnect()
    {
        // The socket is not closed here. The server answers the Logoff with LoggedOff, and
        // ProcessLoggedOff closes it; the flag makes that close report false to OnDisconnected.
        m_disconnecting = true;

        LoggerHelper.LogInfo(this, "Disconnecting...");

        var request = new ClientMsg
            { Logoff = new Logoff() };

        // SendRequest throws InvalidOperationException if no socket was ever created.
        SendRequest(request);
    }

    private void WebSocket_OnOpen(object sender, EventArgs e)
    {
        LoggerHelper.LogInfo(this, "WebSocket is opened");

        // The base connect notification is raised as soon as the socket opens, before logon.
        // OnConnected follows only after a successful LogonResult.
        base.OnConnect();

        // The result of this request arrives as a LogonResult and is handled by
        // ProcessLogonResult; credentials are read from Login and Password at this moment.
        var logon = new Logon
        {
            UserName = Login,
            Password = Password,
            ClientAppId = "BRARIVIA",
            ClientVersion = "0.0.1",
            MaxCollapsingLevel = 3,
            DropConcurrentSession = true,
            ProtocolVersionMajor = 2,
            ProtocolVersionMinor = 72,
            PrivateLabel = "BRARIVIA"
        };

        var request = new ClientMsg { Logon = logon };

        SendRequest(request);
    }

    private void WebSocket_OnClose(object sender, EventArgs e)
    {
        LoggerHelper.LogInfo(this, "Socket is closed");

        // True only when logon had succeeded (not reconnecting) and the close was not requested
        // (not disconnecting). A failed logon, OnDisconnect or a forced logoff without
        // ReconnectOnForced all pass false.
        base.OnDisconnected(!m_reconnecting && !m_disconnecting);
    }

    private void WebSocket_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
    {
        LoggerHelper.LogError(this, "WebSocket error", e.Exception, true);

        // The error is reported first, then the socket is closed, which leads to WebSocket_OnClose
        // and the disconnect notification.
        RaiseError(e.Exception);

        CloseSocket();
    }

    private void WebSocket_OnMessage(object sender, MessageEventArgs e)
    {
        try
        {
            // Each binary frame holds exactly one ServerMsg.
            using var ms = new MemoryStream(e.RawData);

            var msg = Serializer.Deserialize<ServerMsg>(ms);

            LoggerHelper.LogDebug(this, "A new message received: {0}", msg);

            // Processing is deferred: the base queue later hands the message to OnProcess, so the
            // socket thread only deserializes.
            base.Enqueue(msg);
        }
        catch (Exception ex)
        {
            // A frame that fails to deserialize is logged and dropped; the socket stays open.
            LoggerHelper.LogError(this, "An error has occurred while processing a new message", ex, true);
        }
    }

    private void CloseSocket()
    {
        try
        {
            var ws = m_webSocket;

            if (ws == null)
                return;

            // Only an open socket is closed; a socket that is connecting, closing or closed is
            // left as it is. Exceptions are logged and not rethrown.
            if (ws.ReadyState == WebSocketState.Open)
                m_webSocket?.Close();
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "An error has occurred while WebSocket disconnection", ex, true);
        }
    }

    private void SendRequest(ClientMsg request)
    {
        // Before the first OnConnect there is no socket, so any request throws here.
        if (m_webSocket == null)
            throw new InvalidOperationException("WebSocket is null");

        LoggerHelper.LogDebug(this, "Sending a new request: {0}", request);

        var data = new MemoryStream();

        using (data)
        {
            // protobuf-net writes the message into the stream; the bytes are sent as one binary
            // frame.
            Serializer.Serialize(data, request);
            var buffer = data.ToArray();
            m_webSocket.Send(buffer);
        }
    }

    /// <summary>
    ///     Подготовка для принятия новых заявок и биржевых сделок
    /// </summary>
    private void ResetCaches()
    {
        // Called from OnConnect before the new socket is created.
        LoggerHelper.LogDebug(this, "All caches are reset");

        m_instrumentPortfolios.Clear();
        m_portfolioIds.Clear();
        // The search map is locked because the background order-book task may still be adding
        // entries; m_subscriptions is a synchronized dictionary.
        lock (m_searchDatas)
            m_searchDatas.Clear();
        m_subscriptions.Clear();
        // Position managers' caches are also reset when a trade snapshot completes.
        ResetCanClearCache();
    }

    private void ResetCanClearCache()
    {
        foreach (var manager in PositionManagers)
        {
            manager.ResetCanClearCache();
        }
    }

    /// <summary>
    /// Any PnL change on a position recomputes the totals of the portfolio with the position's
    /// account id.
    /// </summary>
    protected override void PositionPnLChanged(Position position)
    {
        UpdatePortfolio(position.AccountID);
    }

    protected override void OnProcess(ServerMsg message)
    {
        // Handlers run in this fixed order within one message: logon, logoff, information reports,
        // subscription statuses, real-time data, trade statuses, snapshot completions, rejects,
        // order statuses, positions, ping.
        message.LogonResult.CheckAndProcess(ProcessLogonResult);
        message.LoggedOff.CheckAndProcess(ProcessLoggedOff);
        message.InformationReports.CheckAndProcess(ProcessInformationReport);
        message.MarketDataSubscriptionStatuses.CheckAndProcess(ProcessMarketDataSubscriptionStatus);

        message.RealTimeMarketDatas.CheckAndProcess(
            realTimeMarketData =>
            {
                // A real-time message without quotes carries nothing for ticks or depth, so it is
                // skipped.
                var quotes = realTimeMarketData.Quotes;
                if (quotes == null)
                    return;

                // Throws InvalidOperationException when the contract id has not yet appeared in
                // any contract metadata.
                var instrumentKey = ContractIdToInstrumentKey(realTimeMarketData.ContractId);

                ProcessSecurity(
                    instrumentKey,
                    security =>
                    {
                        // Levels from one message are collected from scratch, so GetMarketDepth
                        // below reflects only this message.
                        m_invalidQuoteHelper.Reset();

                        // The time carries forward: a quote with QuoteUtcTime 0 reuses the last
                        // nonzero time seen earlier in this message. For quotes [bid at 1500 ms,
                        // ask at 0], the ask is stamped base time + 1.5 s.
                        var ticksDateTime = DateTime.MinValue;

                        foreach (var quote in quotes)
                        {
                            var type = (Quote.Type)quote.type;

                            if (quote.QuoteUtcTime != 0)
                                ticksDateTime = m_baseTime.AddMilliseconds(quote.QuoteUtcTime);

                            switch (type)
                            {
                                case Quote.Type.TypeTrade:

                                    // A trade with no time yet in this message is dropped for
                                    // non-crypto securities; crypto trades are stamped with the
                                    // local UTC clock instead.
                                    if (ticksDateTime == DateTime.MinValue)
                                    {
                                        if (security.Type != SecType.Crypto)
                                            break;

                                        ticksDateTime = DateTime.UtcNow;
                                    }

                                    // Server prices are integers scaled by the contract's
                                    // CorrectPriceScale. A scaled price of 12345 with a multiplier
                                    // of 0.25 gives 3086.25.
                                    var price = quote.ScaledPrice * security.PriceMultiplier;
                                    // Bid 100, ask 101: a trade at 101 is a buy, at 100 a sell, at
                                    // 100.5 between. Sell is checked second, so it wins when a
                                    // price meets both tests.
                                    var direction = TradeDirection.Between;

                                    if (price >= security.BestAskPrice)
                                        direction = TradeDirection.Buy;

                                    if (price <= security.BestBidPrice)
                                        direction = TradeDirection.Sell;

                                    ProcessTick(security, 0, ticksDateTime, direction, price, quote.Volume.ToDecimal(), string.Empty,
                                        decimal.Zero);

                                    break;
                                case Quote.Type.TypeBestbid:

                                    // A best bid or best ask is ignored until some quote in the
                                    // message has supplied a time.
                                    if (ticksDateTime != DateTime.MinValue)
                                        ProcessBestBidAsk(security, ticksDateTime, MarketDataType.Bid, quote.ScaledPrice * security.PriceMultiplier,
                                            quote.Volume.ToDecimal(), string.Empty);

                                    break;

                                case Quote.Type.TypeBestask:

                                    if (ticksDateTime != DateTime.MinValue)
                                        ProcessBestBidAsk(security, ticksDateTime, MarketDataType.Ask, quote.ScaledPrice * security.PriceMultiplier,
                                            quote.Volume.ToDecimal(), string.Empty);

                                    break;

                                case Quote.Type.TypeBid:

                                    // Depth levels are stored even when no time has been seen yet;
                                    // the helper builds the order book from them after the loop.
                                    m_invalidQuoteHelper.SetPriceLevel(security, ticksDateTime, MarketDataType.Bid,
                                        quote.ScaledPrice * security.PriceMultiplier, quote.Volume.ToDecimal());

                                    break;

                                case Quote.Type.TypeAsk:
                                    m_invalidQuoteHelper.SetPriceLevel(security, ticksDateTime, MarketDataType.Ask,
                                        quote.ScaledPrice * security.PriceMultiplier, quote.Volume.ToDecimal());
                                    break;

                                // Settlement quotes are ignored; any quote type not listed throws
                                // ArgumentOutOfRangeException.
                                case Quote.Type.TypeSettlement:
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }

                        // Null when the helper has no depth to report for this message; the order
                        // book is then left untouched.
                        var marketDepth = m_invalidQuoteHelper.GetMarketDepth();

                        if (marketDepth != null)
                            ProcessMarketDepths(instrumentKey, _ => marketDepth);
                    });
            });

        message.TradeSubscriptionStatuses.CheckAndProcess(ProcessTradeSubscriptionStatus);

        message.TradeSnapshotCompletions.CheckAndProcess(
            tradeSnapshotCompletion =>
            {
                LoggerHelper.LogDebug(this, "TradeSnapshotCompletionId: {0}", tradeSnapshotCompletion.SubscriptionId);
                // Once the trade snapshot is complete, each position manager's can-clear cache is
                // reset, as on connect.
                ResetCanClearCache();
            });

        // The request id of a new order equals its ExtId cut to uint (see OnRegisterOrder), so the
        // error reaches that order.
        message.OrderRequestRejects.CheckAndProcess(
            orderRequestReject => ProcessOrderError(orderRequestReject.RequestId,
                $"{orderRequestReject.RejectCode}: {orderRequestReject.TextMessage}"));

        message.OrderStatuses.CheckAndProcess(ProcessOrderStatus);

        message.PositionStatuses.CheckAndProcess(ProcessPositionStatus);

        message.Ping.CheckAndProcess(ProcessPing);
    }

    private void ProcessLogonResult(LogonResult logonResult)
    {
        var resultCode = (LogonResult.ResultCode)logonResult.result_code;

        switch (resultCode)
        {
            case LogonResult.ResultCode.ResultCodeSuccess:
                // From here on, socket closes are reported to OnDisconnected as unrequested unless
                // m_disconnecting is set.
                m_reconnecting = false;

                LoggerHelper.LogInfo(this, "Server message: {0}", resultCode);

                // The base time must match this exact invariant-culture format; any other format
                // throws FormatException.
                m_baseTime = DateTime.ParseExact(logonResult.BaseTime, "yyyy-MM-dd HH:mm:ss",
                    CultureInfo.InvariantCulture);

                // The initial requests are sent before OnConnected, so account and trade data
                // requests are already on the wire when the base class learns of the connection.
                RequestInitialSummary();

                base.OnConnected();

                break;

            // For these codes the error is raised and the socket closed. m_reconnecting is still
            // true, so the close reaches OnDisconnected with false.
            case LogonResult.ResultCode.ResultCodeFailure:
            case LogonResult.ResultCode.ResultCodeNoOnetimePassword:
            case LogonResult.ResultCode.ResultCodePasswordExpired:
            case LogonResult.ResultCode.ResultCodeConcurrentSession:

                LoggerHelper.LogInfo(this, "Connection error: {0}. {1}", resultCode, logonResult.TextMessage);
                RaiseError(new Exception($"Connection error: {resultCode}. {logonResult.TextMessage}"));
                CloseSocket();

                break;

            // The redirect address is only reported; no connection to it is attempted.
            case LogonResult.ResultCode.ResultCodeRedirected:

                LoggerHelper.LogInfo(this, "Connection error: {0}. {1}. URL={2}", resultCode, logonResult.TextMessage,
                    logonResult.RedirectUrl);

                RaiseError(new Exception($"Redirection not supported. New address: {logonResult.RedirectUrl}"));
                CloseSocket();
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void ProcessPing(Ping ping)
    {
        // Ping times are millisecond offsets from the logon base time, like quote times.
        LoggerHelper.LogDebug(this, "Ping: {0}, {1}", m_baseTime.AddMilliseconds(ping.PingUtcTime), ping.Token);

        var clientMsg = new ClientMsg
        {
            Pong = new Pong
            {
                Token = ping.Token,
                PingUtcTime = ping.PingUtcTime,
                PongUtcTime = (long)(DateTime.UtcNow - m_baseTime).TotalMilliseconds
            }
        };

        SendRequest(clientMsg);
    }

    /// <summary>
    /// Sends three requests, each in its own message: a one-shot accounts request, a subscribed
    /// last-statement-balances request and a trade subscription. Accounts go first because
    /// GetOrCreatePortfolioId throws for an account whose base portfolio id has not been
    /// registered.
    /// </summary>
    private void RequestInitialSummary()
    {
        var request = new InformationRequest
        {
            Id = IdGenerator.GetUint(),
            AccountsRequest = new AccountsRequest()
        };

        LoggerHelper.LogInfo(this, "Requesting accounts: {0}", request.Id);

        SendRequest(new ClientMsg { InformationRequests = { request } });

        var balanceRequest = new InformationRequest
        {
            Id = IdGenerator.GetUint(),
            LastStatementBalancesRequest = new LastStatementBalancesRequest(),
            Subscribe = true
        };

        LoggerHelper.LogInfo(this, "Requesting statement balances: {0}", balanceRequest.Id);

        var balanceMsg = new ClientMsg();

        balanceMsg.InformationRequests.Add(balanceRequest);

        SendRequest(balanceMsg);

        // Requests a snapshot followed by updates for the order and activity scopes; the end of
        // the snapshot is signalled by a TradeSnapshotCompletion.
        var subscription = new TradeSubscription
        {
            Id = IdGenerator.GetUint(),
            publication_type = (uint)TradeSubscriptionPublicationType.TradeSubscriptionPublicationTypeSnapshotTradeOrder,
            MatchIntradayFirst = false,
            Subscribe = true,
            SubscriptionScopes = new[]
            {
                (uint)TradeSubscriptionScope.TradeScopeOrder,
                (uint)TradeSubscriptionScope.TradeScopeActivity,
            }
        };

        LoggerHelper.LogInfo(this, "Requesting trade subscription: {0}", subscription.Id);

        var msg = new ClientMsg();

        msg.TradeSubscriptions.Add(subscription);

        SendRequest(msg);
    }

    private void ProcessLoggedOff(LoggedOff loggedOff)
    {
        LoggerHelper.LogInfo(this, "LogoffReasonId = {0}, Server message: {1}",
            (LoggedOff.LogoffReason)loggedOff.logoff_reason, loggedOff.TextMessage);

        switch ((LoggedOff.LogoffReason)loggedOff.logoff_reason)
        {
            case LoggedOff.LogoffReason.LogoffReasonForced:
                // With ReconnectOnForced true the flag stays false, so the following close passes
                // true to OnDisconnected.
                m_disconnecting = !m_reconnectOnForced;
                CloseSocket();
                break;

            case LoggedOff.LogoffReason.LogoffReasonByRequest:
            case LoggedOff.LogoffReason.LogoffReasonRedirected:
            case LoggedOff.LogoffReason.LogoffReasonReassigned:
                // For these reasons the socket is closed and m_disconnecting is left unchanged.
                CloseSocket();
                break;

            // An unknown logoff reason throws ArgumentOutOfRangeException.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void ProcessInformationReport(InformationReport information)
    {
        var statusCode = (InformationReport.StatusCode)information.status_code;

        switch (statusCode)
        {
            case InformationReport.StatusCode.StatusCodeDropped:
            case InformationReport.StatusCode.StatusCodeFailure:
            case InformationReport.StatusCode.StatusCodeDisconnected:

                // Errors are only logged; a pending search with this id stays in m_searchDatas and
                // gets no result.
                LoggerHelper.LogInfo(this, "Request error. RequestId: {0}, status_code = {1}", information.Id,
                    statusCode);

                break;

            case InformationReport.StatusCode.StatusCodeSuccess:
            case InformationReport.StatusCode.StatusCodeSubscribed:
            case InformationReport.StatusCode.StatusCodeUpdate:

                // Only the first non-null report kind in this order is handled for each
                // information report.
                if (information.SymbolResolutionReport != null)
                    ProcessSymbolResolutionReports(information.Id, information.SymbolResolutionReport);
                else if (information.AccountsReport != null)
                    ProcessAccountsReports(information.AccountsReport);
                else if (information.LastStatementBalancesReport != null)
                    ProcessLastStatementBalancesReports(information.LastStatementBalancesReport);
                else if (information.SessionInformationReport != null)
                    ProcessSessionInformationReports(information.SessionInformationReport);

                break;

            case InformationReport.StatusCode.StatusCodeNotFound:

                LoggerHelper.LogWarn(this, "Resolution symbol not found. RequestId: {0}", information.Id);

                SearchData? searchData;

                // A search that was not found is removed and raised as a failure with an empty
                // result, so its caller is answered.
                lock (m_searchDatas)
                    searchData = m_searchDatas.TryGetAndRemove((long)information.Id);

                if (searchData != null)
                    RaiseSearchSecuritiesResult(searchData.GetFilter(), new Exception("Security not found"),
                        Enumerable.Empty<Security>());

                break;

            default:
                break;
        }
    }

    private void ProcessSymbolResolutionReports(long requestId, SymbolResolutionReport report)
    {
        SearchData? searchData;

        // Looks up the pending search under the lock; a report for an unknown or already answered
        // request id is logged and dropped.
        lock (m_searchDatas)
            searchData = m_searchDatas.TryGetValue(requestId);

        if (searchData == null)
        {
            LoggerHelper.LogError(this, "Got symbol resolution report but request {0} not found", report);
            return;
        }

        // Removed after the first report, so each search yields the single resolved contract.
        lock (m_searchDatas)
            m_searchDatas.Remove(requestId);

        // Registers or updates the contract before it joins the result list, so the returned
        // security already carries its contract id and price scale.
        var security = ProcessContractMetadata(report.ContractMetadata);

        searchData.GetSecurities().Add(security);

        // The list is passed through the search filter before being returned, so a resolved
        // contract can still be absent from the result.
        RaiseSearchSecuritiesResult(searchData.GetFilter(), null, searchData.GetFilteredSecurities());
    }

    private Security ProcessContractMetadata(ContractMetadata metadata)
    {
        var instrumentKey = metadata.ContractSymbol;

        // The contract title is split into code, exchange and security type; the security id is
        // built as code@exchange.
        var (code, exchange, secType) = metadata.Title.DeconstructTitle();

        var securityId = $"{code}@{exchange}";

        Security? security = null;

        ProcessSecurity(instrumentKey, securityId, metadata, (_, isNew, sec) =>
            {
                // Descriptive fields are set only when the security is first created; later
                // metadata for the same key leaves them as they are.
                if (isNew)
                {
                    sec.SecurityId = securityId;
                    sec.Code = code;
                    sec.Exchange = exchange;
                    sec.Instrument = metadata.Description;
                    sec.Type = secType;
                    // TickSize, TickValue and CorrectPriceScale become decimals; PriceMultiplier
                    // is used by every price conversion in both directions.
                    sec.TickSize = (decimal)metadata.TickSize;
                    sec.TickCost = (decimal)metadata.TickValue;
                    sec.PriceMultiplier = (decimal)metadata.CorrectPriceScale;

                    // Crypto contracts get no expiration; for others LastTradingDate is a
                    // millisecond offset from the base time.
                    if (secType != SecType.Crypto)
                        sec.Expiration = m_baseTime.AddMilliseconds(metadata.LastTradingDate);

                    LoggerHelper.LogInfo(this, "New instrument: {0} | {1} | {2} | {3} | {4} | {5}", sec, sec.Code,
                        sec.Exchange, sec.TickSize, sec.TickCost, sec.Expiration);
                }

                security = sec;
            });

        // Overwritten on every call. IsinId carries the contract id that subscription, order and
        // liquidation requests send back to the server.
        security!.IsinId = metadata.ContractId;

        // Records or refreshes the contract's symbol and currency, which the lookup helpers use
        // later.
        m_instrumentPortfolios[metadata.ContractId] = new Tuple<string, Currencies?>(instrumentKey, metadata.Currency.DeconstructCurrency());

        return security;
    }

    private void ProcessAccountsReports(AccountsReport accountsReport)
    {
        // Every account under every brokerage and sales series gets a base portfolio with a null
        // currency.
        foreach (var brokerage in accountsReport.Brokerages)
        {
            foreach (var salesSeries in brokerage.SalesSeries)
            {
                foreach (var account in salesSeries.Accounts)
                {
                    var accountId = account.AccountId;

                    // Key is account name, brokerage account id and a fixed suffix, joined by @.
                    var portfolioKey = $"{account.Name}@{account.BrokerageAccountId}@CQG";

                    m_portfolioIds[new Tuple<int, Currencies?>(accountId, s_defaultCurrency)] = portfolioKey;

                    ProcessPortfolio<ServerMsg>(portfolioKey, portfolioKey, null, (_, portfolio) =>
                    {
                        // Data holds the numeric account id; order, cancel and liquidation code
                        // casts it back to int.
                        portfolio.Data = accountId;
                        portfolio.Currency = s_defaultCurrency;
                    });
                }
            }
        }
    }

    private void ProcessLastStatementBalancesReports(LastStatementBalancesReport lastStatementBalancesReport)
    {
        foreach (var balance in lastStatementBalancesReport.Balances)
        {
            // Each balance belongs to one account and one currency, so one account can have
            // several portfolios.
            var currency = balance.Currency.DeconstructCurrency();

            // Throws InvalidOperationException when the account did not appear in an accounts
            // report.
            var portfolioId = GetOrCreatePortfolioId(balance.AccountId, currency);

            if (portfolioId != null)
            {
                ProcessPortfolio(portfolioId, portfolioId, balance, (item, portfolio) =>
                {
                    portfolio.Data = item.AccountId;
                    portfolio.Currency = currency;
                    // A deleted balance locks the portfolio and zeroes its balance.
                    portfolio.IsLocked = balance.Deleted;
                    portfolio.Balance = !balance.Deleted ? (decimal)item.balance : decimal.Zero;
                    // PnL is zeroed and then recomputed from positions, which also adds realized
                    // PnL to the statement balance just set.
                    portfolio.ClosedPnL = decimal.Zero;
                    portfolio.OpenPnL = decimal.Zero;

                    UpdatePortfolio(portfolio);
                });
            }
            else
                LoggerHelper.LogWarn(this, $"Portfolio not found! AccountId: {balance.AccountId}");
        }
    }

    private void ProcessSessionInformationReports(SessionInformationReport sessionInformationReport)
    {
        foreach (var sessionSegment in sessionInformationReport.SessionSegments)
        {
            foreach (var sessionSchedule in sessionSegment.SessionSchedules)
            {
                // Session schedules are only logged; nothing is stored.
                LoggerHelper.LogInfo(this, "SessionSchedul: {0}", sessionSchedule.Name);
            }
        }
    }

    private string? GetOrCreatePortfolioId(int accountId, Currencies? currency)
    {
        var key = new Tuple<int, Currencies?>(accountId, currency);
        // An exact (account, currency) match returns the cached id.
        var portfolioId = m_portfolioIds.TryGetValue(key);

        if (portfolioId != null)
            return portfolioId;

        // A currency-specific id needs the account's base portfolio; without it this throws. A
        // null currency with no base entry also ends here and throws.
        var defaultPortfolioId = m_portfolioIds.TryGetValue(
            new Tuple<int, Currencies?>(accountId, s_defaultCurrency)) ?? throw new InvalidOperationException($"Portfolio id for account = {accountId} not found");

        // The base key gets the currency name appended: a base key K with currency USD gives
        // K@USD.
        portfolioId = $"{defaultPortfolioId}@{currency}";

        ProcessPortfolio<ServerMsg>(portfolioId, portfolioId, null, (_, portfolio) =>
        {
            portfolio.Data = accountId;
            portfolio.Currency = currency;
        });

        // Cached so later calls for the same account and currency return this id directly.
        m_portfolioIds[key] = portfolioId;

        return portfolioId;
    }

    private string? GetPortfolioId(int accountId, uint instrumentId)
    {
        // The contract's currency picks which of the account's portfolios a position or order
        // belongs to.
        var instrumentMeta = m_instrumentPortfolios.TryGetValue(instrumentId);

        if (instrumentMeta == null)
            throw new InvalidOperationException($"Instrument {instrumentId} not found");

        var currency = instrumentMeta.Item2;

        return GetOrCreatePortfolioId(accountId, currency);
    }

    private string ContractIdToInstrumentKey(uint instrumentId)
    {
        // Throws for a contract id never seen in metadata; the instrument key is the contract
        // symbol.
        var instrumentMeta = m_instrumentPortfolios.TryGetValue(instrumentId);

        if (instrumentMeta == null)
            throw new InvalidOperationException($"Instrument {instrumentId} not found");
        
        return instrumentMeta.Item1;
    }
	
    private void UpdatePortfolio(string portfolioId)
    {
        ProcessPortfolio<ServerMsg>(portfolioId, null, (_, portfolio) =>
        {
            // The previous ClosedPnL is removed first because the recalculation adds realized PnL
            // to Balance again. With balance 1000 that includes closed 50, this gives 950;
            // positions with realized 60 then make it 1010.
            portfolio.Balance -= portfolio.ClosedPnL;
            UpdatePortfolio(portfolio);
        }, false);
    }

    private void UpdatePortfolio(Portfolio portfolio)
    {
        // Both totals restart at zero; Balance is not reset here, so callers must first remove the
        // last ClosedPnL or set Balance from a statement.
        portfolio.ClosedPnL = decimal.Zero;
        portfolio.OpenPnL = decimal.Zero;

        // Sums every position whose AccountID matches the portfolio's: realized PnL goes into
        // ClosedPnL and Balance, unrealized into OpenPnL.
        foreach (var position in Positions.Where(x => x.AccountID.CompareInvariant(portfolio.AccountID)))
        {
            portfolio.ClosedPnL += position.RealizedPnL;
            portfolio.Balance += position.RealizedPnL;
            portfolio.OpenPnL += position.UnrealizedPnL;
        }
    }

    private void ProcessPositionStatus(PositionStatus status)
    {
        // Metadata in the status is registered first, so the contract lookups below succeed for a
        // contract not seen before.
        if (status.ContractMetadata != null)
            ProcessContractMetadata(status.ContractMetadata);

        var instrumentKey = ContractIdToInstrumentKey(status.ContractId);
        
        var portfolioId = GetPortfolioId(status.AccountId, status.ContractId);

        ProcessPosition<ServerMsg>(portfolioId, instrumentKey, null, (_, _, manager) =>
        {
            // A snapshot replaces the manager's state: its cache is cleared before the open
            // positions are applied.
            if (status.IsSnapshot)
                manager.ClearCache();

            if (status.OpenPositions.Count > 0)
            {
                foreach (var position in status.OpenPositions)
                {
                    manager.Process(position);
                }
            }

            // Closed position
            return manager.Process(status.PurchaseAndSalesGroups);
        });

        // Portfolio totals are recomputed after each position update.
        UpdatePortfolio(portfolioId);
    }

    private void ProcessMarketDataSubscriptionStatus(MarketDataSubscriptionStatus response)
    {
        var instrumentKey = ContractIdToInstrumentKey(response.ContractId);

        ProcessSecurity(instrumentKey, security =>
        {
            // The subscription types currently wanted for the security, used to decide which of
            // them the result applies to.
            var registerSubscriptionType = GetCurrentSubscription(security);
            var statusCode = (MarketDataSubscriptionStatus.StatusCode)response.status_code;
            var requestId = response.RequestId;

            switch (statusCode)
            {
                case MarketDataSubscriptionStatus.StatusCode.StatusCodeSuccess:

                    var level = (MarketDataSubscription.Level)response.Level;

                    // Subscription types covered by the confirmed level; restSubTypes are the
                    // wanted types it does not cover.
                    var targetSubType = level.DeconstructLevel();
                    var restSubTypes = registerSubscriptionType & ~targetSubType;

                    // Success counts only if the confirmed level equals the one last sent by
                    // SendMarketDataRequest. A missing entry or a different level falls through to
                    // the warning and an error for the uncovered types.
                    if (m_subscriptions.TryGetValue(security, out var subscriptionLevel))
                        if (subscriptionLevel == level)
                        {
                            LoggerHelper.LogInfo(this, "Subscribing to Market Data result: SUCCESS. Id: {0}, Instrument: {1}, Level: {2}", requestId,
                                security.SecurityId, level);

                            RaiseRegisterSecurityResult(security, targetSubType, null);

                            return;
                        }

                    LoggerHelper.LogWarn(this,
                        "Market Data subscription alert. Id {0}, Instrument: {1}, Level: {2}, m_subscriptions[security]: {3}",
                        requestId, security.SecurityId, level, subscriptionLevel);

                    RaiseRegisterSecurityResult(security, restSubTypes,
                        new Exception($"Subscribe described as Success but failed internal state: {restSubTypes}"));

                    break;

                case MarketDataSubscriptionStatus.StatusCode.StatusCodeFailure:
                case MarketDataSubscriptionStatus.StatusCode.StatusCodeInvalidParams:
                case MarketDataSubscriptionStatus.StatusCode.StatusCodeAccessDenied:
                case MarketDataSubscriptionStatus.StatusCode.StatusCodeSubscriptionLimitViolation:
                    
                    // These failure codes report an error for every wanted subscription type.
                    LoggerHelper.LogWarn(this, "Subscribing to Market Data result: FAILURE. Id: {0}, ContractId: {1}, Status: {2}, Message: {3}", requestId, security.SecurityId, statusCode, response.Details.text);

                    RaiseRegisterSecurityResult(security, registerSubscriptionType, new Exception($"Subscribing to Market Data result: {statusCode}, Message: {response.Details.text}"));

                    break;

                case MarketDataSubscriptionStatus.StatusCode.StatusCodeDisconnected:
                case MarketDataSubscriptionStatus.StatusCode.StatusCodeDeleted:

                    // Disconnected and deleted statuses are only logged; no register result is
                    // raised.
                    LoggerHelper.LogWarn(this, "Subscribing to Market Data result: FAILURE. Id: {0}, ContractId: {1}, Status: {2}, Message: {3}",
                        requestId, instrumentKey, statusCode, response.Details.text);

                    break;
                default:

                    LoggerHelper.LogWarn(this, "Subscribing to Market Data result: FAILURE. Id: {0}, ContractId: {1}, Status: {2}, Message: {3}", requestId, security.SecurityId, statusCode, response.Details.text);

                    RaiseRegisterSecurityResult(security, registerSubscriptionType, new Exception($"Subscribing to Market Data result: {statusCode}, Message: {response.Details.text}"));

                    break;
            }
        });
    }

    private void ProcessOrderStatus(OrderStatus orderStatus)
    {
        // Contract metadata carried in the status is registered before any lookup by contract id.
        foreach (var contractMetadata in orderStatus.ContractMetadatas ?? new List<ContractMetadata>())
        {
            ProcessContractMetadata(contractMetadata);
        }

        if (orderStatus.Order == null)
            return;

        // The first transaction status decides whether this is a rejection; the last one supplies
        // the original client order id.
        var execution = orderStatus.TransactionStatuses.FirstOrDefault();
        // Client order ids are decimal ExtId strings; an id that does not parse as a long gives 0.
        var extId = (orderStatus.Order.ClOrderId.ToInt64Invariant() ?? default);
        var status = (Shared1.OrderStatus.Status)orderStatus.Status;
        var instrumentKey = ContractIdToInstrumentKey(orderStatus.Order.ContractId);
        var portfolioId = GetPortfolioId(orderStatus.Order.AccountId, orderStatus.Order.ContractId);

        var lastTransactionStatus = orderStatus.TransactionStatuses.LastOrDefault();
        long? origExtId = default;
        if (lastTransactionStatus != null)
        {
            if (lastTransactionStatus.OrigClOrderId != null)
            {
                origExtId = lastTransactionStatus.OrigClOrderId.ToInt64Invariant() ?? default;
            }
        }

        // A cancel is sent under a new client id, so for a Cancelled status the update is moved to
        // the order's original id.
        if (status == Shared1.OrderStatus.Status.Cancelled && origExtId != null)
        {
            extId = origExtId.Value;
        }

        switch (status)
        {
            case Shared1.OrderStatus.Status.InTransit:
            case Shared1.OrderStatus.Status.Working:

            case Shared1.OrderStatus.Status.Expired:
            case Shared1.OrderStatus.Status.InCancel:
            case Shared1.OrderStatus.Status.InModify:
            case Shared1.OrderStatus.Status.Cancelled:
            case Shared1.OrderStatus.Status.Filled:

            case Shared1.OrderStatus.Status.Suspended:
            case Shared1.OrderStatus.Status.Activeat:

                // Handled as a normal update unless the first transaction has a nonzero reject
                // code and a text message.
                if (execution == null || execution.RejectCode == 0u || execution.TextMessage == null)
                {
                    // After a modify the server reports the new client id with the old one as
                    // original; the order under the old id is marked Done with the remaining
                    // quantity.
                    if (origExtId != null && extId != origExtId)
                    {
                        ProcessOrder<ServerMsg>(portfolioId, instrumentKey, origExtId.Value, null, (_, _, order) =>
                        {
                            order.Time = orderStatus.StatusUtcTimestamp ?? DateTime.UtcNow;
                            order.Unfilled = orderStatus.RemainingQty.ToDecimal();
                            order.State = OrderStates.Done;
                            return false;
                        });
                    }

                    UpdateOrderState(portfolioId, instrumentKey, extId, orderStatus);
    
                    // Every trade in every transaction status is passed on with its trade id,
                    // under the order's current ExtId.
                    foreach (var trade in orderStatus.TransactionStatuses.SelectMany(x => x.Trades))
                    {
                        ProcessMyTrade<ServerMsg>(portfolioId, instrumentKey, extId, null, trade.TradeId, null, (_, myTrade) =>
                        {
                            var time = trade.TradeUtcTimestamp;
                            myTrade.Time = time ?? DateTime.UtcNow;

                            // Fill prices are scaled like quotes: scaled price times the
                            // security's PriceMultiplier.
                            myTrade.Price =  trade.ScaledPrice * myTrade.Security.PriceMultiplier;
                            myTrade.Volume = trade.Qty.ToDecimal();
                        });
                    }
                }
                else
                {
                    // A rejected transaction is reported as an error on the order and ends
                    // processing of this status.
                    ProcessOrderError(extId, execution.TextMessage);
                    return;
                }

                break;

            case Shared1.OrderStatus.Status.Rejected:
            case Shared1.OrderStatus.Status.Disconnected:

                // Without a transaction text the error reads "Client closed".
                var errorMessage = execution is { TextMessage: { } }
                    ? execution.TextMessage
                    : "Client closed";

                ProcessOrder(extId, order =>
                {
                    // An order not yet accepted fails with the error; an active order is closed as
                    // Done; an order already finished is only logged.
                    switch (order.State)
                    {
                        case OrderStates.None:

                            ProcessOrderError(order, errorMessage, false);

                            break;

                        case OrderStates.Active:

                            order.State = OrderStates.Done;

                            RaiseOrder(order, null, false);

                            break;

                        case OrderStates.Done:
                        case OrderStates.Failed:
                            LoggerHelper.LogError(this, "Unexpected order status {0}", order);

                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                });

                return;

            // An unknown order status throws ArgumentOutOfRangeException.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void UpdateOrderState(string? portfolioId, string instrumentKey, long extId, OrderStatus orderStatus)
    {
        var status = orderStatus.Order!;
        // A None state, as derived from the transactions, leaves the order untouched.
        var state =  orderStatus.TransactionToOrderStates();

        if (state == OrderStates.None)
            return;

        ProcessOrder<ServerMsg>(portfolioId, instrumentKey, extId, null,
            (_, isNew, order) =>
            {
                // Static fields come from the server's order record only when the order is first
                // seen; prices are scaled by the security's multiplier.
                if (isNew)
                {
                    order.Type = status.Type();
                    order.ExpiryDate = status.ExpiryTime();
                    order.Direction = status.Direction();
                    order.Price = status.ScaledLimitPrice * order.Security.PriceMultiplier;
                    order.QuantityToFill = status.Qty.ToDecimal();
                    order.TriggerPrice = status.ScaledStopPrice * order.Security.PriceMultiplier;
                }

                // Every update refreshes the server order id, time, remaining quantity and state;
                // the server order id is needed later for modify and cancel requests.
                order.Id = orderStatus.OrderId;
                order.Time = orderStatus.StatusUtcTimestamp ?? DateTime.UtcNow;
                order.Unfilled = orderStatus.RemainingQty.ToDecimal();
                order.State = state;

                if (order.State != OrderStates.None)
                    return isNew;

                return null;
            });
    }

    protected override void OnSearchSecurities(SecurityFilter filter)
    {
        // Searches are queued and sent from the background drain task, in order with subscription
        // changes.
        m_orderBook.Add(filter);
        StartProcessOrderBook();
    }

    protected override void OnSearchSecurities(string securityId)
    {
        // Searching by security id is not supported by this connector.
        throw new NotSupportedException();
    }

    protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
    {
        // The type argument is not used: the queued security is later subscribed at the level
        // derived from all of its current subscriptions.
        ChangeMarketData(security);
    }

    protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
    {
        ChangeMarketData(security);
    }

    private void ChangeMarketData(Security security)
    {
        m_orderBook.Add(security);
        StartProcessOrderBook();
    }

    private void StartProcessOrderBook()
    {
        // If a drain task is already running, the item just added is taken by its loop.
        if (Interlocked.CompareExchange(ref m_baseTimeProcessInProcess, 1, 0) != 0)
            return;

        Task.Run(ProcessOrderBook);
    }

    private async Task ProcessOrderBook()
    {
        try
        {
            // TryTake does not block, so the loop ends as soon as the queue is empty.
            while (m_orderBook.TryTake(out var signal))
            {
                if (signal is SecurityFilter filter)
                    SendSearchInstrumentRequest(filter);
                else if (signal is Security security)
                {
                    SendMarketDataRequest(security);

                    // The pause follows each subscription request but not search requests.
                    await Task.Delay(SubscriptionDelay);
                }
            }
        }
        catch (Exception ex)
        {
            // After an exception every queued search and subscription change is dropped.
            ClearOrderBook();
            LoggerHelper.LogError(this, "ProcessOrderBook", ex, true);
        }

        // The flag is cleared before the queue is checked again, so an item added after the last
        // TryTake but before this line still starts a new drain.
        Interlocked.Exchange(ref m_baseTimeProcessInProcess, 0);

        if (m_orderBook.Count > 0)
            // recursive
            StartProcessOrderBook();
    }

    private void ClearOrderBook()
    {
        // Takes items until the queue is empty, without processing them.
        while (m_orderBook.TryTake(out _))
        {
        }
    }

    private void SendSearchInstrumentRequest(SecurityFilter filter)
    {
        var reqId = IdGenerator.GetUint();

        LoggerHelper.LogInfo(this, "Search instrument for filter: requestId = {0}, filter = {1}", reqId, filter);

        // Registered before sending so the resolution report can find the search by its request
        // id.
        lock (m_searchDatas)
            m_searchDatas.Add(reqId, new SearchData(filter));

        var request = new InformationRequest
        {
            Id = reqId,
            SymbolResolutionRequest = new SymbolResolutionRequest { Symbol = filter.DecomposeFilter() }
        };

        var msg = new ClientMsg();

        msg.InformationRequests.Add(request);

        SendRequest(msg);
    }

    private void SendMarketDataRequest(Security security)
    {
        var newSubscription = GetCurrentSubscription(security);

        // Turns the wanted subscription types into one server level.
        var level = newSubscription.DecomonsateLevel();

        // Unchanged levels send nothing, so subscribing or unsubscribing a type that leaves the
        // level the same costs no request.
        if (m_subscriptions.TryGetValue(security, out var currentLevel))
            if (currentLevel == level)
            {
                return;
            }

        // Stored before sending so the subscription-status handler can compare the confirmation
        // with it.
        m_subscriptions[security] = level;

        var sub = new MarketDataSubscription
        {
            RequestId = IdGenerator.GetUint(),
            ContractId = (uint)security.IsinId,
            level = (uint)level
        };

        LoggerHelper.LogInfo(this, "Subscribing: Id = {0}, InstrumentId {1}: {2} -> {3}", sub.RequestId,
            security.SecurityId, newSubscription, level);

        var msg = new ClientMsg();
        msg.MarketDataSubscriptions.Add(sub);

        SendRequest(msg);
    }

    protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
    {
        // For a contract that is not known, the base class's portfolio list is returned unchanged.
        var instrumentMeta = m_instrumentPortfolios.TryGetValue((uint)security.IsinId);

        if (instrumentMeta == null)
            return base.OnGetPortfolios(security);

        // Base portfolios are those with the null default currency; for each one the portfolio in
        // the contract's currency is found or created and returned.
        var items = Portfolios.Where(x => x.Currency == s_defaultCurrency).ToArray();

        var res = new List<Portfolio>();

        foreach (var item in items)
        {
            var accountId = (int)item.Data;
            var pid = GetOrCreatePortfolioId(accountId, instrumentMeta.Item2);
            
            ProcessPortfolio<ServerMsg>(pid, pid, null, (_, portfolio) =>
                                             {
                                                 portfolio.Data = accountId;
                                                 portfolio.Currency = instrumentMeta.Item2;
                                                 res.Add(portfolio);
                                             });
        }

        return res;
    }

    protected override void OnRegisterOrder(Order order)
    {
        // Data holds the account id set when the portfolio was created.
        var accountId = (int)order.Portfolio.Data;
        var instrumentId = (uint)order.Security.IsinId;
        
        var instrumentMeta = m_instrumentPortfolios.TryGetValue(instrumentId);

        if (instrumentMeta == null)
            throw new InvalidOperationException($"InstrumentId {order.Security.SecurityId} not found");

        var currency = instrumentMeta.Item2;

        // An order placed in a portfolio of another currency is moved to the account's portfolio
        // in the contract's currency.
        if (order.Portfolio.Currency != currency)
        {
            var pid = GetPortfolioId(accountId, instrumentId);

            ProcessPortfolio<ServerMsg>(pid, pid, null, (_, portfolio) =>
            {
                portfolio.Data = accountId;
                portfolio.Currency = currency;
                order.Portfolio = portfolio;
            });

        }

        if (string.IsNullOrWhiteSpace(order.OCOGroup))
        {
            // Without an OCO group the order is sent alone, with its ExtId cut to uint as the
            // request id.
            var newOrder = new OrderRequest
            {
                RequestId = (uint)order.ExtId,
                NewOrder = new NewOrder { Suspend = false, Order = order.Record(accountId, instrumentId) }
            };

            SendOrderRequest(newOrder);
        }
        else
        {
            // The first order of a group waits here unsent; the second one sends both orders as
            // one compound request.
            var waitingTicket = m_waitingOCOOrders.TryGetAndRemove(order.OCOGroup);

            if (waitingTicket != null)
            {
                var compoundOrder = new OrderRequest
                {
                    RequestId = (uint)waitingTicket.ExtId,
                    NewCompoundOrder = new NewCompoundOrder
                    {
                        CompoundOrder = new CompoundOrder
                        {
                            type = (uint)CompoundOrder.Type.TypeOco,
                            ClCompoundId = waitingTicket.ExtId.ToInvariantString(),
                            CompoundOrderEntries =
                            {
                                new CompoundOrderEntry
                                {
                                    // The waiting order is listed first, and its ExtId serves as
                                    // both the request id and the compound id.
                                    Order = waitingTicket.Record(accountId, instrumentId)
                                },
                                new CompoundOrderEntry
                                {
                                    Order = order.Record(accountId, instrumentId)
                                }
                            }
                        }
                    }
                };

                SendOrderRequest(compoundOrder);
            }
            else
            {
                m_waitingOCOOrders.Add(order.OCOGroup, order);
            }
        }
    }

    protected override void OnModifyOrder(Order order, Order neworder)
    {
        // Prices are sent scaled: price divided by the multiplier and truncated to int, so 3086.25
        // with a multiplier of 0.25 gives 12345.
        var duration = neworder.ToCompDuration();
        var modifiedOrder = new ModifyOrder
        {
            AccountId = (int)neworder.Portfolio.Data,
            WhenUtcTimestamp = DateTime.UtcNow,
            OrderId = order.Id,
            OrigClOrderId = order.ExtId.ToInvariantString(),
            ClOrderId = neworder.ExtId.ToInvariantString(),
            Duration = (uint)duration,
            ScaledLimitPrice = (int)(neworder.Price / neworder.Security.PriceMultiplier),
            ScaledStopPrice = (int)(neworder.TriggerPrice / neworder.Security.PriceMultiplier),
            Qty = neworder.QuantityToFill.ToUint()
        };

        // Only good-till-date orders carry an expiry date.
        if (duration == Order2.Order.Duration.DurationGtd)
            modifiedOrder.GoodThruDate = neworder.ExpiryTime();

        var request = new OrderRequest { RequestId = (uint)neworder.ExtId, ModifyOrder = modifiedOrder };

        SendOrderRequest(request);
    }

    protected override void OnCancelOrder(Order order, long extId)
    {
        CancelOrderInternal(order, extId);

        if (string.IsNullOrWhiteSpace(order.OCOGroup))
            return;

        // For an OCO order, the first other order in the same group is also cancelled, under a
        // fresh ExtId.
        var oco = Orders.FirstOrDefault(x => !ReferenceEquals(x, order) && x.OCOGroup == order.OCOGroup);

        if (oco != null)
            CancelOrderInternal(oco, IdGenerator.GetLong());
    }

    private void CancelOrderInternal(Order order, long extId)
    {
        // The cancel uses extId as its own client id and the order's ExtId as the original id,
        // which ProcessOrderStatus maps back on Cancelled.
        var cancelOrder = new OrderRequest
        {
            RequestId = (uint)extId,
            CancelOrder = new CancelOrder
            {
                AccountId = (int)order.Portfolio.Data,
                ClOrderId = extId.ToInvariantString(),
                OrderId = order.Id,
                OrigClOrderId = order.ExtId.ToInvariantString(),
                WhenUtcTimestamp = DateTime.UtcNow
            }
        };

        SendOrderRequest(cancelOrder);
    }

    protected override void OnClosePosition(Position position)
    {
        var accountId = (int)position.Portfolio.Data;
        var instrumentId = (uint)position.Security.IsinId;

        // Liquidates the account's position in this one contract.
        var tx = new OrderRequest()
        {
            RequestId = IdGenerator.GetUint(),
            LiquidateAll = new LiquidateAll()
            {
                WhenUtcTimestamp = DateTime.UtcNow,
                AccountPositionFilters = { new AccountPositionFilter()
                {
                    AccountId = accountId,
                    ContractId = instrumentId
                } }
            }
        };

        SendOrderRequest(tx);
    }

    protected override void OnClosePositions(Portfolio portfolio)
    {
        var accountId = (int)portfolio.Data;

        // A filter with only the account id liquidates every position in that account.
        var tx = new OrderRequest()
        {
            RequestId = IdGenerator.GetUint(),
            LiquidateAll = new LiquidateAll()
            {
                WhenUtcTimestamp = DateTime.UtcNow,
                AccountPositionFilters = { new AccountPositionFilter()
                {
                    AccountId = accountId
                } }
            }
        };

        SendOrderRequest(tx);
    }

    private void SendOrderRequest(OrderRequest request)
    {
        // Each order request is sent in its own ClientMsg.
        var msg = new ClientMsg();

        msg.OrderRequests.Add(request);

        SendRequest(msg);
    }

    private void ProcessTradeSubscriptionStatus(TradeSubscriptionStatus status)
    {
        // The text message, when present, is added to the logged status.
        if (!string.IsNullOrWhiteSpace(status.TextMessage))
            LoggerHelper.LogInfo(this, "Trade subscription alert! Id: {0}, Status: {1}, Message: {2}", status.Id,
                (TradeSubscriptionStatus.StatusCode)status.status_code, status.TextMessage);
        else
            LoggerHelper.LogInfo(this, "Trade subscription status! Id: {0}, Status: {1}", status.Id,
                (TradeSubscriptionStatus.StatusCode)status.status_code);
    }

    #region Demo account

    public Task<DemoCredentials> ObtainDemoCredentials(DemoCredentials request)
    {
        // First name, last name and email are required; a null or empty value throws
        // ArgumentNullException.
        if (request == null)
            throw new ArgumentNullException(nameof(request));

        if (string.IsNullOrEmpty(request.FirstName))
            throw new ArgumentNullException(nameof(request.FirstName), "First name is empty");

        if (string.IsNullOrEmpty(request.LastName))
            throw new ArgumentNullException(nameof(request.LastName), "Last name is empty");

        if (string.IsNullOrEmpty(request.Email))
            throw new ArgumentNullException(nameof(request.Email), "Email is empty");

        LoggerHelper.LogInfo(this, "Creating demo account: {0}", request);

        var source = new TaskCompletionSource<DemoCredentials>();

        // Queued under the lock; a connection cycle with 3 retries is started only when none is
        // running, otherwise the open socket handles this request after those already queued.
        lock (m_demoLock)
        {
            m_demoRequests.Enqueue((request, source));

            if (m_demoAttempts == null)
            {
                m_demoAttempts = 3;
                ConnectToDemo();
            }
        }

        // The task completes when the server's result for this request arrives, or faults once
        // reconnect attempts run out.
        return source.Task;
    }

    private void ConnectToDemo()
    {
        var address = $"wss://{Address}:{Port}";

        LoggerHelper.LogInfo(this, "Connection to {0}", address);

        // Uses the same address as the trading socket, but a separate socket and handlers. Callers
        // hold m_demoLock.
        var ws = m_demoWebSocket = new WebSocket(address);

        ws.SslConfiguration.EnabledSslProtocols =
            SslProtocols.Tls |
            SslProtocols.Tls11 |
            SslProtocols.Tls12 |
            SslProtocols.Tls13;

        ws.OnOpen += (_, _) =>
        {
            LoggerHelper.LogInfo(this, "WebSocket is opened");

            // On open the request at the head of the queue is sent.
            ProcessDemoRequests();
        };

        ws.OnClose += (_, _) =>
        {
            LoggerHelper.LogInfo(this, "Demo WebSocket closed");

            (DemoCredentials request, TaskCompletionSource<DemoCredentials> source)[]? demoRequests = null;

            lock (m_demoLock)
            {
                // With no requests left the cycle ends, and the next ObtainDemoCredentials call
                // starts a new one.
                if (m_demoRequests.Count == 0)
                {
                    m_demoAttempts = null;
                    LoggerHelper.LogInfo(this, "No more demos to obtain");
                }
                else if (m_demoAttempts > 0)
                {
                    // Starting from 3, up to three reconnects follow the first connection before
                    // pending requests are failed.
                    m_demoAttempts -= 1;
                    LoggerHelper.LogInfo(this, "Reconnecting in {0} to obtain additional {1} pair(s)", m_demoRetryDelay,
                        m_demoAttempts);

                    Task.Factory.StartNew(() =>
                    {
                        // The delay runs on a separate task so the close handler does not block
                        // for the retry delay.
                        Thread.Sleep(m_demoRetryDelay);
                        
                        lock (m_demoLock)
                        {
                            LoggerHelper.LogInfo(this, "Reconnecting...");
                            ConnectToDemo();
                        }
                    });
                }
                else
                {
                    m_demoAttempts = null;
                    // Pending requests are copied out under the lock and faulted after it is
                    // released.
                    demoRequests = m_demoRequests.CopyAndClear().CastToArray();
                    LoggerHelper.LogInfo(this, "Reconnecting exhausted");
                }
            }

            if (demoRequests == null)
                return;

            foreach (var (request, source) in demoRequests)
            {
                LoggerHelper.LogWarn(this, "Demo request {0} failed by {1}", request, "Reconnecting exhausted");
                source.SetException(new Exception("Reconnecting exhausted"));
            }
        };

        ws.OnError += (_, e) =>
        {
            LoggerHelper.LogError(this, "WebSocket error", e.Exception, true);

            lock (m_demoLock)
            {
                // Only an open socket is closed here; its close event then runs the retry logic
                // above.
                if (m_demoWebSocket == null || m_demoWebSocket.ReadyState != WebSocketState.Open) 
                    return;

                m_demoWebSocket.Close();
                m_demoWebSocket = null;
            }
        };

        ws.OnMessage += (_, args) =>
        {
            var msg = args.RawData.DeserializeProto<ServerMsg>();

            LoggerHelper.LogDebug(this, "A new message received: {0}", msg);

            // A message without demo results changes nothing; the names of its non-empty
            // properties are logged.
            if (msg.ObtainDemoCredentialsResults == null)
            {
                foreach (var property in msg.GetType().GetProperties())
                {
                    var value = property.GetValue(msg);

                    if (value != null && !(value is ICollection { Count: 0 }))
                        LoggerHelper.LogWarn(this, "A non-null object: {0}", property.Name);
                }
            }
            else
            {
                foreach (var resultObtainDemoCredentials in msg.ObtainDemoCredentialsResults)
                {
                    ProcessObtainDemoCredentialsResultHandler(resultObtainDemoCredentials);
                }
            }

            // After each message the next queued request is sent, or the socket is closed when the
            // queue is empty.
            ProcessDemoRequests();
        };

        ws.Connect();
    }

    private void ProcessObtainDemoCredentialsResultHandler(ObtainDemoCredentialsResult result)
    {
        (DemoCredentials request, TaskCompletionSource<DemoCredentials> source) item;

        lock (m_demoLock)
        {
            // A result with nothing queued is logged and the demo socket closed.
            if (m_demoRequests.Count == 0)
            {
                LoggerHelper.LogError(this, "Dropping {0}, reason: {1}", result.UserName,
                    result.TextMessage);

                m_demoWebSocket!.Close();
                m_demoWebSocket = null;

                return;
            }

            // Results are matched to requests strictly in queue order; the head is removed only
            // when its result arrives.
            item = m_demoRequests.Dequeue();
        }

        var request = item.request;
        var source = item.source;

        switch ((ObtainDemoCredentialsResult.ResultCode)result.result_code)
        {
            case ObtainDemoCredentialsResult.ResultCode.ResultCodeSuccess:

                // On success the request object itself receives the login and password and becomes
                // the task's result.
                request.Login = result.UserName;
                request.Password = result.Password;

                LoggerHelper.LogInfo(this, "Demo {0} successfully obtained: {1}", request, result.TextMessage);
                source.SetResult(request);
                break;

            case ObtainDemoCredentialsResult.ResultCode.ResultCodeFailure:

                LoggerHelper.LogWarn(this, "Demo request {0} failed by {1}", request, result.TextMessage);
                source.SetException(new Exception(result.TextMessage));

                break;

            // An unknown result code throws ArgumentOutOfRangeException.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SendObtainDemoCredentialsRequest(ObtainDemoCredentials request)
    {
        try
        {
            if (m_demoWebSocket == null)
                throw new InvalidOperationException("DemoWebSocket is null");

            var msg = new ClientMsg { ObtainDemoCredentials = request };

            LoggerHelper.LogDebug(this, "Sending a new request: {0}", msg);

            var signalProtoBytes = msg.SerializeProto();

            m_demoWebSocket.Send(signalProtoBytes);
        }
        catch (Exception ex)
        {
            // Send errors are logged and not rethrown; the request stays at the head of the queue.
            LoggerHelper.LogError(this, "An error has occurred while sending request", ex, true);
        }
    }

    private void ProcessDemoRequests()
    {
        lock (m_demoLock)
        {
            // When nothing is left to send the socket is closed and cleared; the close handler
            // then sees the empty queue and ends the cycle.
            if (TrySendNextDemoRequest())
                return;

            m_demoWebSocket!.Close();
            m_demoWebSocket = null;
        }
    }

    private bool TrySendNextDemoRequest()
    {
        if (m_demoRequests.Count == 0)
            return false;

        // Peek, not Dequeue: the request remains queued until
        // ProcessObtainDemoCredentialsResultHandler takes it with its result.
        var request = m_demoRequests.Peek().request;

        LoggerHelper.LogInfo(this, "Trying to get another demo ({0}). Sending raw request", request);

        SendObtainDemoCredentialsRequest(new ObtainDemoCredentials
        {
            ClientAppId = "BRARIVIA",
            PrivateLabel = "BRARIVIA",
            FirstName = request.FirstName.ToLatin(),
            SecondName = request.LastName.ToLatin(),
            EMail = request.Email
        });

        return true;
    }
    #endregion

    #endregion

    /// <summary>
    /// Holds one search's filter and the securities resolved for it.
    /// </summary>
    private sealed class SearchData
    {
        #region Constructors

        public SearchData(SecurityFilter filter)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));

            Filter = filter;
            Securities = new List<Security>();
        }

        #endregion

        #region Fields and properties

        private readonly SecurityFilter Filter;
        private readonly List<Security> Securities;

        public SecurityFilter GetFilter()
        {
            return Filter;
        }

        public List<Security> GetSecurities()
        {
            return Securities;
        }

        public IEnumerable<Security> GetFilteredSecurities()
        {
            // Applies the search filter to the collected securities.
            return GetSecurities().Filter(GetFilter(), false, false, false);
        }
        #endregion
    }
}
