/*
 * Connects the trading core to the Phemex exchange: it opens public and private websockets, sends
 * signed REST requests under rate limits, and works out order costs, maximum volumes and currency
 * conversions from market prices and fee rates. Socket startup hands back a pending task that is
 * stored per socket in a shared map. Shutdown stops every socket and blocks until all of them have
 * closed or been replaced. Portfolios are chosen per exchange: one shared, security-less portfolio
 * for USDS, and per-security portfolios for USD and Phemex.
 */
using System.Collections.Concurrent;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;
using BRARIVIA.Phemex.Common;
using BRARIVIA.Phemex.RestMessages;
using BRARIVIA.Phemex.WsMessages;
using BRARIVIA.Phemex.WsMessages.Pushes;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Network;
using Connector = OBVENO.DataFeedsCore.AsyncConnector<string, string>;
using static Utils.Common.Logging.LoggerHelper;
using OWS = BRARIVIA.Okx.PhemexPublicWebsocket;

namespace BRARIVIA.Phemex;

/// <summary>
/// Коннектор к бирже Phemex
/// </summary>
public partial class PhemexConnector : Connector
{
    private readonly BaseLoggerSource _logger = new BaseLoggerSource();
    private readonly DomBuilder _domBuilder = new DomBuilder();
    private readonly Dictionary<string, InstrumentScales> _productsInfo = new Dictionary<string, InstrumentScales>();
    private readonly Dictionary<string, bool> _amendEnabled = new Dictionary<string, bool>();
    private readonly PhemexSecurityTradingOptions _securityTradingOptions = new PhemexSecurityTradingOptions();
    private PhemexConnectionStatus _connectionStatus = PhemexConnectionStatus.Offline;
    private Dictionary<string, decimal> _openedPnL;
    private Exception _conversionException;
    /// <summary>
    /// The two private HTTP limiters allow 200 GET and 500 POST bursts per minute; the websocket
    /// limiter allows 20 bursts with its default window.
    /// </summary>
    readonly RateLimiter _httpPrivateGetLimiter = new RateLimiter(maxBursts: 200, time: TimeSpan.FromMinutes(1));
    readonly RateLimiter _httpPrivatePostLimiter = new RateLimiter(maxBursts: 500, time: TimeSpan.FromMinutes(1));
    readonly RateLimiter _wsPrivateLimiter = new RateLimiter(maxBursts: 20);
    private readonly PhemexJsonConverter _jsonConverter = new PhemexJsonConverter();
    /// <summary>
    /// Holds a pending completion for each socket that is being started, so that a socket event can
    /// later finish the task that ConnectSocket returned.
    /// </summary>
    private readonly ConcurrentDictionary<ObvenoWebSocket, TaskCompletionSource<ObvenoWebSocket>> _socketConnections = new ConcurrentDictionary<ObvenoWebSocket, TaskCompletionSource<ObvenoWebSocket>>();
    private readonly SyncList<OWS> _publicSockets = new SyncList<OWS>();
    private ObvenoWebSocket _privateSocket;
    private HttpClient _httpClient;
    private string _accountId;
    private string _userId;
    private bool _isLoggedIn;
    private string _currency;
    /// <summary>
    /// These fee rates feed into both the maximum-volume and the order-cost calculations: the taker
    /// rate for Market and Stop orders, the maker rate for every other order type.
    /// </summary>
    private static readonly decimal _makerFee = 0.0001m;
    private static readonly decimal _takerFee = 0.0006m;
    readonly bool _isSupportedServerOCO;
    readonly bool _isSupportedRussianMarket;
    readonly bool _isSupportedAmericanFutures;
    readonly bool _isSupportedAmazingStocks;

    public PhemexConnector()
    {
        _privateSocket = new ObvenoWebSocket(_logger);
        _privateSocket.Connected += OnWebSocketConnected;
        _privateSocket.Message += OnPrivateWebSocketMessage;
        _privateSocket.Error += PriceSocketOnErrorReceived;
        _privateSocket.Disconnected += OnPrivateSocketDisconnected;
        _wsPrivateLimiter.Throttle += OnRateLimiterDelay;
        _httpPrivateGetLimiter.Throttle += OnRateLimiterDelay;
        // POST throttling goes to DownloadRestrictions, while GET and websocket throttling both go
        // to OnRateLimiterDelay.
        _httpPrivatePostLimiter.Throttle += DownloadRestrictions;
        HeartbeatTimeout = TimeSpan.FromSeconds(5);
    }

    bool IsDemo
    {
        // Demo mode applies when no API key is set or the key equals a fixed value; it turns off
        // private pings and decides whether market-data subscriptions are sent.
        get => ApiKey == "<unreadable>" || ApiKey == null;
    }

