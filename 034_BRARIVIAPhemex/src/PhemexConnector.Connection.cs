namespace BRARIVIA.Phemex;

using System.Collections.Concurrent;
using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using BRARIVIA.Okx;
using BRARIVIA.Phemex.Common;
using BRARIVIA.Phemex.RestMessages;
using BRARIVIA.Phemex.WsMessages;
using BRARIVIA.Phemex.WsMessages.Pushes;
using Newtonsoft.Json;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Network;

/// <summary>
/// What the connector's files call and none of them holds: the connection (products, account, sockets,
/// login, channels), the REST requests and the dispatch of the stream's pushes to the handlers the files
/// hold.
/// </summary>
public partial class PhemexConnector
{
    // The settings' values, under the names the properties keep them.
    private string _apiKey;
    private string _apiSecret;
    private bool _useTestnet;
    private string _portfolioName;

    /// <summary>Addresses of the exchange; the tests point them at the loopback stand-in.</summary>
    private readonly PhemexApiConfig _config = new PhemexApiConfig();

    private readonly Dictionary<string, decimal> _currencyScales = new Dictionary<string, decimal>();
    private readonly ConcurrentDictionary<ObvenoWebSocket, TaskCompletionSource<ObvenoWebSocket>> _loginAwaiters = new ConcurrentDictionary<ObvenoWebSocket, TaskCompletionSource<ObvenoWebSocket>>();
    private Exception _connectionError;
    private Queue<MyTrade> _queuedTrades;
    private Action<Security> Subscribe;

    /// <summary>Value scale of the contract account's Ev amounts (8 decimals).</summary>
    private const decimal Resolution = 0.00000001m;

    /// <summary>Price, contract and quote scales of each product, with its tick size.</summary>
    private Dictionary<string, (decimal? tickSize, decimal priceScale, decimal contractScale, decimal quoteScale)> _productIds =>
        _productsInfo.ToDictionary(p => p.Key, p => ((decimal?)GetSecurity(p.Key)?.TickSize, p.Value.Ep, p.Value.Er, p.Value.Ev));

    private string GetPortfolioId(string currency, bool isSpot) => GetPortfolioName(currency, !isSpot);

    private InstrumentScales GetScales(string symbol) => _productsInfo[symbol];

    /// <summary>
    /// Price and quantity scales of a symbol's trades and book: a contract's quantities come in contracts, as its
    /// orders and positions do; a spot pair's are scaled by its ratio scale.
    /// </summary>
    private (decimal, decimal) GetSecurityDecimals(string symbol) =>
        (_productsInfo[symbol].Ep, GetSecurity(symbol)?.Exchange == PhemexEnums.Exchanges.USDS ? _productsInfo[symbol].Er : 1m);

    /// <summary>The product's security, in the market ProcessProducts names for its type.</summary>
    private void FillSecurity(PhemexProductBase product, bool isNew, Security security, string exchange)
    {
        security.Exchange = exchange;
        SecurityInit(product, isNew, security);
    }

    /// <summary>
    /// The first portfolio of a security; a contract's is kept for it (OnGetPortfolios finds it so), a spot
    /// one is shared by the spot securities.
    /// </summary>
    private Portfolio InitPortfolio(Security security, bool useQuoteCurrency)
    {
        var portfolio = CreatePortfolio(security, useQuoteCurrency);
        if (security.Exchange != PhemexEnums.Exchanges.USDS)
            portfolio.Security ??= security;
        return portfolio;
    }

    private Portfolio ProcessPortfolio(string accountId, string name, Action<Portfolio> handler, out bool isNew)
    {
        isNew = !Portfolios.Any(p => p.AccountID == accountId);
        return ProcessPortfolio(accountId, name, handler);
    }

    /// <summary>Adds a trade made outside the base's handlers, to the order the exchange knows by its id.</summary>
    private void ProcessTrade(MyTrade trade) => ProcessMyTrade<MyTrade>(trade.Portfolio?.AccountID, trade.SecurityId, 0, trade.OrderId, trade.Id, trade, (made, t) =>
    {
        t.OrderDirection = made.OrderDirection;
        t.Price = made.Price;
        t.Volume = made.Volume;
        t.Time = made.Time;
        t.Commission = made.Commission;
        t.CommissionCurrency = made.CommissionCurrency;
    });

    /// <summary>
    /// Positions are made with the securities unless the temporary manager is on: a connector without an
    /// account (its demo mode, market data only) keeps no portfolios or positions.
    /// </summary>
    private PositionManagerMode TemporaryManager => new PositionManagerMode(IsDemo);

    private readonly record struct PositionManagerMode(bool Enabled);

    private Security CreateFakeSecurity() => new Security { Code = _currency, SecurityId = _currency, Exchange = PhemexEnums.Exchanges.USD };

    private void OnPortfolioReceived() => this.LogDebug("Portfolios received");

