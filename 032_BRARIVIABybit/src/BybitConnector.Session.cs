/*
 * Handles the connector's REST session and maps the exchange's data onto platform objects. Every
 * REST call goes through RequestAsync: it waits on the order or query rate limiter, builds the URL
 * from the path and the non-null parameters, sends it as a public or private request through a
 * REST client made on first use, and unwraps the reply with ExtractResult. SignRequest adds the
 * key, the adjusted timestamp and the receive window to a request's query and appends a signature
 * computed over the sorted query. Orders are placed and cancelled through order_link_id, which
 * carries the connector's transaction number. Small context classes copy exchange records onto
 * orders, trades, portfolios and securities, keeping the old value wherever the exchange sent
 * null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Bybit.Messages;
using BRARIVIA.Bybit.Models;
using BRARIVIA.Bybit.Rest;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Bybit;

/// <summary>
/// What the other parts of the connector call and no file held: the exchange's addresses, the REST requests of
/// the session, the subscriber counts, the order messages and the handlers that map the exchange's messages.
/// </summary>
public partial class BybitConnector
{
    #region Addresses

    // The main network's addresses: the protocol with the host's own name, then the domain (the main one or
    // the alternate one), then the path.
    internal static string WebsocketProtocol = "wss://stream.";
    /// <summary>
    /// A main-network base is built by joining a protocol prefix, a domain and a path, for example
    /// RestProtocol, MainnetDomain and RestMainnetUrl for REST.
    /// </summary>
    internal static string RestProtocol = "https://api.";
    internal static string MainnetDomain = "bybit.com";
    /// <summary>
    /// An alternate domain that can take MainnetDomain's place between the same protocol prefix and
    /// path.
    /// </summary>
    internal static string BybitLegacy = "bytick.com";
    internal static string WsMainnetUrl = "/realtime";
    internal static string WsUsdtPublicUrl = "/realtime_public";
    internal static string WsUsdtPrivateUrl = "/realtime_private";
    internal static string RestMainnetUrl = "/";
    /// <summary>
    /// The test-network addresses are complete strings and are not joined from parts.
    /// </summary>
    internal static string WsUrlTest = "wss://stream-testnet.bybit.com/realtime";
    internal static string WsUrlUsdtTest = "wss://stream-testnet.bybit.com/realtime_public";
    internal static string WsUsdtPrivateUrlTest = "wss://stream-testnet.bybit.com/realtime_private";
    internal static string RestUrlTest = "https://api-testnet.bybit.com/";

    private const string ApiKeyHeader = "X-BAPI-API-KEY";
    private const string SignTypeHeader = "X-BAPI-SIGN-TYPE";
    private const string ServerTimeUrlPath = BybitWsApi.ServerTime;

    private const string RestApiErrorDataIsNull = "Empty response";
    private const string PlotedClock_1 = "Local clock moved backwards during the server time request";
    private const string ClockOffsetLogFormat = "Server time {0} ms, local clock offset {1} ms, request {2} ms";
    private const string ErrorResponseMessage_6 = "Error response '{0}' ({1}) to {2}";

    #endregion

    /// <summary>
    /// Each of these three is created on first use by the property below it and then kept for the
    /// connector's lifetime.
    /// </summary>
    private BybitRestClient rest;
    private BybitOrdersService ordersService;
    private BybitPositionsService positionsService;

    private BybitRestClient Rest => rest ??= new BybitRestClient(this, httpClient);

    private BybitOrdersService OrdersService => ordersService ??= new BybitOrdersService(this);

    private BybitPositionsService PositionsService => positionsService ??= new BybitPositionsService(this);

    /// <summary>The connector reports the states of its own orders.</summary>
    private BybitConnector Connector => this;

    /// <summary>The connector's name, which its security codes carry.</summary>
    private string Name => LoggerName;

    #region Session

    private void HandleConnect() => base.OnConnect();

    /// <summary>The base sends the heartbeat every <see cref="BaseConnector{TMessage,TOrderId,TSecurityId}.HeartbeatTimeout"/> once connected.</summary>
    private void RunHeartbeatAsync() => this.LogDebug($"Heartbeat every {HeartbeatTimeout}");

    /// <summary>Sets up the REST client and takes the server's clock.</summary>
    private async Task InitializeSessionAsync()
    {
        // The HTTP client is configured first because the Rest property passes httpClient to the
        // client it creates. The server-time request is public, so it is not signed, and its
        // result is discarded.
        ConfigureHttpClient();
        lastSyncMs = DateTime.UtcNow.ToUnixTimestampMs();
        await RequestAsync<object>(HttpMethod.Get, ServerTimeUrlPath, null, false);
    }

    internal void SignRequest(HttpRequestMessage request)
    {
        // The request's existing query pairs are kept, and the keys added below replace any pairs
        // of the same name.
        var parameters = System.Web.HttpUtility.ParseQueryString(request.RequestUri.Query);
        parameters["api_key"] = ApiKey;
        parameters["timestamp"] = GetAdjustedTimestamp().ToString(CultureInfo.InvariantCulture);
        // The window is sent only when it is positive. A zero or negative value leaves the key
        // out.
        if (RecvWindow > 0)
            parameters["recv_window"] = RecvWindow.ToString(CultureInfo.InvariantCulture);

        // The keys are sorted ordinally and their values escaped, and the signature covers exactly
        // this text. For example, symbol, api_key and timestamp are sent as
        // api_key=…&symbol=…&timestamp=…. The sign pair is appended after signing, so it is not
        // part of the signed text.
        var query = string.Join("&", parameters.AllKeys.OrderBy(k => k, StringComparer.Ordinal).Select(k => $"{k}={Uri.EscapeDataString(parameters[k])}"));
        var uri = new UriBuilder(request.RequestUri) { Query = query + "&sign=" + ComputeSignature(Secret, query) };
        request.RequestUri = uri.Uri;
    }

    /// <summary>A request of the API at <paramref name="path"/>; its result, or the exchange's error as <see cref="BybitRestApiException"/>.</summary>
    private async Task<T> RequestAsync<T>(HttpMethod method, string path, IDictionary<string, object> parameters, bool isPrivate, bool isOrder = false)
    {
        // Order requests and queries wait on separate limiters. The wait happens before the URL is
        // built.
        await (isOrder ? GetOrderRateLimiter() : GetQueryRateLimiter()).WaitAsync();

        var url = BuildRestUrl(path);
        // A null or empty dictionary adds no "?". Pairs with null values are dropped, and values
        // are formatted with the invariant culture, so a decimal 0.5 is sent as "0.5" on any
        // locale.
        if (parameters is { Count: > 0 })
            url += "?" + string.Join("&", parameters.Where(p => p.Value != null)
                .Select(p => $"{p.Key}={Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))}"));

        var request = new HttpRequestMessage(method, url);
        var response = isPrivate
            ? await Rest.PrivateRequest<BybitWebResponse<T>>(request)
            : await Rest.PublicRequest<BybitWebResponse<T>>(request);
        // ExtractResult receives the URL rebuilt from the path alone, without the query string.
        return ExtractResult(response, BuildRestUrl(path));
    }

    private Task<SymbolInfo[]> RequestSymbolsAsync() => RequestAsync<SymbolInfo[]>(HttpMethod.Get, BybitWsApi.Symbols, null, false);

    private Task<Dictionary<string, BybitWallet>> RequestWalletsAsync(string coin)
        => RequestAsync<Dictionary<string, BybitWallet>>(HttpMethod.Get, BybitWsApi.WalletBalance, new Dictionary<string, object> { ["coin"] = coin }, true);

    /// <summary>The instruments' prices, funding and open interest come on their streams.</summary>
    private Task RefreshInstrumentsAsync()
    {
        // Nothing is requested here. Each security's instrument stream is subscribed, and the task
        // completes at once.
        foreach (var security in Securities)
            SendSubscription(BybitWsSubscribe.InstrumentInfo(security.Info.Name));

        return Task.CompletedTask;
    }

    /// <summary>
    /// A null cursor is dropped by RequestAsync's null filter, so the call without a cursor asks
    /// for the first page.
    /// </summary>
    private Task<BybitCursorResponse<BybitOrder[]>> RequestOrdersPageAsync(string symbol, string cursor)
        => RequestAsync<BybitCursorResponse<BybitOrder[]>>(HttpMethod.Get, BybitWsApi.OrderList,
            new Dictionary<string, object> { ["symbol"] = symbol, ["order_status"] = "New,PartiallyFilled", ["cursor"] = cursor }, true);

    private async Task<BybitOrder[]> RequestStopOrdersAsync(string symbol)
        => (await RequestAsync<BybitCursorResponse<BybitOrder[]>>(HttpMethod.Get, BybitWsApi.StopOrderList,
            new Dictionary<string, object> { ["symbol"] = symbol, ["stop_order_status"] = "Untriggered" }, true)).Data;

    private async Task<Dictionary<string, BybitPositionInfo>> RequestPositionsAsync()
    {
        var positions = await RequestAsync<BybitValidWrap<BybitPositionInfo>[]>(HttpMethod.Get, BybitWsApi.PositionList, null, true);
        // Entries that are invalid or have no data are dropped. Entries are then grouped by symbol
        // and the last one is kept, so if a symbol appears twice, only its later entry remains.
        return positions.Where(p => p.IsValid && p.Data != null).GroupBy(p => p.Data.Symbol).ToDictionary(g => g.Key, g => g.Last().Data);
    }

    private Task<BybitPositionInfo[]> GetPositionsRawAsync()
        => RequestAsync<BybitPositionInfo[]>(HttpMethod.Get, BybitWsApi.LinearPositionList, null, true);

    /// <summary>
    /// Risk limits are public data, so the request is not signed.
    /// </summary>
    private async Task<IEnumerable<BybitRiskLimit>> GetRiskLimit(string symbol)
        => await RequestAsync<BybitRiskLimit[]>(HttpMethod.Get, BybitWsApi.RiskLimit, new Dictionary<string, object> { ["symbol"] = symbol }, false);

    private Task ChangeLeverageAsync(string symbol, decimal leverage)
        => RequestAsync<object>(HttpMethod.Post, BybitWsApi.Leverage, new Dictionary<string, object> { ["symbol"] = symbol, ["leverage"] = leverage }, true);

    private Task SwitchMarginModeAsync(string symbol, bool isIsolated, decimal buyLeverage, decimal sellLeverage)
        => RequestAsync<object>(HttpMethod.Post, BybitWsApi.SwitchIsolated, new Dictionary<string, object>
        {
            ["symbol"] = symbol, ["is_isolated"] = isIsolated ? "true" : "false", ["buy_leverage"] = buyLeverage, ["sell_leverage"] = sellLeverage
        }, true);

    private Task SetMarginMode(string symbol, bool isLong, decimal margin, int positionIdx)
        => RequestAsync<object>(HttpMethod.Post, BybitWsApi.PositionMargin, new Dictionary<string, object>
        {
            ["symbol"] = symbol, ["margin"] = margin, ["position_idx"] = positionIdx
        }, true);

    internal Task ChangeMarginAsync(Position position, decimal leverage, bool isolated)
        => ChangeMarginParametersAsync(position, leverage, isolated);

    #endregion

    #region Orders

    internal Task SendOrderRequestAsync(Order order) => SendOrderAsync(order);

    private Task PlaceOrderAsync(string symbol, string linkId) => PlaceAsync(symbol, linkId, false);

    private Task PlaceConditionalOrderAsync(string symbol, string linkId) => PlaceAsync(symbol, linkId, true);

    private async Task PlaceAsync(string symbol, string linkId, bool conditional)
    {
        // The link id is the order's transaction number as invariant text; parsing fails on any
        // other text.
        var order = TryGetOrder(long.Parse(linkId, CultureInfo.InvariantCulture));
        var parameters = new Dictionary<string, object>
        {
            ["symbol"] = order.Security.Info.Name ?? symbol,
            ["side"] = order.Direction == OrderDirections.Buy ? "Buy" : "Sell",
            ["order_type"] = order.Type is OrderTypes.Limit or OrderTypes.StopLimit ? "Limit" : "Market",
            ["qty"] = order.QuantityToFill,
            ["price"] = order.Type is OrderTypes.Limit or OrderTypes.StopLimit ? order.Price : null,
            ["time_in_force"] = "GoodTillCancel",
            ["order_link_id"] = linkId,
        };
        // A conditional order also sends the security's current market price as base_price and the
        // order's trigger price as stop_px.
        if (conditional)
        {
            parameters["base_price"] = order.Security.GetMarketPrice();
            parameters["stop_px"] = order.TriggerPrice;
        }

        // The cast gives both branches a common type, which the conditional expression requires.
        var placed = conditional
            ? (BybitOrder)await RequestAsync<BybitPlaceStopOrderResponse>(HttpMethod.Post, BybitWsApi.StopOrderCreate, parameters, true, true)
            : await RequestAsync<BybitPlaceOrderResponse>(HttpMethod.Post, BybitWsApi.OrderCreate, parameters, true, true);
        // The exchange's order id replaces the stored one only when a reply with an id came back;
        // otherwise the old id stays.
        ProcessOrder(order.ExtId, o => o.Id = placed?.OrderId ?? o.Id);
    }

    internal async Task<bool?> CancelOrderRequestAsync(Order order)
    {
        try
        {
            // The order is identified by its link id. The request counts against the order
            // limiter.
            var cancelled = await RequestAsync<BybitOrder>(HttpMethod.Post, BybitWsApi.OrderCancel, new Dictionary<string, object>
            {
                ["symbol"] = order.Security.Info.Name,
                ["order_link_id"] = order.ExtId,
            }, true, true);
            // The result is true when the exchange returned the cancelled order and false when the
            // result is null.
            return cancelled != null;
        }
        catch (BybitRestApiException ex) when (ex.ErrorCode == 20001)
        {
            // Error code 20001 becomes NoSuchOrderException; any other exchange error is passed up
            // unchanged.
            throw new NoSuchOrderException(ex.Message);
        }
    }

    /// <summary>
    /// What a request about one of the connector's orders (found by its transaction, the ExtId) did: a placed
    /// order works (a stop order waits, its status Pending), a cancelled one is done, a refused cancellation
    /// fails the cancel.
    /// </summary>
    private Task OnReceiveOrderMessageAsync(long transactionId, OrderMessage message)
    {
        // A refused cancellation is reported as an order error, with a default comment when the
        // message has none, and the order's state is left unchanged.
        if (message.Type == OrderMessageTypes.CannotCancel)
        {
            ProcessOrderError(transactionId, message.Comment ?? "Order can not be cancelled", false);
            return Task.CompletedTask;
        }

        ProcessOrder(transactionId, order =>
        {
            order.Type = message.OrderType;
            // Canceled messages end the order as Done. Any other message gives Pending when its
            // status is Pending and Active otherwise, so an Executed message with status Active
            // leaves the order Active.
            order.State = message.Type == OrderMessageTypes.Canceled ? OrderStates.Done
                : message.Status == OrderStates.Pending ? OrderStates.Pending : OrderStates.Active;
            // A null comment keeps the order's earlier comment.
            order.Comment = message.Comment ?? order.Comment;
        });
        return Task.CompletedTask;
    }

    #endregion

    #region Subscribers

    /// <summary>Counts a subscriber of the security's data; true for the first one.</summary>
    private bool AddSubscirber(SubscriptionType type, Security security, string topic)
    {
        // Counts are kept per security code and subscription type.
        var first = subscriptionCounter.Add(security.Code, type) != SubscriptionType.None;
        this.LogDebug($"Subscriber of {topic} {type}, first: {first}");
        return first;
    }

    /// <summary>Takes a subscriber of the security's data away; true for the last one.</summary>
    private bool RemoveSubscriber(SubscriptionType type, Security security, string topic)
    {
        var last = subscriptionCounter.Remove(security.Code, type) != SubscriptionType.None;
        this.LogDebug($"Subscriber of {topic} {type} removed, last: {last}");
        return last;
    }

    #endregion

    #region Message handlers

    private sealed class DelegateCache
    {
        /// <summary>
        /// One shared instance. Its methods read only their argument and hold no state.
        /// </summary>
        public static readonly DelegateCache Instance = new DelegateCache();

        /// <summary>A position the exchange keeps open (not being liquidated or deleveraged).</summary>
        public bool HasOpenStatus(BybitPositionInfo position) => position.PositionStatus == "Normal";

        public string GetPositionSymbol(BybitPositionInfo position) => position.Symbol;
    }

    /// <summary>
    /// Holds the values a position update needs, so the callback can pass them to the connector's
    /// UpdatePosition.
    /// </summary>
    private sealed class PositionContext
    {
        public BybitConnector Connector;
        public BybitPositionInfo Snapshot;
        public BybitPositionInfo Info;
        public string MarginMode;

        public bool UpdatePosition(bool isNew, ISecurityPositionManager position)
            => Connector.UpdatePosition(position, Snapshot, Info, MarginMode);
    }

    private sealed class ExecutionContext
    {
        public BybitExecution Execution;

        public void ApplyExecution(MyTrade trade)
        {
            trade.Parent = Execution;
            // A missing price or quantity throws rather than recording a trade, while a missing
            // fee counts as zero.
            trade.Price = Execution.Price ?? throw new ArgumentOutOfRangeException(nameof(Execution.Price));
            trade.Volume = Execution.ExecQty ?? throw new ArgumentOutOfRangeException(nameof(Execution.ExecQty));
            trade.Time = Execution.TradeTime;
            trade.Commission = Execution.ExecFee ?? 0;
            trade.IsMaker = Execution.IsMaker;
        }
    }

    private sealed class OrderContext
    {
        public BybitOrder OrderData;

        public void ApplyOrderUpdate(bool isNew, Order order)
        {
            order.Parent = OrderData;
            // Each field falls back to the order's current value when the exchange sent null, so a
            // partial update keeps the data it lacks.
            order.Id = OrderData.OrderId ?? order.Id;
            // Any side other than "Sell" is taken as a buy.
            order.Direction = OrderData.Side == "Sell" ? OrderDirections.Sell : OrderDirections.Buy;
            order.Type = ToOrderType(OrderData.OrderType, order.Type);
            order.Price = OrderData.Price ?? order.Price;
            order.QuantityToFill = OrderData.Qty ?? order.QuantityToFill;
            order.Unfilled = OrderData.LeavesQty ?? order.Unfilled;
            order.Time = OrderData.Timestamp ?? order.Time;
            order.State = ToOrderState(OrderData.OrderStatus, order.State);
        }
    }

    /// <summary>
    /// Only "Limit" and "Market" are mapped; any other text keeps the current type.
    /// </summary>
    private static OrderTypes ToOrderType(string orderType, OrderTypes current) => orderType switch
    {
        "Limit" => OrderTypes.Limit,
        "Market" => OrderTypes.Market,
        _ => current
    };

    /// <summary>The platform's state of an order in the exchange's status; an unknown status keeps the state.</summary>
    internal static OrderStates ToOrderState(string status, OrderStates current)
    {
        // Enum.TryParse without its ignore-case flag matches exact case, so text that differs only
        // in case also keeps the current state.
        if (!Enum.TryParse<BybitOrderStatus>(status, out var bybitStatus))
            return current;

        // For example, "Filled" gives Done, "PendingCancel" is still Active, and "Rejected" gives
        // Failed.
        return bybitStatus switch
        {
            BybitOrderStatus.Created or BybitOrderStatus.New or BybitOrderStatus.PartiallyFilled
                or BybitOrderStatus.Untriggered or BybitOrderStatus.Triggered or BybitOrderStatus.PendingCancel => OrderStates.Active,
            BybitOrderStatus.Filled => OrderStates.Done,
            BybitOrderStatus.Cancelled or BybitOrderStatus.Cancel => OrderStates.Cancelled,
            BybitOrderStatus.Rejected => OrderStates.Failed,
            _ => current
        };
    }

    private sealed class DepthSecurityAssigner
    {
        public List<MarketDepth> Depths;

        /// <summary>
        /// Forwards to the static AssignSecurity with the depths this object holds.
        /// </summary>
        public IEnumerable<MarketDepth> AssignSecurity(Security security) => BybitConnector.AssignSecurity(Depths, security);
    }

    private sealed class WalletContext
    {
        public string CurrencyName;
        public string AccountId;
        public BybitWallet Wallet;

        public void ApplyTo(Portfolio portfolio)
        {
            portfolio.Data = Wallet;
            portfolio.Balance = Wallet.WalletBalance;
            portfolio.BalanceAvailable = Wallet.AvailableBalance;
            // Blocked margin is the position margin plus the order margin, for example 10 + 2.5 =
            // 12.5.
            portfolio.BlockedMargin = Wallet.PositionMargin + Wallet.OrderMargin;
            portfolio.OpenPnL = Wallet.UnrealisedPnl;
            portfolio.ClosedPnL = Wallet.CumRealisedPnl;
        }
    }

    private sealed class InstrumentContext
    {
        public BybitInstrumentInfo InstrumentInfo;

        public void ApplyInstrument(Security security)
        {
            // A null value from the exchange keeps the security's previous value.
            security.LastTradePrice = InstrumentInfo.LastPrice ?? security.LastTradePrice;
            security.MarkPrice = InstrumentInfo.MarkPrice ?? security.MarkPrice;
            security.FundingRate = InstrumentInfo.FundingRate ?? security.FundingRate;
            security.NextFundingTime = InstrumentInfo.NextFundingTime ?? security.NextFundingTime;
            security.OpenInterest = InstrumentInfo.OpenInterest ?? security.OpenInterest;
        }
    }

    #endregion
}

/// <summary>
/// A state of an order the connector reports: what happened, and the order's type, state and comment after it.
/// </summary>
public class OrderMessage
{
    public OrderMessageTypes Type { get; set; }

    public OrderTypes OrderType { get; set; }

    /// <summary>
    /// OnReceiveOrderMessageAsync checks this only for Pending; every other status makes the order
    /// Active.
    /// </summary>
    public OrderStates Status { get; set; }

    public string Comment { get; set; }
}

/// <summary>
/// OnReceiveOrderMessageAsync treats Canceled and CannotCancel specially; Executed takes the
/// general path.
/// </summary>
public enum OrderMessageTypes
{
    Executed,
    Canceled,
    CannotCancel,
}

/// <summary>
/// The exchange does not know the order asked for.
/// </summary>
public class NoSuchOrderException : Exception
{
    public NoSuchOrderException(string message)
        : base(message)
    {
    }
}

/// <summary>
/// The exchange's product categories that name accounts.
/// </summary>
public static class BybitCategories
{
    /// <summary>
    /// The category name, sent to the exchange as this literal text.
    /// </summary>
    public const string Linear = "linear";
}