    public override bool IsSupportedServerOCO => this._isSupportedServerOCO;

    /// <summary>
    /// Поддерживает ли стоп-ордера
    /// </summary>
    public override bool IsSupportedStopOrders => true;

    /// <summary>
    /// Поддержка торговых функций
    /// </summary>
    public override bool IsSupportedTradingFunctions => true;

    public override bool IsSupportedRussianMarket => this._isSupportedRussianMarket;
    public override bool IsSupportedAmericanFutures => this._isSupportedAmericanFutures;
    public override bool IsSupportedAmericanStocks => this._isSupportedAmazingStocks;

    public override bool IsSupportedCrypto => true;
    /// <summary>
    /// Поддержка расчета максимальной покупаемой позиции
    /// </summary>
    public override bool IsSupportedMaxOrderCalculation => true;

    private Task<ObvenoWebSocket> ConnectSocket(ObvenoWebSocket socket)
    {
        var completion = new TaskCompletionSource<ObvenoWebSocket>();
        try
        {
            // The socket is registered before StartClient, so a connect event that fires at once
            // can already find its completion here.
            _socketConnections.TryAdd(socket, completion);

            string url;
            // Public sockets use the public URL and all other sockets use the private one, each
            // switched to its testnet variant when UseTestnet is set.
            if (socket is OWS)
            {
                url = UseTestnet ? _config.TestnetPublicWsUrl : _config.PublicWsUrl;
            }
            else
            {
                url = UseTestnet ? _config.TestnetPrivateWsUrl : _config.PrivateWsUrl;
            }

            socket.StartClient(url, null);
            return completion.Task;
        }
        catch (Exception ex)
        {
            LogError(this, "Failed to start websocket", ex, true);
            // On a startup failure the error is passed on through the returned task instead of
            // being thrown, so callers see it when they await.
            completion.SetException(ex);
        }

        return completion.Task;
    }

    private (decimal priceDeltas, decimal lotSizeDeltas) GetTicks(string securityCode)
    {
        // Throws when the code matches no known security.
        var security = Securities.FirstOrDefault(s => s.Code == securityCode)
            ?? throw new ArgumentNullException("Security not found: " + securityCode);

        // For the Phemex exchange the price step is 1; otherwise it is 10^-PriceScale, so a
        // PriceScale of 4 gives 0.0001. For crypto the lot step is 10^-RatioScale, and for
        // everything else it is 1.
        var priceDeltas = security.Exchange == PhemexEnums.Exchanges.Phemex
            ? decimal.One
            : (decimal)Math.Pow(10, -((PhemexProductBase)security.Parent).PriceScale);

        var product = (PhemexProductBase)security.Parent;
        var lotSizeDeltas = security.Type == SecType.Crypto
            ? (decimal)Math.Pow(10, -product.RatioScale)
            : decimal.One;

        return (priceDeltas, lotSizeDeltas);
    }

    private void StopSockets()
    {
        foreach (var publicSocket in _publicSockets)
        {
            publicSocket.Stop(false);
        }

        this._privateSocket.Stop();

        var waitTries = 0;
        // Polls once a second and blocks the calling thread until every socket has stopped
        // connecting or being connected.
        while (_publicSockets.Any(socket => socket.IsConnected || socket.IsConnecting) || this._privateSocket.IsConnected || this._privateSocket.IsConnecting)
        {
            Task.Delay(1000).Wait();
            waitTries++;
            // I saw situations where the socket didn't close for a very long time...
            if (waitTries >= 10)
            {
                for (int i = 0; i < _publicSockets.Count; i++)
                {
                    _publicSockets[i].Dispose();
                    _publicSockets[i] = new OWS(_logger, 100);
                    _publicSockets[i].Connected += OnWebSocketConnected;
                    _publicSockets[i].Message += OnPrivateWebSocketMessage;
                    _publicSockets[i].Disconnected += PriceSocketOnStateChanged;
                    _publicSockets[i].Error += PriceSocketOnErrorReceived;
                }

                _privateSocket.Dispose();
                // The replacement private socket gets the same event handlers as the original.
                _privateSocket = new ObvenoWebSocket(_logger);
                _privateSocket.Connected += OnWebSocketConnected;
                _privateSocket.Message += OnPrivateWebSocketMessage;
                _privateSocket.Error += PriceSocketOnErrorReceived;
                _privateSocket.Disconnected += OnPrivateSocketDisconnected;
            }
        }
    }

    private string GetPortfolioName(string name, bool isContract)
    {
        // For example, PortfolioName "Main", name "BTC" and a contract give "Main_BTC-C"; an empty
        // PortfolioName with a spot name gives "BTC-S".
        var prefix = string.IsNullOrEmpty(PortfolioName) ? string.Empty : PortfolioName + "_";
        var suffix = isContract ? "-C" : "-S";
        return prefix + name + suffix;
    }