    private void OnPositionsReceived() => this.LogDebug("Positions received");

    private void LogSocketMessage(ObvenoWebSocket socket, string message, string data) => LogSocketDebug(socket, message, new object[] { data });

    #region Connection

    private void prepare_websocket()
    {
        _connectionError = null;
    }

    private async Task LoadProductsAsync()
    {
        var markets = await SendRequestAsync<RestResponse<PhemexMarkets>>(HttpMethod.Get, RestUrls.Markets, null, auth: false);
        if (markets == null || !markets.IsSuccessful())
            throw new InvalidOperationException($"Products not loaded: {markets?.Message}");

        await SwitchToConnectorThreadAsync();
        foreach (var currency in markets.Data.Currencies ?? Array.Empty<CurrencyInfo>())
            _currencyScales[currency.Currency] = (decimal)Math.Pow(10d, -currency.ValueScale);

        ProcessProducts(((IEnumerable<PhemexProductBase>)markets.Data.Products ?? Array.Empty<PhemexProductBase>())
            .Concat(markets.Data.PerpProducts ?? Array.Empty<PhemexProductBase>()));
    }

    private async Task RequestAccountDataAsync()
    {
        var wallets = await SendRequestAsync<RestResponse<PhemexWallet[]>>(HttpMethod.Get, RestUrls.Wallets, null);
        if (wallets == null || !wallets.IsSuccessful())
            throw new InvalidOperationException($"Wallets not loaded: {wallets?.Message}");

        await SwitchToConnectorThreadAsync();
        foreach (var wallet in wallets.Data ?? Array.Empty<PhemexWallet>())
        {
            ProcessSpotWallet(new WsSpotWallet
            {
                Currency = wallet.Currency,
                BalanceEv = (long)wallet.BalanceEv,
                LockedTradingBalanceEv = (long)wallet.LockedTradingBalanceEv,
                LockedWithdrawEv = (long)wallet.LockedWithdrawEv,
            });
        }
    }

    /// <summary>
    /// Opens the socket; the private one then logs in, and the task ends with the login's answer.
    /// </summary>
    private async Task ConnectWebsocketAsync(ObvenoWebSocket socket)
    {
        await ConnectSocket(socket);

        if (socket != _privateSocket)
            return;

        var login = new TaskCompletionSource<ObvenoWebSocket>(TaskCreationOptions.RunContinuationsAsynchronously);
        _loginAwaiters[socket] = login;
        SendAuth(socket);
        if (await Task.WhenAny(login.Task, Task.Delay(TimeSpan.FromSeconds(5))) != login.Task)
        {
            _loginAwaiters.TryRemove(socket, out _);
            throw new TimeoutException("No answer to the login");
        }

        _isLoggedIn = true;
    }

    private void HandleConnectionFailed(bool forbidden)
    {
        _connectionStatus = PhemexConnectionStatus.Offline;
        if (_connectionError != null)
            RaiseError(_connectionError);
        _connectionError = null;
        OnDisconnected(!forbidden);
    }

    private void OnDisconnect(bool reconnect)
    {
        StopSockets();
        OnDisconnected(reconnect);
    }

    private void OnPrivateSocketDisconnected(ObvenoWebSocket socket, ObvenoWebSocket.CloseEventArgs args)
    {
        if (_connectionStatus == PhemexConnectionStatus.Working)
            SetConnectionStatusAsync(true);
    }

    #endregion

    #region Requests

