/*
 * Supplies the exchange connector's state, constructor, session steps, security and order mapping,
 * and rate-limited REST calls, along with the shared constants, value conversions and login
 * signing they use. After the private stream connects, ProcessConnectSuccess loads the portfolio,
 * positions and orders in that order. OnWsMessage then reads each stream frame, and processing
 * moves onto the connector thread through Post. Security and order data reach the platform through
 * the base class's ProcessSecurity, ProcessOrder and ProcessMyTrade with fill-in callbacks. Every
 * REST call goes through a RateLimiter chosen by the kind of request. The contract table in
 * BitgetConstants.Instruments is static, so all connector instances share it.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;
using BRARIVIA.Bitget.Common;
using BRARIVIA.Bitget.Models;
using BRARIVIA.Bitget.RestMessages;
using BRARIVIA.Bitget.WsMessages;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Bitget;

/// <summary>
/// The members the connector's files call and no file holds, written from their callers: the constructor that sets
/// the read-only fields, the REST calls and their signing, the private stream's reader, and the steps of a session.
/// </summary>
public partial class BitgetConnector
{
    /// <summary>
    /// This holds the same character that GetRawSecurityFromCode splits codes on.
    /// </summary>
    private const string PerpFuturesIndicator = "_";

    private string FeedName => "BITGET";

    private readonly DomBuilder _domBuilder;

    /// <summary>
    /// A semaphore of count 1 lets only one holder at a time through.
    /// </summary>
    private readonly SemaphoreSlim PortfolioRequestSemaphore = new(1, 1);

    /// <summary>
    /// The RateLimiter instances here are built as (count, period) pairs; this one allows 20 per
    /// second.
    /// </summary>
    private readonly RateLimiter _rateLimiter = new(20, TimeSpan.FromSeconds(1));

    private readonly SemaphoreSlim _clientLimiter = new(1, 1);

    /// <summary>
    /// Maps each symbol to its supported margin coins as the last market list gave them. Entries
    /// are overwritten and never removed here.
    /// </summary>
    private readonly Dictionary<string, string[]> _symbolsToMarginCoinsMap = new();

    private (decimal, decimal) _instrumentLeverage;

    private TaskCompletionSource<ObvenoWebSocket> _connectionCompletionTaskSource;

    private CancellationTokenSource _tokenSource = new();

    /// <summary>The error that ended the connection, raised when it is out.</summary>
    private Exception _err;

    /// <summary>The authenticated stream of the disconnection steps.</summary>
    private BitgetWebSocket _authWs = new(null);

    /// <summary>The securities whose details were asked for.</summary>
    private HashSet<string> _requestedSecurities = new();

    public BitgetConnector()
    {
        ApiSettings = new BitgetApiSettings();
        SecurityTradingOptions = new BitgetSecurityTradingOptions();
        http = new HttpClient();
        SubscriptionPairMapping = new Dictionary<string, string>();
        IMsgProcessingMapping = new Dictionary<string, string[]>();
        // The DOM builder is given a callback that subscribes a security to market depth, so the
        // builder can request data itself. The field and the property refer to the same instance.
        DomBuilder = _domBuilder = new DomBuilder(security => SubscribeSecurityAsync(security, SubscriptionType.MarketDepth));
        _leverages = new ConcurrentDictionary<string, BitgetInstrumentLeverageInfo>();
        logger = this;
        // Order, account and position requests each get their own limiter of 10 per second, and
        // market and query requests get 20 per second. A busy kind of request therefore does not
        // slow the others.
        _rateGateOrder = new RateLimiter(10, TimeSpan.FromSeconds(1));
        _rateGateOrderContract = new RateLimiter(10, TimeSpan.FromSeconds(1));
        _rateGateOrderCancels = new RateLimiter(10, TimeSpan.FromSeconds(1));
        _rateGateOrderFills = new RateLimiter(10, TimeSpan.FromSeconds(1));
        _rateGateAccounts = new RateLimiter(10, TimeSpan.FromSeconds(1));
        _rateGateAccountsLimit = new RateLimiter(10, TimeSpan.FromSeconds(1));
        _rateGatePositions = new RateLimiter(10, TimeSpan.FromSeconds(1));
        _rateGateSymbols = new RateLimiter(20, TimeSpan.FromSeconds(1));
        _rateGateSymbolLeverage = new RateLimiter(20, TimeSpan.FromSeconds(1));
        _rateGateSymbolMarginMode = new RateLimiter(20, TimeSpan.FromSeconds(1));
        _rateGateCurrentOrders = new RateLimiter(20, TimeSpan.FromSeconds(1));
        _rateGateMaxOpen = new RateLimiter(20, TimeSpan.FromSeconds(1));
        _rateGateHistoryFills = new RateLimiter(20, TimeSpan.FromSeconds(1));
        _rateGatePortfolio = new RateLimiter(20, TimeSpan.FromSeconds(1));
        _jsonConverter = new BitgetJsonConverter();
        _cts = new CancellationTokenSource();
        _disconnectToken = new CancellationTokenSource();
        _bitgetWebsocketConnectToken = new CancellationTokenSource();
        // This TaskCompletionSource is replaced for each session by ResetConnectionState, because
        // a completed one cannot be reset.
        _connectedTask = new TaskCompletionSource<ObvenoWebSocket>();
        _pendingRequests = new HashSet<string>();
        HeartbeatTimeout = TimeSpan.FromSeconds(25);
    }

    #region Session

    /// <summary>The private stream is open and logged in, the markets are loaded: the account follows.</summary>
    private async void ProcessConnectSuccess()
    {
        // The status and the connected event come before the account loads, so listeners see
        // Connected while portfolio and orders are still arriving.
        BitgetStatus = BitgetConnectionStatus.Connected;
        OnConnected();

        // The three loads run one after another, and a failure stops the remaining ones. Because
        // the method is async void, an exception it does not catch cannot be observed by its
        // caller. Catching here turns it into a log entry and a raised error.
        try
        {
            await GetPortfolio();
            await UpdatePositions();
            await GetOrdersOnInit();
        }
        catch (Exception ex)
        {
            this.LogError("Account loading failed", ex);
            RaiseError(ex);
        }
    }

    private void ResetConnectionState()
    {
        // New completion and cancellation sources are created for the next session. The old token
        // sources are not cancelled here.
        _connectedTask = new TaskCompletionSource<ObvenoWebSocket>();
        _cts = new CancellationTokenSource();
        _bitgetWebsocketConnectToken = new CancellationTokenSource();
        // Pending request ids from the old session are dropped so they are not matched against the
        // new one.
        _pendingRequests.Clear();
        BitgetStatus = BitgetConnectionStatus.Disconnected;
        OnDisconnected(false);
    }

    private void OnSubscribeSocket(bool subscribe)
    {
        // Without a socket there is nothing to attach to, and the call does nothing.
        if (_ws is null)
            return;

        // Subscribing twice attaches the handler twice, and each frame would then be processed
        // twice. Calls should alternate true and false.
        if (subscribe)
            _ws.Message += OnWsMessage;
        else
            _ws.Message -= OnWsMessage;
    }

    /// <summary>Reads one frame of the private stream and hands it to the step that processes its channel.</summary>
    private void OnWsMessage(ObvenoWebSocket ws, string message)
    {
        // Heartbeat replies carry no data and are dropped before parsing.
        if (message == BitgetConstants.Pong)
            return;

        object frame;
        try
        {
            // Frames are deserialized on the socket's thread with the connector's converter, which
            // picks the response type. A frame that fails to parse is logged at debug level and
            // skipped.
            frame = JsonConvert.DeserializeObject<object>(message, _jsonConverter);
        }
        catch (JsonException ex)
        {
            this.LogDebug($"Frame not read: {ex.Message} {message}");
            return;
        }

        // The handling is posted so that all changes to orders, positions and books happen on the
        // connector's thread.
        Post(() =>
        {
            switch (frame)
            {
                // Only responses whose event is "error" are raised. Other plain event responses
                // match no case and are ignored.
                case WsResponseResult result when result.Event == "error":
                    this.LogError($"Stream error {result.Code}: {result.Message}");
                    RaiseError(new InvalidOperationException($"{result.Code}: {result.Message}"));
                    break;
                case WsSubTradesResponse trades:
                    ProcessWsSubTradesResponse(trades);
                    break;
                case WsSubDomResponse depth:
                    ProcessWsSubDomResponse(depth);
                    break;
                case WsSubTickerResponse ticker:
                    // Missing Data arrays are treated as empty in every case.
                    foreach (var data in ticker.Data ?? Array.Empty<TickerInfo>())
                        ProcessWsTickerInfo(data);
                    break;
                case WsAccountResponse account:
                    ProcessMarginBlocks(account.Data ?? Array.Empty<MarginBlock>());
                    break;
                case WsSubOrdersResponse orders:
                    // Order frames go through two stages: each order is mapped one by one, and
                    // then the whole batch goes to ProcessMyOrders.
                    foreach (var order in orders.Data ?? Array.Empty<BitgetOrder>())
                        ProcessBitgetOrder(order, null);
                    ProcessMyOrders(orders.Data ?? Array.Empty<BitgetOrder>());
                    break;
                case WsSubPositionResponse positions:
                    foreach (var position in positions.Positions ?? Array.Empty<BitgetPosition>())
                        ProcessMyPosition(position);
                    break;
            }
        });
    }

    #endregion

    #region Securities

    /// <summary>Loads the exchange's contracts into the instrument table and lists them as securities.</summary>
    private async Task<List<BitgetMarket>> GetSymbols()
    {
        // The market list is public data, so it is requested without signing.
        var response = await HttpRequestAsync<BitgetMarketsResponse>(HttpMethod.Get,
            $"{ApiSettings.RestUrl}{BitgetConstants.HttpMarkets}?productType={BitgetConstants.ProductType}",
            authenticationRequired: false);

        var markets = response?.Data?.ToList() ?? new List<BitgetMarket>();
        // The maps are filled before switching threads, so lookups made during ProcessSecurity
        // already see every market of this response.
        foreach (var market in markets)
        {
            _symbolsToMarginCoinsMap[market.Symbol] = market.SupportMarginCoins;
            BitgetConstants.Instruments[market.Symbol] = market;
        }

        await SwitchToConnectorThreadAsync();

        // Each contract uses its first supported margin coin as its currency, or null if it lists
        // none.
        foreach (var market in markets)
        {
            var marginCoin = market.SupportMarginCoins?.FirstOrDefault();
            ProcessSecurity(GetSecurityIdFromInstData(market.Symbol, marginCoin), market.Symbol, market, (m, isNew, security) =>
            {
                security.Name = m.DisplayName ?? m.Symbol;
                security.Instrument = m.Symbol;
                security.Type = SecType.Crypto;
                security.Exchange = FeedName;
                security.Currency = marginCoin;
                security.Decimals = m.PricePlace;
                // Tick size comes from the number of price decimals; for example, PricePlace 2
                // gives 1 / 10^2 = 0.01.
                security.TickSize = 1 / (decimal)Math.Pow(10, m.PricePlace);
                security.LotSize = m.QuantityMultiplier;
                security.Parent = m;
            });
        }

        return markets;
    }

    /// <summary>Answers a search (the last batch) with the securities found and lists the new ones.</summary>
    private void ProcessSecurities(SecurityFilter filter, List<Security> securities, bool isFinal)
    {
        foreach (var security in securities)
        {
            // The market is found by comparing the upper-cased symbol of each known contract with
            // the security id. If no match is found, the security is listed with its own code as
            // the instrument and no parent.
            var market = BitgetConstants.Instruments.Values.FirstOrDefault(m => GetSecurityIdFromInstData(m.Symbol, m.SupportMarginCoins?.FirstOrDefault()) == security.SecurityId);
            ProcessSecurity(security.SecurityId, security.Code, security, (s, isNew, known) =>
            {
                // Securities already known are left as they are; only new ones copy the found
                // fields.
                if (!isNew)
                    return;
                known.Name = s.Name;
                known.Instrument = market?.Symbol ?? s.Code;
                known.Type = s.Type;
                known.Exchange = s.Exchange;
                known.Currency = s.Currency;
                known.Decimals = s.Decimals;
                known.TickSize = s.TickSize;
                known.LotSize = s.LotSize;
                known.Parent = market;
            });
        }

        // Only the final batch answers the search. An empty final batch answers with an error,
        // even if earlier batches found securities.
        if (isFinal)
            RaiseSearchSecuritiesResult(filter, securities.Count == 0 ? new InvalidOperationException($"Securities not found: {filter}") : null, securities);
    }

    /// <summary>
    /// The id is the symbol in upper case, so "btcusdt" and "BTCUSDT" give the same id.
    /// </summary>
    private static string GetSecurityIdFromInstData(string symbol, string marginCoin) => symbol.ToUpperInvariant();

    private IEnumerable<string> GetSupportMarginCoins() =>
        BitgetConstants.Instruments.Values.SelectMany(m => m.SupportMarginCoins ?? Array.Empty<string>()).Distinct();

    /// <summary>
    /// The part before the first '_' is the symbol; for example, "BTCUSDT_X" gives "BTCUSDT", and a
    /// code without '_' is returned whole.
    /// </summary>
    private string GetRawSecurityFromCode(string code) => code.Split('_').First();

    private string GetCoinFromSecId(string code)
    {
        var symbol = GetRawSecurityFromCode(code);
        // This returns null when the symbol is not in the table or the contract lists no margin
        // coins.
        return BitgetConstants.Instruments.TryGetValue(symbol, out var market)
            ? market.SupportMarginCoins?.FirstOrDefault()
            : null;
    }

    private string GetProductType(string code) => BitgetConstants.ProductType;

    private static string BitGetSide(OrderDirections direction) => direction == OrderDirections.Buy ? "buy" : "sell";

    #endregion

    #region Account

    private async Task<List<BitgetOrdersResponse.BitgetOrder>> GetOrders()
    {
        var response = await SendWsAccountRequest<BitgetOrdersResponse>(HttpMethod.Get,
            $"{BitgetConstants.HttpOrders}?productType={BitgetConstants.ProductType}", _rateGateCurrentOrders);
        // An empty list is returned when there is no data.
        return response?.Data?.ToList() ?? new List<BitgetOrdersResponse.BitgetOrder>();
    }

    private async Task<List<BitgetOrdersResponse.BitgetOrder>> GetOrdersHistory()
    {
        var response = await SendWsAccountRequest<BitgetOrdersResponse>(HttpMethod.Get,
            $"{BitgetConstants.HttpOrdersHistory}?productType={BitgetConstants.ProductType}", _rateGateHistoryFills);
        // Unlike GetOrders, this returns null when the response or its data is missing, so callers
        // must check for null.
        return response?.Data?.ToList();
    }

    /// <summary>The open orders the exchange lists become the platform's orders.</summary>
    private async Task UpdatePositions(List<BitgetOrdersResponse.BitgetOrder> orders)
    {
        await SwitchToConnectorThreadAsync();
        foreach (var order in orders)
            ProcessBitgetOrder(order.ToWsOrder(), null);
    }

    private List<MyTrade> CreateHistoricalFill(List<BitgetOrdersResponse.BitgetOrder> orders)
    {
        var fills = new List<MyTrade>();
        // Only fully filled orders become fills, and each becomes a single trade for its whole
        // size and fee.
        foreach (var order in orders.Where(o => o.State == EnumMessages.BitgetOrderStatus.Order_Full_Filled))
        {
            var wsOrder = order.ToWsOrder();
            var extId = GetExtensedOrderId(wsOrder.ClientId);
            // A fill is bound to the extended id taken from the client order id. If that id is 0,
            // a native id built from the exchange order id and instrument is used instead.
            var trade = ProcessMyTrade(extId == 0 ? GetNativeId(wsOrder.OrderId, wsOrder.InstId) : extId, wsOrder.OrderId, t =>
            {
                t.Price = order.Price;
                t.Volume = order.Size;
                t.Commission = order.Fee;
                t.CommissionCurrency = order.MarginCoin;
            });
            if (trade is not null)
                fills.Add(trade);
        }

        return fills;
    }

    private void ProcessMyFills(List<MyTrade> fills)
    {
        foreach (var fill in fills)
            this.LogInfo($"Fill {fill}");
    }

    private void ProcessMyTrade(long extId, string tradeId, BitgetOrder order)
    {
        ProcessMyTrade(extId, tradeId, order, UpdateTrade);
    }

    private async Task<AllPositionsResponse> GetProductPositions(string symbol, string marginCoin)
        => await SendWsAccountRequest<AllPositionsResponse>(HttpMethod.Get,
            $"{BitgetConstants.HttpSinglePosition}?symbol={symbol}&marginCoin={marginCoin}&productType={BitgetConstants.ProductType}",
            _rateGatePositions);

    /// <summary>Asks once for the security's details (its leverage).</summary>
    private async Task RequestSecurityAsync(Security security)
    {
        // The code is recorded before the leverage request, so it is in the set even if that
        // request fails.
        _requestedSecurities.Add(security.Code);
        await GetSecurityLeverage(security);
    }

    /// <summary>Demo contracts are margined in the demo coins, whose names start with 'S' (SUSDT).</summary>
    private static bool IsDemoSecurity(Security security) => security.Currency?.StartsWith('S') == true;

    private static bool HasPosition(Position position) => position.IsInPosition;

    /// <summary>What the connector knew of the account is void once it is out.</summary>
    private static void ResetPortfolio(Portfolio portfolio)
    {
        // Only the balance is cleared. Other portfolio fields keep their values.
        portfolio.Balance = 0;
    }

    private static bool ResetPosition(bool isNew, ISecurityPositionManager position)
    {
        position.Clear();
        return true;
    }

    private static void ResetOrder(bool isNew, Order order)
    {
        // Live orders become Failed when the connection is lost, and finished orders keep their
        // state.
        if (order.State is OrderStates.Active or OrderStates.Pending)
            order.State = OrderStates.Failed;
    }

    /// <summary>Maps an order message of the exchange onto the platform's order.</summary>
    private void ProcessOrder(string account, string securityName, long orderId, BitgetOrder bitgetOrder)
    {
        ProcessOrder(account, securityName, orderId, bitgetOrder, (o, isNew, order) =>
        {
            order.Id = o.OrderId;
            order.Price = o.OrderPrice.StrToDecimal();
            if (o.Size is not null)
                order.QuantityToFill = o.Size.StrToDecimal();
            // "buy", "open_long" and "close_short" count as Buy, and any other side counts as
            // Sell.
            order.Direction = o.Side is "buy" or "open_long" or "close_short" ? OrderDirections.Buy : OrderDirections.Sell;
            order.Type = o.OrdType == "market" ? OrderTypes.Market : OrderTypes.Limit;
            // The unfilled amount is the target quantity minus the accumulated fill; for example,
            // size 5 with 2 filled leaves 3.
            order.Unfilled = order.QuantityToFill - o.AccFillSize.StrToDecimal();
            // Any status not listed, including a missing one, maps to Failed. Both spellings of
            // the partial, filled and cancelled statuses are accepted.
            order.State = o.Status switch
            {
                "new" or "live" or "init" or "partial-fill" or "partially_filled" => OrderStates.Active,
                "full-fill" or "filled" or "cancelled" or "canceled" => OrderStates.Done,
                _ => OrderStates.Failed
            };
            // A zero time means the message had none, and the order keeps its previous time.
            if (o.Time != 0)
                order.Time = o.Time.FromUnixTimestampMs();
        });
    }

    private void ProcessOrder(string account, string securityName, long orderId, PlanOrder planOrder)
    {
        ProcessOrder(account, securityName, orderId, planOrder, (p, isNew, order) => order.Id = p.Id);
    }

    private void ProcessOrder(string account, string securityName, long orderId, TriggerOrder triggerOrder)
    {
        ProcessOrder(account, securityName, orderId, triggerOrder, (t, isNew, order) => order.Id = t.OrderId);
    }

    private void ProcessChangeInOrder(bool isNew, Order order)
    {
        order.State = OrderStates.Done;
    }

    /// <summary>
    /// A position counts as open only if it is not closed and its volume is not zero.
    /// </summary>
    private static bool PositionIsOpened(ISecurityPositionManager position, bool isClosed) => !isClosed && position.Position.Volume != 0;

    private async Task UpdatePortfolioAsync()
    {
        await GetPortfolio();
    }

    #endregion

    #region REST

    private Task<T> SendWsAccountRequest<T>(HttpMethod method, string path, RateLimiter limiter, int timeoutMs = 0)
        where T : class, IResponse
        => SendRateLimitedAsync<T>(method, path, null, limiter);

    private Task<T> SendOrderRequest<T>(HttpMethod method, string path, object request) where T : class, IResponse
        => SendRateLimitedAsync<T>(method, path, request, _rateGateOrder);

    private Task<T> SendOrderCancel<T>(HttpMethod method, string path, object request) where T : class, IResponse
        => SendRateLimitedAsync<T>(method, path, request, _rateGateOrderCancels);

    private Task<T> SendChangeMarginModeRequest<T>(HttpMethod method, string path, object request) where T : class, IResponse
        => SendRateLimitedAsync<T>(method, path, request, _rateGateSymbolMarginMode);

    private Task<T> SendLeverageChangeWSRequest<T>(HttpMethod method, string path, object request) where T : class, IResponse
        => SendRateLimitedAsync<T>(method, path, request, _rateGateSymbolLeverage);

    private async Task<T> SendRateLimitedAsync<T>(HttpMethod method, string path, object request, RateLimiter limiter)
        where T : class, IResponse
    {
        // The limiter is awaited before the body is built, so a queued request serializes its
        // payload only when its turn comes. A null request is sent without a body.
        await limiter.WaitAsync();
        var body = request is null ? null : JsonConvert.SerializeObject(request);
        return await HttpRequestAsync<T>(method, $"{ApiSettings.RestUrl}{path}", body);
    }

    /// <summary>
    /// Placing and cancelling orders through these methods does not wait on a limiter.
    /// </summary>
    private Task<BitgetPlaceOrderResponse> PlaceOrderAsync(string body)
        => HttpRequestAsync<BitgetPlaceOrderResponse>(HttpMethod.Post, $"{ApiSettings.RestUrl}{BitgetConstants.HttpPlaceOrder}", body);

    private Task<BitgetPlaceOrderResponse> PlaceTriggerOrderAsync(string body)
        => HttpRequestAsync<BitgetPlaceOrderResponse>(HttpMethod.Post, $"{ApiSettings.RestUrl}{BitgetConstants.HttpPlacePlanOrder}", body);

    /// <summary>
    /// Stop orders are cancelled through the plan-order path, and all other orders through the
    /// ordinary cancel path.
    /// </summary>
    private Task<BitgetPlaceOrderResponse> SendCancelRequestAsync(string body, bool isStopOrder)
        => HttpRequestAsync<BitgetPlaceOrderResponse>(HttpMethod.Post,
            $"{ApiSettings.RestUrl}{(isStopOrder ? BitgetConstants.HttpCancelPlanOrder : BitgetConstants.HttpOrderCancel)}", body);

    /// <summary>Loads the open orders again and passes them on.</summary>
    private async Task RefreshAllOrders()
    {
        await UpdatePositions(await GetOrders());
    }

    private HttpRequestMessage CreateRequestMessage(HttpMethod method, string requestUrl, string message)
        => CreateWsRequest(method, requestUrl, message);

    private async void SendRequest(string text, ObvenoWebSocket ws)
    {
        // Text for a socket that is not connected is dropped without notice. Because the method is
        // async void, a send failure cannot be observed by its caller.
        if (ws.IsConnected)
            await ws.SendAsync(text);
    }

    #endregion
}

/// <summary>The addresses, paths and fixed texts of the exchange's API, and the table of its contracts.</summary>
public static class BitgetConstants
{
    /// <summary>
    /// RestUrl and WebSocketUrl in the settings default to these two addresses.
    /// </summary>
    public const string DefaultRestUrl = "https://api.bitget.example";

    public const string PrivateStreamUrl = "wss://ws.bitget.example/v2/ws/private";

    public const string Ping = "ping";

    public const string Pong = "pong";

    public const string Ok = "success";

    /// <summary>
    /// Every market, order and position query sends this product type.
    /// </summary>
    public const string ProductType = "USDT-FUTURES";

    public const string HttpMarkets = "/api/v2/mix/market/contracts";

    public const string HttpPlaceOrder = "/api/v2/mix/order/place-order";

    public const string HttpOrderCancel = "/api/v2/mix/order/cancel-order";

    public const string HttpPlacePlanOrder = "/api/v2/mix/order/place-plan-order";

    public const string HttpCancelPlanOrder = "/api/v2/mix/order/cancel-plan-order";

    public const string HttpOrders = "/api/v2/mix/order/orders-pending";

    public const string HttpOrdersHistory = "/api/v2/mix/order/orders-history";

    public const string HttpPortfolio = "/api/v2/mix/account/accounts";

    public const string HttpAccounts = "/api/v2/mix/account/accounts";

    public const string HttpAccount = "/api/v2/mix/account/account";

    public const string HttpAllPositions = "/api/v2/mix/position/all-position";

    public const string HttpSinglePosition = "/api/v2/mix/position/single-position";

    public const string HttpSymbolLeverage = "/api/v2/mix/market/query-position-lever";

    public const string HttpMaxOpenOrders = "/api/v2/mix/account/open-count";

    public const string HttpSetMarginMode = "/api/v2/mix/account/set-margin-mode";

    public const string HttpChangeMargin = "/api/v2/mix/account/set-leverage";

    /// <summary>The exchange's contracts by symbol, as the market list gave them.</summary>
    public static readonly ConcurrentDictionary<string, BitgetMarket> Instruments = new();
}

/// <summary>The connector's authenticated stream (a <see cref="ObvenoWebSocket"/> made with the connector's logger).</summary>
public class BitgetWebSocket : ObvenoWebSocket
{
    public BitgetWebSocket(ILoggerSource logger) : base(logger)
    {
    }
}

/// <summary>The conversions of the platform's order values into the exchange's texts.</summary>
public static class BitgetUtils
{
    /// <summary>
    /// Every order type other than Market is sent as "limit".
    /// </summary>
    public static string OrderTypeConvert(OrderTypes type) => type == OrderTypes.Market ? "market" : "limit";

    /// <summary>
    /// IOC and FOK map to their lower-case texts, and any other value falls back to "gtc".
    /// </summary>
    public static string ToTif(this TimeInForce timeInForce) => timeInForce switch
    {
        TimeInForce.IOC => "ioc",
        TimeInForce.FOK => "fok",
        _ => "gtc"
    };

    /// <summary>
    /// A null socket counts as not open instead of throwing.
    /// </summary>
    public static bool IsOpen(this ObvenoWebSocket socket) => socket is not null && socket.IsConnected;

    public static Task SendAsync(this ObvenoWebSocket socket, object request) => socket.SendAsync(JsonConvert.SerializeObject(request));
}

/// <summary>The stream login's timestamp and signature.</summary>
public static class ApiHelpers
{
    /// <summary>
    /// The invariant culture keeps the digits free of culture-specific formatting in the signed
    /// text.
    /// </summary>
    public static string GetTimestampSeconds() => DateTime.UtcNow.ToUnixTimestamp().ToString(CultureInfo.InvariantCulture);

    /// <summary>HMAC-SHA256 of timestamp + "GET" + "/user/verify" keyed with the secret, in Base64.</summary>
    public static string GenerateWsLoginSig(string timestamp, BitgetApiSettings settings)
    {
        // A null secret is used as an empty key, so signing still produces a value.
        using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(settings.Secret ?? string.Empty));
        // The signed text is the timestamp followed directly by GET/user/verify with no separator.
        // The same timestamp must be sent with the login for the signatures to match.
        return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes($"{timestamp}GET/user/verify")));
    }
}