    private HashSet<string> GetSymbols(WsHedgedContractPush push)
    {
        // Collects the non-empty symbols from both orders and positions; the HashSet merges a
        // symbol that appears in both lists.
        var orderSymbols = push.OrdersP
            .Where(o => !string.IsNullOrEmpty(o.Symbol))
            .Select(o => o.Symbol);
        var positionSymbols = push.PositionsP
            .Where(p => !string.IsNullOrEmpty(p.Symbol))
            .Select(p => p.Symbol);

        var symbols = new HashSet<string>(orderSymbols);
        symbols.AddRange(positionSymbols);
        return symbols;
    }

    protected override ISecurityTradingOptions OnGetSecurityTradingOptions(Security security)
    {
        // Every security shares this single options instance.
        return this._securityTradingOptions;
    }

    protected override ISecurityPositionManager CreatePositionManager(Position position)
    {
        var pm = new PhemexPositionManager(this, position);
        pm.CalculateOpenedPnL = true;
        return pm;
    }

    protected override void OnSendHeartbeat()
    {
        // The same ping, with request id 9999, goes to every public socket. The private socket
        // gets it only outside demo mode.
        var ping = new WsRequest(id: 9999)
        {
            Method = PhemexEnums.Methods.Server.Ping,
        };
        OWS publicSocket = default;
        foreach (var socket in _publicSockets)
        {
            publicSocket = socket;
            this.SendRequest(ping, publicSocket);
        }

        if (!this.IsDemo)
        {
            this.SendRequest(ping, _privateSocket);
        }
    }
    /// <summary>
    /// Перевод одной валюты в другую.
    /// </summary>
    /// <param name="security">Security, по которому происходит конвертация</param>
    /// <param name="currencyFrom">Валюта перевода из (входящий перевод)</param>
    /// <param name="currencyTo">Валюта перевода в (исходящий перевод)</param>
    /// <param name="volume">Величина на вход</param>
    /// <param name="limitPrice">Текущая цена</param>
    /// <returns>Возвращает сконвертированную Volume</returns>
    protected override decimal OnConvertCurrency(Security security, string currencyFrom, string currencyTo, decimal volume,
        decimal? limitPrice = null)
    {
        // This is a hack for convertation results display in quote currency:
        // we request cost calculation in order to see results in currency opposite to our real trade currency
        if (security.Exchange == PhemexEnums.Exchanges.USD
        && !security.QuoteCurrency?.Contains(PhemexEnums.Exchanges.USDT) == true)
            return base.OnConvertCurrency(security, currencyTo, currencyFrom, volume, limitPrice);

        // Falls back from the limit price to the market price and then to 0. With a 0 price the
        // division branch fails on decimal division by zero.
        var price = limitPrice ?? security.GetMarketPrice() ?? 0;

        if (currencyFrom == security.BaseCurrency) // CalcOrderCost
        {
            // Base to quote: volume 2 at price 30000.5 with TickCost 0.01 gives 60001.00, which
            // normalizes to 60001. Any other source currency is divided by the price instead.
            return (volume * price).RoundDown(security.TickCost).Normalize();
        }

        return (volume / price).RoundDown(security.TickCost).Normalize();
    }

    protected override decimal? OnCalcMaxOrderVolume(OrderTypes orderType,
        Position position,
        OrderDirections direction,
        decimal? limitPrice = null)
    {
        var security = position.Security;
        var price = limitPrice ?? position.Security.GetMarketPrice() ?? 0;


        if (security.Exchange == PhemexEnums.Exchanges.USDS)
        {
            if (direction == OrderDirections.Sell)
            {
                // A sell is sized from the balance of the shared security-less portfolio, which is
                // created if none exists. An available balance of 10.37 with LotSize 0.1 truncates
                // to 103 lots, so 10.3.
                var available = (Portfolios.FirstOrDefault(p => p.Security == null)
                           ?? CreatePortfolio(security, false))
                           .BalanceAvailable;

                return Math.Truncate((available ?? 0) / security.LotSize) * security.LotSize;
            }

            var volume = position.Portfolio.BalanceAvailable;
            // A buy converts the balance to units at the price: 1000 / 250 = 4, and with LotSize
            // 0.5 that is 8 lots, so 4.
            return Math.Truncate((volume ?? 0) / price / security.LotSize) * security.LotSize;
        }

        decimal valuePerLot;
        // USD contracts whose quote currency lacks USDT are priced inversely at 1/price. A null
        // quote currency falls to the else branch here through `?? true`.
        if (security.Exchange == PhemexEnums.Exchanges.USD
            && !(security.QuoteCurrency?.Contains(PhemexEnums.Exchanges.USDT) ?? true))
        {
            valuePerLot = 1 / price;
        }
        else
        {
            valuePerLot = security.Parent is PhemexProduct rawContract
                ? price * rawContract.ContractSize
                : price;
        }

        var lotStep = security.Parent is PhemexPerpProduct perpContract
            ? PhemexExtensions.StrToDecimal(perpContract.QtyStepSize)
            : decimal.One;

        // The budget is leverage times available balance; if either the risk or the balance is
        // null, the budget becomes 1.
        var fees = position.Risk?.Leverage * position.Portfolio.BalanceAvailable ?? decimal.One;
        var feeRate = orderType is OrderTypes.Market or OrderTypes.Stop ? _takerFee : _makerFee;

        // Leverage 10 and balance 100 give 1000. At price 20000 with ContractSize 0.001,
        // valuePerLot is 20, and the maker fee makes it 20.002. 1000 / 20.002 = 49.995, which
        // floors to 49 with lotStep 1.
        return Math.Floor(fees / (valuePerLot + valuePerLot * feeRate) / lotStep) * lotStep;
    }