    /// <summary>
    /// Signs the request's path, its query, the expiry and its body with HMAC-SHA256 keyed by the secret.
    /// </summary>
    private string Sign(string url, string expiry, string content)
    {
        var parts = url.Split('?', 2);
        var message = "/" + parts[0].TrimStart('/') + (parts.Length > 1 ? parts[1] : string.Empty) + expiry + content;
        using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ApiSecret ?? string.Empty));
        return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(message))).ToLowerInvariant();
    }

    private Task<RestResponse<TradeAccountWallet[]>> GetTradeAccountWalletsAsync()
        => SendRequestAsync<RestResponse<TradeAccountWallet[]>>(HttpMethod.Get, RestUrls.Wallets, null);

    /// <summary>Pings the account's stream for a position's symbol; the task gives the request's id.</summary>
    private Task<int> PingAsync(string symbol)
    {
        var request = new WsRequest { Method = PhemexEnums.Methods.Server.Ping };
        SendRequest(request, _privateSocket);
        return Task.FromResult((int)request.Id);
    }

    /// <summary>
    /// Places a contract (inverse or perpetual) order under its ExtId as client order id; the account's stream
    /// then reports its states.
    /// </summary>
    protected override async Task OnRegisterOrderAsync(Order order)
    {
        var symbol = order.Security.SecurityId;
        var side = order.Direction == OrderDirections.Buy ? "Buy" : "Sell";
        var type = order.Type == OrderTypes.Market ? "Market" : "Limit";
        RestResponse<PhemexOrder> answer;
        switch (order.Security.Exchange)
        {
            case PhemexEnums.Exchanges.USD:
                var scales = _productsInfo[symbol];
                answer = await SendRequestAsync<RestResponse<PhemexOrder>>(HttpMethod.Post, RestUrls.PlaceFutureOrder, JsonConvert.SerializeObject(new PhemexPlaceContractOrderReq
                {
                    Symbol = symbol,
                    ClOrdID = order.ExtId.ToString(),
                    Side = side,
                    OrdType = type,
                    OrderQty = (long)order.QuantityToFill,
                    PriceEp = order.Type == OrderTypes.Market ? null : (long)(order.Price / scales.Ep),
                    TimeInForce = "GoodTillCancel",
                }));
                break;
            case PhemexEnums.Exchanges.Phemex:
                answer = await SendRequestAsync<RestResponse<PhemexOrder>>(HttpMethod.Post, RestUrls.PlaceHedgeFutureOrder, JsonConvert.SerializeObject(new PhemexPlaceHedgeOrderReq
                {
                    Symbol = symbol,
                    ClOrdID = order.ExtId.ToString(),
                    Side = side,
                    OrdType = type,
                    OrderQtyRq = order.QuantityToFill.ToString(CultureInfo.InvariantCulture),
                    PriceRp = order.Type == OrderTypes.Market ? null : order.Price.ToString(CultureInfo.InvariantCulture),
                    PosSide = "Merged",
                    TimeInForce = "GoodTillCancel",
                }));
                break;
            default:
                throw new NotSupportedException($"Orders of {order.Security.Exchange} are not supported");
        }

        if (answer == null || !answer.IsSuccessful())
            throw new InvalidOperationException(answer?.Message ?? "No answer");

        await SwitchToConnectorThreadAsync();
        ProcessOrder(order.Portfolio?.AccountID, order.Security.SecurityId, order.ExtId, (isNew, o) =>
        {
            o.Id = answer.Data.orderID;
            o.State = OrderStates.Active;
        });
    }

    protected override async Task OnCancelOrderAsync(Order order, long extId)
    {
        await CancelLimitOrder(order);
        await SwitchToConnectorThreadAsync();
        ProcessOrder(order.Portfolio?.AccountID, order.Security.SecurityId, extId, (isNew, o) => o.State = OrderStates.Done);
    }

    private async Task CancelRestRequest(string symbol, string orderId, string exchange)
    {
        var url = (exchange == PhemexEnums.Exchanges.USDS ? RestUrls.SpotOrders : RestUrls.CancelFutureOrders) + $"?symbol={symbol}&orderID={orderId}";
        var answer = await SendRequestAsync<RestResponse<PhemexOrder>>(HttpMethod.Delete, url, null);
        if (answer == null || !answer.IsSuccessful())
            throw new InvalidOperationException(answer?.Message ?? "No answer");
    }

    #endregion

    #region Pushes

    private void UpdateOrder(ContractOrder order) => SendOrderStatus(order);

    /// <summary>The hedged push's orders and fills; returns the ids of the orders it could not take.</summary>
    private List<string> UpdateOrders(WsHedgedContractPush push)
    {
        var failed = new List<string>();
        foreach (var order in push.OrdersP ?? Array.Empty<OrderP>())
        {
            try
            {
                ProcessHedgedOrder(order);
                if (order.ExecQty != "0")
                    ProcessHedgedTrade(order);
            }
            catch (Exception ex)
            {
                this.LogError($"Order {order.OrderID} not processed", ex);
                failed.Add(order.OrderID);
            }
        }

        return failed;
    }

    private async Task UpdatePositionsP(PositionP[] positions)
    {
        await SwitchToConnectorThreadAsync();
        foreach (var position in positions ?? Array.Empty<PositionP>())
        {
            ProcessHedgedPosition(position);
            ProcessPosition(position);
        }
    }

    private void UpdateAccounts(WsHedgedContractPush push) => ProcessPortfolioPush(new WsHedgedContractPush
    {
        AccountsP = push.AccountsP ?? Array.Empty<AccountP>(),
        OrdersP = Array.Empty<OrderP>(),
        PositionsP = Array.Empty<PositionP>(),
    });

    #endregion
}

/// <summary>Addresses of the exchange's REST API and streams.</summary>
internal sealed class PhemexApiConfig
{
    public string ApiUrl { get; set; } = "https://api.example/";
    public string TestnetApiUrl { get; set; } = "https://testnet-api.example/";
    public string PublicWsUrl { get; set; } = "wss://public.example/ws";
    public string PrivateWsUrl { get; set; } = "wss://private.example/ws";
    public string TestnetPublicWsUrl { get; set; } = "wss://testnet.example/ws";
    public string TestnetPrivateWsUrl { get; set; } = "wss://testnet.example/ws";
}