    protected override decimal? OnCalcOrderCost(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice, decimal volume, out object detailing, bool giveDetailing = false)
    {
        // No detailing is ever produced, even when giveDetailing is true.
        detailing = default;
        var price = limitPrice ?? position.Security.GetMarketPrice() ?? 0;
        var attachingTradesFee = (orderType == OrderTypes.Market || orderType == OrderTypes.Stop ? _takerFee : _makerFee);
        var feePrice = price * volume * attachingTradesFee;
        // Notional plus fee: price 100 and volume 2 on a market order give 200 + 0.12 = 200.12.
        return price * volume + feePrice;
    }

    protected override void OnDisconnect()
    {
        // The status stays at Disconnecting while StopSockets blocks, and becomes Offline only
        // after the base disconnect notification.
        this._connectionStatus = PhemexConnectionStatus.Disconnecting;
        StopSockets();
        base.OnDisconnected(false);
        this._connectionStatus = PhemexConnectionStatus.Offline;
    }

    protected override void OnSearchSecurities(string securityId)
    {
        // Searches by code alone, with the security type left at its default.
        this.OnSearchSecurities(new SecurityFilter
        {
            Code = securityId,
            Type = default
        });
    }

    protected override Task OnSearchSecuritiesAsync(SecurityFilter filter)
    {
        // Matches only already-loaded securities, against their name, local name and ISIN; the
        // result is raised synchronously.
        var items = this.Securities.Filter(filter, checkName: true, checkLocalName: true, checkIsin: true).CastToArray();

        var error = items.Length == 0 ? new Exception($"No securities found for expression: {filter.Code}") : null;

        this.RaiseSearchSecuritiesResult(filter, error, items);

        return Task.CompletedTask;
    }

    protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
    {
        // USDS securities trade from the shared security-less portfolios. USD and Phemex
        // securities use portfolios bound to that exact security. Any other exchange falls back to
        // the base behavior.
        switch (security.Exchange)
        {
            case PhemexEnums.Exchanges.USDS:
                return Portfolios.Where(p => p.Security == null);
            case PhemexEnums.Exchanges.USD or PhemexEnums.Exchanges.Phemex:
                return Portfolios.Where(p => p.Security == security);
        }

        return base.OnGetPortfolios(security);
    }

    protected override Task OnSubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
    {
        // The subscription request is sent only in demo mode; with a key set, this returns without
        // subscribing.
        if (!IsDemo)
            return Task.CompletedTask;

        // The send is not awaited, so the completed task says nothing about whether the
        // subscription succeeded.
        this.SendWsSubscribeAsync(security, subscriptionTypes, true);

        return Task.CompletedTask;
    }

    protected override Task OnUnsubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
    {
        if (!IsDemo)
            return Task.CompletedTask;

        this.SendWsSubscribeAsync(security, subscriptionTypes, false);

        return Task.CompletedTask;
    }

    HttpRequestMessage CreateRequest(HttpMethod method, string url, string? content)
    {
        var request = new HttpRequestMessage(method, url);

        // The expiry is one minute ahead as a Unix timestamp, and the same string goes into both
        // the signature and its header; a mismatch between them would invalidate the signature.
        var expiry = DateTime.UtcNow.AddMinutes(1).ToUnixTimestamp().ToString();

        var sign = this.Sign(url, expiry, content);

        request.Headers.Add(PhemexEnums.ApiKey, this.ApiKey);
        request.Headers.Add(PhemexEnums.Expiry, expiry);
        request.Headers.Add(PhemexEnums.Signature, sign);
        request.Headers.Add(PhemexEnums.AccessHeader, PhemexEnums.ReadWrite);
        return request;
    }
}
