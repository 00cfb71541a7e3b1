/*
 * Connects the trading platform to the Spot, Margin and Futures APIs and turns their REST replies
 * and websocket streams into platform securities, market depth, ticks, portfolios, positions,
 * orders and trades. OnConnect builds a CommandDispatcher and a WebSocketManager for the enabled
 * API types. Socket events, command replies and local search requests are all wrapped as
 * BaseResponse objects and passed to Enqueue, and OnProcess dispatches each one by its
 * ChannelType. Shared state includes the leverage brackets per symbol, the open-interest map, the
 * depth merger and two connection-state flags. The class also calculates margin, liquidation price
 * and order cost for futures risk, and it reports liquidation and rebate data.
 */
namespace BRARIVIA.Binance;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Rebate;

using Common;

using BRARIVIA.Localization;

using Rest.Commands;
using Rest.Common;

using SystemMessages;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

using WebSocket;
using WebSocket.Model;

using OrderTypes = OBVENO.DataFeedsCore.OrderTypes;

public partial class BinanceConnector : BaseConnector<BaseResponse, string, string>, ILiquidationFeed, IRebateProvider
{
    /// <summary>
    /// One settings entry per API type. The Account string of each entry is also used as the
    /// portfolio name and account ID, so GetPortfolioName and GetApiType(Portfolio) depend on the
    /// Account values being distinct.
    /// </summary>
    private readonly Dictionary<ApiTypes, BinanceApiSettings> _apiSettings;
    private MarginTradingModes _marginMode;
    private bool _useIsolatedMargin;
    private int _leverageLimit;

    /// <summary>
    /// Backing delegate for NewLiquidations. It is only replaced through
    /// Interlocked.CompareExchange in the event accessors and is read once into a local before it
    /// is invoked.
    /// </summary>
    private Action<IEnumerable<Order>>? _liquidation;

    /// <summary>
    /// Filled from the futures and spot "if new user" replies. GetRebateInfo prefers the spot value
    /// when both are present.
    /// </summary>
    private BinanceRebateInfo? _rebateInfoFutures;
    private BinanceRebateInfo? _rebateInfoSpot;

    /// <summary>
    /// These three are created in OnConnect and set back to null (dispatcher and socket manager) by
    /// OnDisconnectingConnector. Any method that uses them between those points would hit a null
    /// reference.
    /// </summary>
    private RateLimitManager _rateLimitManager;
    private CommandDispatcher _commandDispatcher;
    private WebSocketManager _webSocketManager;

    /// <summary>
    /// True from OnConnect until the first stream-message channel reports a connection. While it is
    /// true, a Common command error tears the connector down through RaiseConnecting.
    /// </summary>
    private bool _receiveProcessorOpenCorrectState;
    /// <summary>
    /// Set by OnDisconnect. Together with the flag above it decides the value passed to
    /// OnDisconnected in OnDisconnectingConnector.
    /// </summary>
    private bool _receiveProcessorClosedCorrectly;

    /// <summary>
    /// Keeps depth state per instrument. Snapshots and deltas are merged by update ID, and the
    /// state is reset when a depth channel closes.
    /// </summary>
    private readonly MarketDepthMerger _marketDepthMerger;
    /// <summary>
    /// Leverage brackets per exchange symbol, taken from FuturesLeverageBracketsResponse.
    /// TryGetBracket scans each list in the order it was received.
    /// </summary>
    private readonly Dictionary<string, List<BracketData>> _bracketData;
    private readonly BinanceFuturesSecurityTradingOptions _futuresSecurityTradingOptions;
    private readonly BinanceSpotSecurityTradingOptions _spotSecurityTradingOptions;
    private HashSet<Security> _subscribedSecurities;
    /// <summary>
    /// Trades with a TradeTime after this date map the buyer-is-maker flag to Sell. Earlier trades
    /// use the reverse mapping; see ProcessTradeData.
    /// </summary>
    private readonly DateTime _launchDate = new(2018, 8, 20);

    /// <summary>
    /// Sets defaults: batches of 100 symbols per stream channel, depth limit 100, a stop-limit safe
    /// spread of 10 ticks and a one-minute open-interest poll. Only the Futures API starts enabled.
    /// </summary>
    public BinanceConnector()
    {
        _marketDepthMerger = new MarketDepthMerger();
        _bracketData = new Dictionary<string, List<BracketData>>();
        _hashPriceCollection = new SyncDictionary<string, decimal?>();
        _futuresSecurityTradingOptions = new BinanceFuturesSecurityTradingOptions();
        _spotSecurityTradingOptions = new BinanceSpotSecurityTradingOptions();
        _marketDataBatchSize = 100;
        _marketDepthLimit = MarketDepthLimits.Limit100;
        _safeSpread = 10;
        _openInterestPollInterval = TimeSpan.FromMinutes(1);
        _subscribedSecurities = new HashSet<Security>();

        LoggerName = "Binance";

        // Replaces two entries of the inherited reconnection schedule, so the first retry waits 5
        // seconds and the sixth waits 15. The other entries keep their base values.
        ReconnectionTimer.Periods[0] = TimeSpan.FromSeconds(5);
        ReconnectionTimer.Periods[5] = TimeSpan.FromSeconds(15);

        _apiSettings = new Dictionary<ApiTypes, BinanceApiSettings>
        {
            {
                ApiTypes.Spot,
                new BinanceApiSettings
                {
                    IsEnabled            = false,
                    Account              = "Binance",
                    BaseRestAddress      = "https://api.binance.com",
                    BaseWebsocketAddress = "wss://stream.binance.com:9443",
                    CombinedWebsocketAddress = "wss://stream.binance.com:9443/stream"
                }
            },
            {
                ApiTypes.Margin,
                new BinanceApiSettings
                {
                    IsEnabled            = false,
                    Account              = "MARGIN",
                    BaseRestAddress      = "https://api.binance.com",
                    BaseWebsocketAddress = "wss://stream.binance.com:9443",
                    CombinedWebsocketAddress = "wss://stream.binance.com:9443/stream"
                }
            },
            {
                ApiTypes.Futures,
                new BinanceApiSettings
                {
                    IsEnabled            = true,
                    Account              = "FUTURES",
                    BaseRestAddress      = "https://fapi.binance.com",
                    BaseWebsocketAddress = "wss://fstream.binance.com/ws",
                    CombinedWebsocketAddress = "wss://fstream.binance.com/stream"
                }
            }
        };
    }

    #region Properties

    public override bool IsSupportedServerOCO => false;

    public override bool IsSupportedStopOrders => true;

    public override bool IsSupportedTradingFunctions => true;

    public override bool IsSupportedRussianMarket => false;

    public override bool IsSupportedAmericanFutures => false;

    public override bool IsSupportedAmericanStocks => false;

    public override bool IsSupportedCrypto => true;

    public override bool IsSupportedMaxOrderCalculation => true;

    /// <summary>
    /// These three properties return the live settings objects from _apiSettings rather than
    /// copies. Edits such as setting Key, Secret or IsEnabled take effect at the next OnConnect.
    /// </summary>
    public BinanceApiSettings SpotApiSettings => _apiSettings[ApiTypes.Spot];

    public BinanceApiSettings MarginApiSettings => _apiSettings[ApiTypes.Margin];

    public BinanceApiSettings FuturesApiSettings => _apiSettings[ApiTypes.Futures];

    /// <summary>
    /// Leverage step and default ceiling. GetLeverageRange uses _maxLeverage only when
    /// LeverageLimit is zero or negative.
    /// </summary>
    private static readonly decimal _marginStep = 1;
    private static readonly decimal _maxLeverage = 125;

    private int _marketDataBatchSize;

    /// <summary>
    /// Number of securities put into one StreamSubscription channel by the multi-security
    /// OnSubscribeMarketData. For example, 250 securities on one exchange with the default 100 give
    /// channels of 100, 100 and 50.
    /// </summary>
    public int MarketDataBatchSize
    {
        get => _marketDataBatchSize;
        set => _marketDataBatchSize = value;
    }

    private MarketDepthLimits _marketDepthLimit;

    public MarketDepthLimits MarketDepthLimit
    {
        get => _marketDepthLimit;
        set => _marketDepthLimit = value;
    }

    private int _safeSpread;

    /// <summary>
    /// Distance in ticks between the trigger price and the limit price when a spot Stop order is
    /// sent as a stop-loss-limit order in ApplyOrderData.
    /// </summary>
    public int SafeSpreadForStopLimit
    {
        get => _safeSpread;
        set => _safeSpread = value;
    }

    public MarginTradingModes MarginMode
    {
        get => _marginMode;
        set => _marginMode = value;
    }

    public bool UseIsolatedMargin
    {
        get => _useIsolatedMargin;
        set => _useIsolatedMargin = value;
    }

    /// <summary>
    /// Upper bound for leverage reported in the default risk info. Zero or less means the built-in
    /// ceiling of 125 is used.
    /// </summary>
    public int LeverageLimit
    {
        get => _leverageLimit;
        set => _leverageLimit = value;
    }

    private TimeSpan _openInterestPollInterval;

    public TimeSpan OpenInterestPollInterval
    {
        get => _openInterestPollInterval;
        set => _openInterestPollInterval = value;
    }

    #endregion

    /// <summary>
    /// Only crypto-futures positions get CalculateOpenedPnL enabled. Spot positions keep the
    /// manager's default.
    /// </summary>
    protected override ISecurityPositionManager CreatePositionManager(Position position)
    {
        var p = new SecurityPositionManager(this, position);

        if (position.Security.Type == SecType.CryptoFutures)
        {
            p.CalculateOpenedPnL = true;
        }

        return p;
    }

    private string GetPortfolioName(ApiTypes apiType) => _apiSettings[apiType].Account;

    /// <summary>
    /// Matches the portfolio's AccountID against each settings Account, ignoring culture. If
    /// nothing matches, FirstOrDefault yields a default pair, so the result is the default ApiTypes
    /// value rather than an error.
    /// </summary>
    private ApiTypes GetApiType(Portfolio portfolio) =>
        _apiSettings
            .FirstOrDefault(x => x.Value.Account.CompareInvariant(portfolio.AccountID))
            .Key;

    /// <summary>
    /// Returns (step, ceiling). With LeverageLimit 20 this gives (1, 20); with 0 it gives (1, 125).
    /// </summary>
    private (decimal, decimal) GetLeverageRange()
    {
        var maxLeverage = LeverageLimit > 0 ? LeverageLimit : _maxLeverage;

        return (_marginStep, maxLeverage);
    }

    /// <summary>
    /// Used when a position has no Risk yet. It builds BinanceRiskInfo with the leverage range and
    /// the sections that SectionsHelper derives from the same step.
    /// </summary>
    private RiskInfo GetDefaultRiskInfo()
    {
        var (min, max) = GetLeverageRange();

        return new BinanceRiskInfo
        {
            LeverageIncrement = _marginStep,
            LeverageRange     = (min, max),
            LeverageSections  = SectionsHelper.GetSections(min, max, _marginStep, null)
        };
    }

    /// <summary>
    /// Picks the first bracket whose NotionalCap is strictly above the position's notional, so the
    /// brackets must be stored in rising cap order. For example, caps of 50000 and 250000 with a
    /// notional of 60000 select the second bracket. The method returns false for a null position,
    /// an unknown symbol, or a notional at or above every cap.
    /// </summary>
    private bool TryGetBracket(Position position, out BracketData? data)
    {
        data = null;

        if (position == null)
            return false;

        if (!_bracketData.TryGetValue(position.Security.Code, out var brackets))
        {
            return false;
        }

        data = brackets.FirstOrDefault(e => e.NotionalCap > position.GetNotionalValue());

        return data != null;
    }

    /// <summary>
    /// Any exchange string other than the futures constant maps to Spot. Margin is never returned
    /// here, so market-data subscriptions for crypto always go to the spot endpoints.
    /// </summary>
    private static ApiTypes GetApiType(string exchange) =>
        exchange.CompareInvariant(BinanceExchange.Futures)
            ? ApiTypes.Futures
            : ApiTypes.Spot;

    private static string GetExchangeValue(ApiTypes apiTypes) =>
        apiTypes == ApiTypes.Futures ? BinanceExchange.Futures : BinanceExchange.Spot;

    /// <summary>
    /// Builds the platform instrument key used by every Process* call: the exchange symbol, the
    /// separator constant and the exchange value. The spot and futures versions of the same symbol
    /// therefore stay distinct.
    /// </summary>
    private static string GetInstrument(string code, ApiTypes apiTypes) =>
        code + BinanceTextConstants.BinaryCodeSeparator + GetExchangeValue(apiTypes);

    /// <summary>
    /// Selects the trading-options object by the security's exchange. Any exchange other than spot
    /// or futures throws ArgumentOutOfRangeException.
    /// </summary>
    protected override ISecurityTradingOptions OnGetSecurityTradingOptions(Security security)
    {
        var spot = security.Exchange switch
        {
            BinanceExchange.Futures => (ISecurityTradingOptions)_futuresSecurityTradingOptions,
            BinanceExchange.Spot => _spotSecurityTradingOptions,
            _ => throw new ArgumentOutOfRangeException(security.Exchange)
        };

        return spot;
    }

    /// <summary>
    /// Raised when a liquidation order is received
    /// </summary>
    public event Action<IEnumerable<Order>> NewLiquidations
    {
        // Lock-free subscribe: it combines the handler into the current delegate and retries the
        // compare-exchange until no other thread has changed _liquidation in between.
        add
        {
            var currentSome = _liquidation;
            Action<IEnumerable<Order>>? prevSome;
            do
            {
                prevSome = currentSome;
                var newlySome = (Action<IEnumerable<Order>>?)Delegate.Combine(prevSome, value);
                currentSome = Interlocked.CompareExchange(ref _liquidation, newlySome, prevSome);
            } while (!ReferenceEquals(currentSome, prevSome));
        }
        // Same retry loop as add, but with Delegate.Remove. Removing a handler that is not
        // subscribed leaves the delegate unchanged.
        remove
        {
            var currentSome = _liquidation;
            Action<IEnumerable<Order>>? prevSome;
            do
            {
                prevSome = currentSome;
                var newlySome = (Action<IEnumerable<Order>>?)Delegate.Remove(prevSome, value);
                currentSome = Interlocked.CompareExchange(ref _liquidation, newlySome, prevSome);
            } while (!ReferenceEquals(currentSome, prevSome));
        }
    }

    /// <summary>
    /// Always subscribes on the Futures API. A null securities argument leaves Symbols null, which
    /// the unsubscribe matcher treats as the all-symbols channel. Codes are lower-cased to match
    /// the stream symbol format.
    /// </summary>
    public void SubscribeToLiquidationData(
        IEnumerable<Security>? securities = null)
    {
        const ApiTypes apiType = ApiTypes.Futures;

        var channel = new LiquidationMessage();
        channel.SetApiType(apiType);
        channel.Symbols = securities?.Select(s => s.Code.ToLowerInvariant()).ToArray();

        Common.Extensions.SetChannelEndPoint(channel, _apiSettings[apiType]);

        _webSocketManager.Subscribe(channel);
    }

    public void UnsubscribeFromLiquidationData(
        IEnumerable<Security>? securities = null)
    {
        // Finds the first liquidation channel that matches the request. Null matches only a
        // channel with null Symbols. Otherwise every requested code must be in the channel's
        // symbols, and the channel may hold more symbols. For example, asking to remove [a]
        // matches a channel for [a, b], and the whole channel is unsubscribed.
        var channel = _webSocketManager.GetChannels().OfType<LiquidationMessage>()
                                       .FirstOrDefault(x =>
                                       {
                                           if (securities == null && x.Symbols == null)
                                               return true;

                                           if (securities == null || x.Symbols == null)
                                               return false;

                                           var symbols = new HashSet<string>(x.Symbols);

                                           return securities.All(y => symbols.Contains(y.Code.ToLowerInvariant()));
                                       });
        if (channel == null)
        {
            this.LogWarn("Unsubscribe from liquidations failed! Channel not found by securities");

            return;
        }

        _webSocketManager.Unsubscribe(channel);
    }

    /// <summary>
    /// Reads the delegate once so that a concurrent unsubscribe cannot null it between the check
    /// and the call. Each liquidation event is raised as a one-item sequence.
    /// </summary>
    private void OnNewLiquidations(LiquidationData item)
    {
        var ch = _liquidation;

        ch?.Invoke(ToObvenoOrder(item).Yield());
    }

    /// <summary>
    /// Maps a liquidation event to a platform Order marked IsClosePosition. The security is looked
    /// up by symbol plus the futures postfix. Unfilled is the original quantity minus the
    /// accumulated filled quantity; for example, 5 ordered with 2 filled gives 3.
    /// </summary>
    private Order ToObvenoOrder(LiquidationData data)
    {
        var d = data.Data;

        var order = new Order
        {
            Security = GetSecurity($"{d.Symbol}{BinanceExchange.SymbolPostfix}"),
            Direction = d.Side.ToOrderDirection(),
            Price = d.Price,
            IsClosePosition = true,
            Type = d.Type.ToOrderType(),
            TimeInForce = d.TimeInForce.ToObvenoTimeInForce(),
            State = d.OrderStatus.ToOrderState(),
            Time = d.OrderTradeTime,
            Unfilled = d.OriginalQuantity - d.OrderFilledAccumulatedQuantity,
            QuantityToFill = d.OriginalQuantity,
        };

        return order;
    }

    /// <summary>
    /// Uses a new REST client with the caller's key and secret instead of the connector's
    /// dispatcher, so it works without a connection. A server-time request is awaited before the
    /// rebate command. An ErrorResponse becomes an InvalidOperationException that carries the
    /// exchange message and code, and any other reply type throws ArgumentOutOfRangeException.
    /// </summary>
    public async Task<GetRebateOverviewData> GetRebateOverview(string apiKey, string secret, int type)
    {
        const ApiTypes apiTypes = ApiTypes.Futures;

        var client = new BinanceRestClient(ResourceStrings.GetString(-1823750710), apiKey, secret)
        {
            LoggingLevel = LoggingLevel.Debug
        };

        await client.SendCommand(new GetServerTime(), apiTypes);

        var cmd = new GetRebateOverviewCommand
        {
            Type = type
        };

        var response = await client.SendCommand(cmd, apiTypes);

        var result = response switch
        {
            GetRebateOverviewResponse value => value.Data,

            ErrorResponse error =>
                throw new InvalidOperationException($"Message: {error.Message}. Code: {error.Code}."),

            _ => throw new ArgumentOutOfRangeException(nameof(response), response.GetType(), null)
        };

        return result;
    }

    /// <summary>
    /// Same pattern as GetRebateOverview but against the Spot API. Limit defaults to 500, and a
    /// null customerId is passed through to the command unchanged.
    /// </summary>
    public async Task<RebateRecentData[]> GetRebateRecent(string apiKey, string secret, DateTime startTime,
        DateTime endTime, int limit = 500, string? customerId = null)
    {
        const ApiTypes apiTypes = ApiTypes.Spot;

        var client = new BinanceRestClient("https://api.binance.com", apiKey, secret)
        {
            LoggingLevel = LoggingLevel.Debug
        };

        await client.SendCommand(new GetServerTime(), apiTypes);

        var cmd = new GetRebateRecentCommand
        {
            CustomerId = customerId,
            StartTime = startTime,
            EndTime = endTime,
            Limit = limit
        };

        var response = await client.SendCommand(cmd, apiTypes);

        var result = response switch
        {
            GetRebateRecentResponse value => value.Data,

            ErrorResponse error =>
                throw new InvalidOperationException($"Message: {error.Message}. Code: {error.Code}."),

            _ => throw new ArgumentOutOfRangeException(nameof(response), response.GetType(), null)
        };

        return result;
    }

    /// <summary>
    /// IsAffiliated is true for any non-blank broker ID. The second flag is true only when the ID
    /// equals the fixed futures broker constant.
    /// </summary>
    private void OnExchangeBrokerFutures(GetFuturesIfNewUserData data)
    {
        _rebateInfoFutures = new BinanceRebateInfo
        {
            IfNewUser      = data.IfNewUser,
            RebateWorking  = data.RebateWorking,
            IsAffiliated = !string.IsNullOrWhiteSpace(data.BrokerId),
            IsAffiliatedWithObveno = data.BrokerId == OBVENOBinanceBrokerId.Futures,
            BrokerId = data.BrokerId,
        };
    }

    /// <summary>
    /// The spot reply uses ApiAgentCode as the broker ID and also carries the referrer ID. The
    /// affiliation flags follow the same rules as the futures version.
    /// </summary>
    private void OnExchangeBrokerSpot(GetSpotIfNewUserData data)
    {
        _rebateInfoSpot = new BinanceRebateInfo
        {
            IfNewUser      = data.IfNewUser,
            RebateWorking  = data.RebateWorking,
            IsAffiliated = !string.IsNullOrWhiteSpace(data.ApiAgentCode),
            IsAffiliatedWithObveno = data.ApiAgentCode == OBVENOBinanceBrokerId.Spot,
            BrokerId = data.ApiAgentCode,
            ReferrerId = data.ReferrerId,
        };
    }

    /// <summary>
    /// Returns the spot info when present, otherwise the futures info. It is null until one of the
    /// "if new user" replies has been processed.
    /// </summary>
    public IRebateInfo GetRebateInfo() => _rebateInfoSpot ?? _rebateInfoFutures;

    /// <summary>
    /// The order matters. Settings are validated first, then the state flags are reset, then the
    /// dispatcher is created (it sends server-time requests for each enabled API). The socket
    /// manager needs that dispatcher, and the user-data stream and keep-alive need the socket
    /// manager. The base connect runs last.
    /// </summary>
    protected override void OnConnect()
    {
        if (!SpotApiSettings.IsEnabled && !MarginApiSettings.IsEnabled && !FuturesApiSettings.IsEnabled)
        {
            throw new InvalidOperationException("Account API is disabled!");
        }

        foreach (var apiSetting in _apiSettings.Values)
        {
            ValidateApiSettings(apiSetting);
        }

        _receiveProcessorOpenCorrectState = true;
        _receiveProcessorClosedCorrectly = false;
        InitReceiveProcessor();
        InitProcessorChannel();
        InitUserDataStreamChannel();
        StartKeepAlive();

        base.OnConnect();
    }

    /// <summary>
    /// Sets the closed-correctly flag first so that the later teardown reports an intended
    /// disconnect. It then releases the listen key of each enabled API and unsubscribes every
    /// socket channel.
    /// </summary>
    protected override void OnDisconnect()
    {
        _receiveProcessorClosedCorrectly = true;

        if (SpotApiSettings.IsEnabled)
        {
            DisposeListenKey(ApiTypes.Spot);
        }

        if (MarginApiSettings.IsEnabled)
        {
            DisposeListenKey(ApiTypes.Margin);
        }

        if (FuturesApiSettings.IsEnabled)
        {
            DisposeListenKey(ApiTypes.Futures);
        }

        DisposeUserDataStreamChannel();
    }

    /// <summary>
    /// Disabled APIs are skipped. An enabled API with an empty Key or Secret throws
    /// ArgumentNullException naming the missing property.
    /// </summary>
    private void ValidateApiSettings(BinanceApiSettings value)
    {
        if (!value.IsEnabled)
            return;

        if (string.IsNullOrEmpty(value.Key))
            throw new ArgumentNullException(nameof(BinanceApiSettings.Key));
        if (string.IsNullOrEmpty(value.Secret))
            throw new ArgumentNullException(nameof(BinanceApiSettings.Secret));
    }

    /// <summary>
    /// A new RateLimitManager is created on each connect and shared with the dispatcher. It is the
    /// same instance that DoErrorCustomProcessing feeds with limit errors.
    /// </summary>
    private void InitReceiveProcessor()
    {
        _rateLimitManager = new RateLimitManager();

        var processor = new CommandDispatcher(_rateLimitManager)
        {
            ParentLoggerSource = this
        };

        _commandDispatcher = processor;

        _commandDispatcher.AddResponseHandler(OnCommandResponse);
        _commandDispatcher.AddCommandRejectedHandler(CommandSenderOnError);

        foreach (var (apiType, apiSettings) in _apiSettings.Where(pair => pair.Value.IsEnabled))
        {
            SendRequestGetServerTime(apiType, apiSettings);
        }
    }

    /// <summary>
    /// Handlers are removed before Dispose, and the field is then nulled. OnConnect must run again
    /// before any command is sent.
    /// </summary>
    private void DisposeReceiveProcessor()
    {
        _commandDispatcher.RemoveResponseHandler(OnCommandResponse);
        _commandDispatcher.RemoveCommandRejectedHandler(CommandSenderOnError);
        _commandDispatcher.Dispose();
        _commandDispatcher = null;
    }

    /// <summary>
    /// Listener callbacks only forward to Enqueue, so socket events are handled later in OnProcess
    /// in arrival order. Only enabled API types are registered with the manager.
    /// </summary>
    private void InitProcessorChannel()
    {
        var processor = new WebSocketManager(_commandDispatcher)
        {
            ParentLoggerSource = this
        };

        _webSocketManager = processor;

        _webSocketManager.AddReadyListener(OnChannelReady);
        _webSocketManager.AddStateListener(OnChannelClosed);
        _webSocketManager.AddResponseListener(OnChannelResponse);

        foreach (var pair in _apiSettings.Where(pair => pair.Value.IsEnabled))
        {
            _webSocketManager.RegisterApiType(pair.Key, pair.Value);
        }
    }

    private void ConnectUserDataStream(ApiTypes apiType, string listenKey)
    {
        _webSocketManager.ConnectWithListenKey(apiType, listenKey);
    }

    private void StartKeepAlive()
    {
        _webSocketManager.StartKeepAlive();
    }

    private void DisposeUserDataStreamChannel()
    {
        _webSocketManager.UnsubscribeAll();
    }

    /// <summary>
    /// Removes the same three listeners that InitProcessorChannel added, disposes every channel and
    /// clears the field.
    /// </summary>
    private void DisposeProcessorChannel()
    {
        _webSocketManager.RemoveReadyListener(OnChannelReady);
        _webSocketManager.RemoveStateListener(OnChannelClosed);
        _webSocketManager.RemoveResponseListener(OnChannelResponse);
        _webSocketManager.DisposeChannels();
        _webSocketManager = null;
    }

    /// <summary>
    /// Reports the error and then runs the full teardown.
    /// </summary>
    private void RaiseConnecting(Exception exception)
    {
        RaiseError(exception);
        OnDisconnectingConnector();
    }

    /// <summary>
    /// Clears the open-interest map, then disposes the socket manager before the dispatcher that it
    /// was built on. The argument to OnDisconnected is true only when the first stream connected
    /// (the open flag was cleared) and OnDisconnect was not called (the closed flag is still
    /// false).
    /// </summary>
    private void OnDisconnectingConnector()
    {
        _hashPriceCollection.Clear();
        DisposeProcessorChannel();
        DisposeReceiveProcessor();
        OnDisconnected(!_receiveProcessorOpenCorrectState && !_receiveProcessorClosedCorrectly);
    }

    private void OnChannelReady(SocketChannel channel, bool isConnected)
    {
        Enqueue(new ChannelConnectedResponse(channel, isConnected));
    }

    private void OnChannelClosed(SocketChannel channel, bool reconnectAllowed)
    {
        Enqueue(new ChannelDisconnectedResponse(channel, reconnectAllowed));
    }

    private void OnChannelResponse(SocketChannel channel, BaseResponse e)
    {
        Enqueue(e);
    }

    /// <summary>
    /// Every dispatcher reply is logged at debug level and queued.
    /// </summary>
    private void OnCommandResponse(BaseResponse e)
    {
        this.LogDebug(ResourceStrings.GetString(-1823750280), e);
        Enqueue(e);
    }

    private void CommandSenderOnError(string error, BaseCommand command)
    {
        this.LogError("Command send. {CmdResponse}. {CmdParams}", error, command.GetParameters());
    }

    #region Connections

    /// <summary>
    /// Casts each message to the concrete type implied by its ChannelType, so a mismatch between
    /// type and channel throws InvalidCastException. Rebate replies are read directly by the
    /// awaiting rebate methods, and here they throw like any unknown type. Order acknowledgements,
    /// server time and margin-change replies are accepted and ignored.
    /// </summary>
    protected override void OnProcess(BaseResponse message)
    {
        switch (message.ChannelType)
        {
            case MessageChannelTypes.ChannelConnected:
                ProcessConnected((ChannelConnectedResponse)message);
                break;

            case MessageChannelTypes.ChannelDisconnected:
                ProcessDisconnected((ChannelDisconnectedResponse)message);
                break;

            case MessageChannelTypes.Error:
                ProcessCommonError((ErrorResponse)message);
                break;

            case MessageChannelTypes.ExchangeInfo:
                ProcessExchangeInfo((ExchangeInfoResponse)message);
                break;

            case MessageChannelTypes.SecurityFilter:
                ProcessSecurityFilter((SecurityFilterResponse)message);
                break;

            case MessageChannelTypes.UserDataStream:
                ProcessUserDataStreamId((UserDataStreamIdResponse)message);
                break;

            case MessageChannelTypes.UserDataStreamEmpty:
                ProcessUserDataStreamId((CloseUserDataStreamIdResponse)message);
                break;

            case MessageChannelTypes.Ping:
                ProcessPingListenKey((PingResponse)message);
                break;

            case MessageChannelTypes.DepthSnapshot:
                ProcessDepthSnapshot((GetDepthSnapshotResponse)message);
                break;

            case MessageChannelTypes.Depth:
                ProcessDepthTrade((DepthMessage)message);
                break;

            case MessageChannelTypes.BookTicker:
                ProcessBookTicker((BookTickerMessage)message);
                break;

            case MessageChannelTypes.Trade:
                ProcessTradeData((TradeMessage)message);
                break;

            case MessageChannelTypes.SpotAccount:
                ProcessSpotAccount((GetSpotAccountInfoResponse)message);
                break;

            case MessageChannelTypes.SpotAccountUpdate:
                ProcessSpotUserData((SpotAccountUpdateResponse)message);
                break;

            case MessageChannelTypes.SpotPositionUpdate:
                ProcessSpotPositionUpdateResponse((SpotPositionUpdateResponse)message);
                break;

            case MessageChannelTypes.MarginAccount:
                ProcessMarginAccount((GetMarginAccountInfoResponse)message);
                break;

            case MessageChannelTypes.FuturesAccount:
                ProcessFuturesAccount((GetFuturesAccountInfoResponse)message);
                break;

            case MessageChannelTypes.FuturesPosition:
                ProcessFuturesPosition((GetFuturesPositionInfoResponse)message);
                break;

            case MessageChannelTypes.FuturesAccountUpdate:
                ProcessFuturesUserData((FuturesAccountUpdateResponse)message);
                break;

            case MessageChannelTypes.FuturesMarginCall:
                ProcessFuturesUserMarginCallData((FuturesMarginCallResponse)message);
                break;

            case MessageChannelTypes.FuturesAccountConfigurationUpdate:
                ProcessFuturesAccountConfigurationData((FuturesAccountConfigurationUpdateResponse)message);
                break;

            case MessageChannelTypes.FuturesLeverageBrackets:
                ProcessFuturesLeverageBrackets((FuturesLeverageBracketsResponse)message);
                break;

            case MessageChannelTypes.SpotOrder:
                ProcessOrderTradeUpdate(message.ApiType, (IOrderTradeData)message);
                break;

            case MessageChannelTypes.FuturesOrder:
                ProcessOrderTradeUpdate(message.ApiType, ((FuturesOrderTradeDataResponse)message).OrderTradeData);
                break;

            case MessageChannelTypes.OrderSnapshot:
                ProcessOrderSnapshot((GetCurrentOpenOrdersResponse)message);
                break;

            case MessageChannelTypes.ChangeInitialLeverage:
                ProcessChangeInitialLeverage((ChangeInitialLeverageResponse)message);
                break;

            case MessageChannelTypes.MarkPrice:
                ProcessMarkPrice((MarkPriceMessage)message);
                break;

            case MessageChannelTypes.OpenInterest:
                ProcessOpenInterest((GetOpenInterestResponse)message);
                break;

            case MessageChannelTypes.FuturesLiquidations:
                OnNewLiquidations(((LiquidationMessage2)message).Data);
                break;

            case MessageChannelTypes.FuturesIfNewUser:
                OnExchangeBrokerFutures(((GetFuturesIfNewUserResponse)message).Data);
                break;

            case MessageChannelTypes.SpotIfNewUser:
                OnExchangeBrokerSpot(((GetSpotIfNewUserResponse)message).Data);
                break;

            case MessageChannelTypes.GetRebateRecentResponse:
            case MessageChannelTypes.GetRebateOverviewResponse:
            default:
                throw new ArgumentOutOfRangeException(nameof(message.ChannelType), message.ChannelType,
                    ResourceStrings.GetString(-1823750321));

            case MessageChannelTypes.OrderRestResponse:
            case MessageChannelTypes.OrderCancelRestResponse:
            case MessageChannelTypes.ServerTime:
            case MessageChannelTypes.ChangeMarginTypeResponse:
            case MessageChannelTypes.ChangeIsolatedMargin:
                break;
        }
    }

    /// <summary>
    /// Applies code-specific handling first, then routes by command type. A Common error is logged,
    /// and if the first stream has not connected yet, the connector is torn down. A failed ping
    /// drops all socket channels. An order error uses Data as the order's long ID. Any other
    /// command type throws.
    /// </summary>
    private void ProcessCommonError(ErrorResponse response)
    {
        DoErrorCustomProcessing(response);

        switch (response.CommandType)
        {
            case CommandType.Common:
                DoCommonErrorProcessing(response);

                if (_receiveProcessorOpenCorrectState)
                {
                    RaiseConnecting(response.Error ?? new Exception(response.Message));
                }

                break;

            case CommandType.Ping:
                this.LogInfo("{ApiType} ping listen key id failed and start asynchronous reconnection process",
                    response.ApiType);
                _webSocketManager.UnsubscribeAll();
                break;

            case CommandType.Order:
                ProcessOrderError((long)response.Data, response.Message);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(response.CommandType), response.CommandType, null);
        }
    }

    /// <summary>
    /// Code -1021 only adds a log hint about clock sync. Codes 418 and 429 are passed to the
    /// rate-limit manager for the reply's API type. Other codes get no extra handling here.
    /// </summary>
    private void DoErrorCustomProcessing(ErrorResponse response)
    {
        switch (response.Code)
        {
            case -1021: // Timestamp for this request is outside of the recvWindow
                this.LogError("The timestamp for this request is outside of the recvWindow. Make sure your computer is synchronized by NTP");

                break;

            case 418 or 429:
                _rateLimitManager.HandleRateLimitResponse(response.ApiType, response);
                break;
        }
    }

    /// <summary>
    /// When an exception is attached, it is logged together with the API type and message.
    /// Otherwise only the API type and message text are logged.
    /// </summary>
    private void DoCommonErrorProcessing(ErrorResponse response)
    {
        if (response.Error == null)
        {
            this.LogError(
                "{ApiType}.{Error}",
                response.ApiType,
                response.Message);
        }
        else
        {
            this.LogError(
                $"{response.ApiType}{ResourceStrings.GetString(-1823752184)}{response.Message}",
                response.Error,
                true);
        }
    }

    private void ProcessPingListenKey(PingResponse channel)
    {
        this.LogDebug("Ping response! {Response}", channel);
    }

    /// <summary>
    /// A StreamMessage channel is the main stream for an API type. After ProcessSocketConnected
    /// runs, a successful connection clears the open flag and raises OnConnected, which ends the
    /// connect phase. Any other channel goes to the depth-snapshot logic.
    /// </summary>
    private void ProcessConnected(ChannelConnectedResponse response)
    {
        var rs = response.GetConnection();
        this.LogInfo("{Channel} opened. Result {Result}", Common.Extensions.GetChannelName(rs), response.GetIsConnected());

        if (rs is StreamMessage)
        {
            ProcessSocketConnected(rs.GetApiType());
            if (!response.GetIsConnected()) return;
            _receiveProcessorOpenCorrectState = false;
            OnConnected();
        }
        else
        {
            ProcessSocketConnectedInternal(rs);
        }
    }

    /// <summary>
    /// Depth state for the channel's instruments is always reset. The full connector teardown runs
    /// only when the closed channel reports that reconnect is allowed.
    /// </summary>
    private void ProcessDisconnected(ChannelDisconnectedResponse response)
    {
        var rs = response.GetConnection();
        this.LogInfo("{Channel} closed. Result {Result}", Common.Extensions.GetChannelName(rs), response.GetReconnectAllowed());

        ProcessSocketDisconnectedInternal(rs);

        if (!response.GetReconnectAllowed()) return;
        OnDisconnectingConnector();
    }

    /// <summary>
    /// When a depth channel opens, a REST snapshot is requested for each of its symbols so that
    /// later deltas have a base to merge onto. Subscriptions whose type flags do not include
    /// MarketDepth need no snapshot.
    /// </summary>
    private void ProcessSocketConnectedInternal(SocketChannel channel)
    {
        if (channel is DepthStreamHandler depthStream)
        {
            RequestDepthSnapshot(depthStream.GetApiType(), depthStream.GetStreamName());
            return;
        }

        if (channel is not StreamSubscription subscription)
            return;

        if ((subscription.GetSubscriptionType() & SubscriptionType.MarketDepth) != SubscriptionType.MarketDepth)
            return;

        foreach (var symbol in subscription.GetSymbols())
        {
            RequestDepthSnapshot(subscription.GetApiType(), symbol);
        }
    }

    /// <summary>
    /// Mirrors the connect handler. The depth-merger state of each affected instrument is reset so
    /// that stale books are not merged with deltas after a reconnect.
    /// </summary>
    private void ProcessSocketDisconnectedInternal(SocketChannel channel)
    {
        if (channel is DepthStreamHandler depthStream)
        {
            var instrument = GetInstrument(depthStream.GetStreamName(), depthStream.GetApiType());
            this.LogInfo(ResourceStrings.GetString(-1823751693), instrument);
            _marketDepthMerger.ResetStates(new[] { instrument });
            return;
        }

        if (channel is not StreamSubscription subscription)
            return;

        if ((subscription.GetSubscriptionType() & SubscriptionType.MarketDepth) != SubscriptionType.MarketDepth)
            return;

        var instruments = subscription.GetSymbols()
                                      .Select(s => GetInstrument(s, subscription.GetApiType()))
                                      .ToArray();

        this.LogInfo(ResourceStrings.GetString(-1823751693), instruments.Join(ResourceStrings.GetString(-1823751722)));
        _marketDepthMerger.ResetStates(instruments);
    }

    /// <summary>
    /// The listen key arrives by REST. The portfolio for that API's account is created or touched
    /// with an empty update, and the user-data stream is then opened with that key.
    /// </summary>
    private void ProcessUserDataStreamId(UserDataStreamIdResponse response)
    {
        var apiType = response.ApiType;
        var listenKey = response.Data.ListenKey;
        var apiSettings = _apiSettings[apiType];

        this.LogInfo("{Type} listen key id is opened - {ListenKey}",
            apiType.ToInvariantString().ToLower(),
            listenKey);

        ProcessPortfolio<BaseResponse>(apiSettings.Account, apiSettings.Account, null, (_, _) => { });

        ConnectUserDataStream(apiType, listenKey);
    }

    private void ProcessUserDataStreamId(CloseUserDataStreamIdResponse response)
    {
        this.LogInfo("{Type} listen key id is closed", response.ApiType);
    }

    /// <summary>
    /// UserData carries the stream symbol that was passed with the snapshot request. The snapshot
    /// has no event time, so the current UTC time is used. The final true flag tells the merger
    /// that this is a full snapshot keyed by LastUpdateId.
    /// </summary>
    private void ProcessDepthSnapshot(GetDepthSnapshotResponse response)
    {
        var data = response.Data;

        if (data == null)
            return;

        var userData = (string)response.UserData;

        var instrument = GetInstrument(userData, response.ApiType);

        ProcessMarketDepths(instrument, security =>
        {
            var time = DateTime.UtcNow;
            var bids = data.BidDepthDeltas.Select(d => d.ToMarketDepth(MarketDataType.Bid, time, security));
            var asks = data.AskDepthDeltas.Select(d => d.ToMarketDepth(MarketDataType.Ask, time, security));

            return _marketDepthMerger.MergeDepth(security, data.LastUpdateId, bids, asks, true);
        });
    }

    /// <summary>
    /// Stream deltas use the event time and the update ID, with false marking an incremental merge
    /// onto the snapshot. Null data is dropped.
    /// </summary>
    private void ProcessDepthTrade(DepthMessage response)
    {
        var data = response.Data;

        if (data == null)
            return;

        var instrument = GetInstrument(data.Symbol, response.ApiType);

        ProcessMarketDepths(instrument, security =>
        {
            var time = data.EventTime;
            var bids = data.BidDepthDeltas.Select(d => d.ToMarketDepth(MarketDataType.Bid, time, security));
            var asks = data.AskDepthDeltas.Select(d => d.ToMarketDepth(MarketDataType.Ask, time, security));

            return _marketDepthMerger.MergeDepth(security, data.UpdateId, bids, asks, false);
        });
    }

    /// <summary>
    /// Ask and bid are reported with the same local UTC timestamp, because the book-ticker data
    /// carries no time field that is used here.
    /// </summary>
    private void ProcessBookTicker(BookTickerMessage response)
    {
        var item = response.Data;

        var instrument = GetInstrument(item.Symbol, response.ApiType);

        var timestamp = DateTime.UtcNow;

        ProcessBestBidAsk(instrument, timestamp, MarketDataType.Ask, item.BestAskPrice, item.BestAskQuantity,
            string.Empty);

        ProcessBestBidAsk(instrument, timestamp, MarketDataType.Bid, item.BestBidPrice, item.BestBidQuantity,
            string.Empty);
    }

    /// <summary>
    /// Messages with a non-empty type other than a plain trade are skipped. The trade side comes
    /// from the buyer-is-maker flag, with the mapping reversed for trades up to _launchDate. For
    /// futures, the last open interest stored for the symbol is attached, and 0 is used when none
    /// is stored. Quantity is sent as an absolute value.
    /// </summary>
    private void ProcessTradeData(TradeMessage response)
    {
        var item = response.Data;

        if (!item.Type.IsNullOrEmpty() && !item.Type.CompareInvariant(SubType.Trade))
            return;

        var instrument = GetInstrument(item.Symbol, response.ApiType);

        var direction = item.TradeTime > _launchDate
            ? item.IsTheBuyerTheMarketMaker
                ? TradeDirection.Sell
                : TradeDirection.Buy
            : item.IsTheBuyerTheMarketMaker
                ? TradeDirection.Buy
                : TradeDirection.Sell;

        decimal? openInterest = null;

        if (response.ApiType == ApiTypes.Futures)
        {
            _hashPriceCollection.TryGetValue(item.Symbol, out openInterest);
        }

        ProcessTick(instrument,
            item.TradeId,
            item.TradeTime,
            direction,
            item.Price,
            (Math.Abs(item.Quantity)),
            string.Empty, openInterest.GetValueOrDefault());
    }

    /// <summary>
    /// The three spot handlers share ApplySpotBalanceData. Each returns early if there is no data
    /// or no balance list, so an empty reply changes nothing.
    /// </summary>
    private void ProcessSpotAccount(GetSpotAccountInfoResponse response)
    {
        if (response.Data?.Balances == null) return;

        foreach (var balanceData in response.Data.Balances)
        {
            ApplySpotBalanceData(response.ApiType, balanceData);
        }
    }

    private void ProcessSpotUserData(SpotAccountUpdateResponse response)
    {
        if (response.Data?.Balances == null) return;

        foreach (var balanceData in response.Data.Balances)
        {
            ApplySpotBalanceData(response.ApiType, balanceData);
        }
    }

    private void ProcessSpotPositionUpdateResponse(SpotPositionUpdateResponse response)
    {
        if (response.Data?.Balances == null) return;

        foreach (var balanceData in response.Data.Balances)
        {
            ApplySpotBalanceData(response.ApiType, balanceData);
        }
    }

    /// <summary>
    /// Margin user assets are applied with the spot balance logic under the Margin portfolio.
    /// </summary>
    private void ProcessMarginAccount(GetMarginAccountInfoResponse response)
    {
        if (response.Data?.UserAssets == null) return;

        foreach (var assetData in response.Data.UserAssets)
        {
            ApplySpotBalanceData(response.ApiType, assetData);
        }
    }

    /// <summary>
    /// Only Assets is null-checked. The Positions list must be present whenever Assets is.
    /// </summary>
    private void ProcessFuturesAccount(GetFuturesAccountInfoResponse response)
    {
        if (response.Data?.Assets == null) return;

        foreach (var assetData in response.Data.Assets)
        {
            ApplyFuturesBalanceData(response.ApiType, assetData);
        }

        foreach (var positionData in response.Data.Positions)
        {
            ApplyPositionData(response.ApiType, positionData);
        }
    }

    private void ProcessFuturesPosition(GetFuturesPositionInfoResponse response)
    {
        if (response.Data == null) return;

        foreach (var positionData in response.Data)
        {
            ApplyPositionData(response.ApiType, positionData);
        }
    }

    /// <summary>
    /// Account updates from the stream may carry only assets or only positions, so each list is
    /// checked separately.
    /// </summary>
    private void ProcessFuturesUserData(FuturesAccountUpdateResponse response)
    {
        var data = response.AccountData;

        if (data.Assets != null)
        {
            foreach (var assetData in data.Assets)
            {
                ApplyFuturesBalanceData(response.ApiType, assetData);
            }
        }

        if (data.Positions != null)
        {
            foreach (var positionData in data.Positions)
            {
                ApplyPositionData(response.ApiType, positionData);
            }
        }
    }

    /// <summary>
    /// These two handlers accept their messages and do nothing with them.
    /// </summary>
    private void ProcessFuturesUserMarginCallData(FuturesMarginCallResponse response)
    {
    }

    private void ProcessChangeInitialLeverage(ChangeInitialLeverageResponse response)
    {
    }

    /// <summary>
    /// A reply with more than one symbol replaces the whole table. A reply with one or zero symbols
    /// only overwrites its own entries, so a single-symbol refresh keeps the other symbols'
    /// brackets.
    /// </summary>
    private void ProcessFuturesLeverageBrackets(FuturesLeverageBracketsResponse response)
    {
        if (response.Data.Length > 1)
            _bracketData.Clear();

        foreach (var positionData in response.Data)
        {
            _bracketData[positionData.Symbol] = positionData.Brackets;
        }
    }

    /// <summary>
    /// Only symbols already added by SubscribeMarkPriceData are updated. A late reply for an
    /// unsubscribed symbol does not re-create its entry.
    /// </summary>
    private void ProcessOpenInterest(GetOpenInterestResponse response)
    {
        var data = response.Data;

        if (_hashPriceCollection.ContainsKey(data.Symbol))
        {
            _hashPriceCollection[data.Symbol] = data.OpenInterest;
        }
    }

    /// <summary>
    /// The mark price, funding rate and next funding time are always replaced. LastTradePrice is
    /// filled from the index price only while it is still null, so a real trade price is not
    /// overwritten.
    /// </summary>
    private void ProcessMarkPrice(MarkPriceMessage response)
    {
        var instrument = GetInstrument(response.Data.Symbol, response.ApiType);

        ProcessSecurity(instrument, item =>
        {
            item.LastTradePrice ??= response.Data.IndexPrice;
            item.MarkPrice = response.Data.MarkPrice;
            item.NextFundingTime = response.Data.NextFundingTime;
            item.FundingRate = response.Data.FundingRate;
        });
    }

    /// <summary>
    /// Only the leverage of the affected position changes. The other risk fields are kept, or taken
    /// from the defaults when the position has no risk yet.
    /// </summary>
    private void ProcessFuturesAccountConfigurationData(FuturesAccountConfigurationUpdateResponse eventData)
    {
        if (eventData.TradePair == null) return;

        var portfolio = GetPortfolioName(eventData.ApiType);
        var instrument = GetInstrument(eventData.TradePair.Symbol, eventData.ApiType);

        ProcessPosition<BaseResponse>(portfolio, instrument, null, (_, _, item) =>
        {
            var risk = item.Position.Risk ?? GetDefaultRiskInfo();

            risk = risk with
            {
                Leverage = eventData.TradePair.Leverage,
            };

            return item.Update(null, null, null, null, null, null, risk);
        });
    }

    /// <summary>
    /// The quote-currency asset sets the portfolio cash. For example, Free 2 and Locked 0.5 give
    /// Balance 2.5, available 2 and blocked 0.5. Any other asset X becomes a position of Free plus
    /// Locked on the instrument named X followed by the quote currency.
    /// </summary>
    private void ApplySpotBalanceData(ApiTypes apiType, IBalanceData data)
    {
        var portfolioName = GetPortfolioName(apiType);

        if (data.Asset.CompareInvariant(BinanceTextConstants.QuoteCurrency))
        {
            ProcessPortfolio<BaseResponse>(portfolioName, portfolioName, null, (_, portfolio) =>
            {
                portfolio.Balance = data.Free + data.Locked;
                portfolio.BalanceAvailable = data.Free;
                portfolio.BlockedMargin = data.Locked;
            });
        }
        else
        {
            var instrument = GetInstrument($"{data.Asset}{BinanceTextConstants.QuoteCurrency}", apiType);

            ProcessPosition<BaseResponse>(portfolioName, instrument, null,
                (_, _, item) => item.Update(data.Free + data.Locked));
        }
    }

    /// <summary>
    /// Only the quote-currency asset is applied. The available balance comes from the asset data
    /// when it is a FuturesAssetData; otherwise it is computed by GetTradingBalance from the
    /// portfolio being updated.
    /// </summary>
    private void ApplyFuturesBalanceData(ApiTypes apiType, IAssetData data)
    {
        if (data.Asset != BinanceTextConstants.QuoteCurrency)
            return;

        var portfolio = GetPortfolioName(apiType);

        decimal? availableBalance = null;

        if (data is FuturesAssetData assetData)
            availableBalance = assetData.AvailableBalance;

        ProcessPortfolio<BaseResponse>(portfolio, portfolio, null, (_, p) =>
        {
            p.Balance = data.WalletBalance;
            p.BalancePower = data.MarginBalance;
            p.OpenPnL = data.UnrealizedProfit;
            p.BalanceAvailable = availableBalance ?? GetTradingBalance(p);
        });
    }

    /// <summary>
    /// REST position data. Only one-way positions (side Both) are applied, so long and short
    /// hedge-side entries are skipped. Maintenance and initial margin keep their previous values
    /// when the reply leaves them null.
    /// </summary>
    private void ApplyPositionData(ApiTypes apiType, FuturesPositionData data)
    {
        if (data.PositionSide != PositionSideTypes.Both)
            return;

        var portfolio = GetPortfolioName(apiType);
        var instrument = GetInstrument(data.Symbol, apiType);

        ProcessSecurity(instrument, e => e.MarkPrice = data.MarkPrice);

        ProcessPosition<BaseResponse>(portfolio, instrument, null, (_, _, item) =>
        {
            var risk = item.Position.Risk;

            if (risk == null)
            {
                risk = GetDefaultRiskInfo();
            }

            risk = risk with
            {
                Leverage          = data.Leverage,
                IsIsolated        = data.Isolated,
                MaintenanceMargin = data.MaintMagrin ?? risk.MaintenanceMargin,
                Margin            = data.IsolatedWallet,
                LiquidationPrice  = data.LiquidationPrice,
                InitialMargin     = data.InitialMargin ?? risk.InitialMargin
            };

            return item.Update(data.PositionAmt, data.EntryPrice, null, null, null, null, risk);
        });
    }

    /// <summary>
    /// Stream position data carries no margin figures, so the amount and entry price are applied
    /// first and the figures are derived from the updated position. For example, with notional
    /// 60000, leverage 10 and a bracket ratio of 0.01 with Cum 100, initial margin is 6000 and
    /// maintenance margin is 500. With no bracket, maintenance margin becomes null and an error is
    /// logged. The two update results are OR-ed so that a change in either is reported.
    /// </summary>
    private void ApplyPositionData(ApiTypes apiType, WsFuturesPositionData data)
    {
        if (data.PositionSide != PositionSideTypes.Both)
            return;

        var portfolio = GetPortfolioName(apiType);
        var instrument = GetInstrument(data.Symbol, apiType);

        ProcessPosition<BaseResponse>(portfolio, instrument, null, (_, _, item) =>
        {
            var result = item.Update(data.PositionAmt, data.EntryPrice);

            var position = item.Position;
            var risk = position.Risk;

            if (risk == null)
            {
                risk = GetDefaultRiskInfo();
            }

            var notional = position.GetNotionalValue();
            var initialMargin = notional / risk.Leverage;

            decimal? maintenanceMargin = null;

            if (TryGetBracket(position, out var bracket))
            {
                maintenanceMargin = notional * bracket.MaintenanceMarginRatio - bracket.Cum;
            }
            else
            {
                this.LogError(
                    $"{ResourceStrings.GetString(-1823751042)}{position}{ResourceStrings.GetString(-1823751075)}");
            }

            risk = risk with
            {
                IsIsolated       = data.Isolated,
                Margin           = data.IsolatedWallet,
                InitialMargin    = initialMargin,
                MaintenanceMargin = maintenanceMargin,
                LiquidationPrice = CalcLiquidationPrice(position,
                    data.Isolated ? data.IsolatedWallet : position.Portfolio.Balance)
            };

            return item.Update(null, null, null, null, null, null, risk) | result;
        });
    }

    /// <summary>
    /// Queued rather than handled at once, so the search runs in OnProcess after earlier messages
    /// such as exchange info.
    /// </summary>
    protected override void OnSearchSecurities(SecurityFilter filter)
    {
        var request = new SecurityFilterResponse();
        request.SetSecurityFilter(filter);
        Enqueue(request);
    }

    /// <summary>
    /// The given ID is used as both Id and Code, with the type fixed to spot crypto.
    /// </summary>
    protected override void OnSearchSecurities(string securityId)
    {
        OnSearchSecurities(new SecurityFilter { Id = securityId, Code = securityId, Type = SecType.Crypto });
    }

    /// <summary>
    /// Futures securities also get open-interest tracking through SubscribeMarkPriceData.
    /// </summary>
    protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
    {
        var apiType = GetApiType(security.Exchange);

        Subscribe(apiType, new[] { security }, subscriptionTypes);

        if (apiType == ApiTypes.Futures)
        {
            SubscribeMarkPriceData(security.Yield());
        }
    }

    /// <summary>
    /// Securities are grouped by exchange so that each channel targets one API type, then split
    /// into batches of MarketDataBatchSize. Open-interest tracking is added for the futures subset
    /// only.
    /// </summary>
    protected override void OnSubscribeMarketData(IEnumerable<Security> securities, SubscriptionType subscription)
    {
        var securitiesAll = securities.CastToArray();
        foreach (var grouping in securitiesAll.GroupBy(x => x.Exchange))
        {
            var apiType = GetApiType(grouping.Key);

            foreach (var value in grouping.Batch(MarketDataBatchSize))
            {
                Subscribe(apiType, value, subscription);
            }
        }

        SubscribeMarkPriceData(securitiesAll.Where(x => GetApiType(x.Exchange) == ApiTypes.Futures));
    }

    /// <summary>
    /// This overload only removes open-interest tracking and leaves the stream channel in place.
    /// </summary>
    protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
    {
        UnSubscribeUnnecessarily(security.Yield());
    }

    /// <summary>
    /// Removes the first channel whose subscription type equals the request exactly and whose
    /// symbols are the same set as the requested codes (same count, every code present). A channel
    /// holding a superset or subset of the symbols is not matched.
    /// </summary>
    protected override void OnUnsubscribeFromMarketData(IEnumerable<Security> securities, SubscriptionType subscription)
    {
        UnSubscribe<StreamSubscription>(x =>
        {
            var codes = securities.Select(s => s.Code.ToLowerInvariant()).ToArray();
            var symbols = x.GetSymbols();

            return subscription == x.GetSubscriptionType()
                   & codes.Length == symbols.Length
                   & codes.All(y => symbols.Contains(y));
        });

        UnSubscribeUnnecessarily(securities);
    }

    /// <summary>
    /// Futures contracts that are still marked Trading but whose delivery date is before today are
    /// skipped. Identity fields are set only when the security is new. The lot and price filters
    /// are refreshed on every call. Without a price filter, the method returns before the
    /// currencies, precision and Parent are set, and OnCalcOrderCost then returns null for that
    /// security.
    /// </summary>
    private void ProcessCryptoSecurity(ApiTypes apiType, Rest.Model.TradingRules.Symbol data)
    {
        if (apiType == ApiTypes.Futures && data.Status.CompareInvariant(StatusTypes.Trading) &&
            data.DeliveryDate > 0 && data.DeliveryDate.FromUnixTimestampMs() < DateTime.Today)
        {
            return;
        }

        var c = data.SymbolName.ToUpperInvariant();
        var exchange = apiType == ApiTypes.Futures ? BinanceExchange.Futures : BinanceExchange.Spot;
        var instrument = $"{c}{BinanceTextConstants.BinaryCodeSeparator}{exchange}";

        ProcessSecurity(instrument, instrument, data, (symbol, isNewSecurity, item) =>
        {
            if (isNewSecurity)
            {
                item.ConnectorId = data.SymbolName;
                item.Code = c;
                item.Exchange = exchange;
                item.Instrument = c;
                item.Type = apiType == ApiTypes.Futures ? SecType.CryptoFutures : SecType.Crypto;
            }

            var lotData = symbol.Filters.FirstOrDefault(x => x.FilterType.CompareInvariant(FilterTypes.LotSize));

            if (lotData != null)
            {
                item.LotSize = lotData.StepSize;
                item.LotMinSize = lotData.MinQty;
                item.LotMaxSize = lotData.MaxQty;
            }

            var priceData = symbol.Filters.FirstOrDefault(x => x.FilterType.CompareInvariant(FilterTypes.PriceFilter));

            if (priceData == null)
                return;

            item.TickSize = priceData.TickSize;
            item.TickCost = priceData.TickSize;

            item.BaseCurrency = data.BaseAsset;
            item.QuoteCurrency = data.QuoteAsset;

            // Quote currencies in this list get a display precision of 0.01. Any other quote
            // currency gets null.
            item.QuoteCurrencyPrecision = item.QuoteCurrency switch
            {
                BinanceTextConstants.QuoteCurrency => 0.01M,
                "USDC" => 0.01M,
                "FDUSD" => 0.01M,
                "TUSD" => 0.01M,
                "BUSD" => 0.01M,
                "BNB" => 0.01M,
                _ => null
            };

            item.Parent = data;
        });
    }

    /// <summary>
    /// Searches the securities already loaded, not the exchange. An empty result is reported as an
    /// error with an empty array, and any exception is logged and reported with an empty sequence.
    /// </summary>
    private void ProcessSecurityFilter(SecurityFilterResponse request)
    {
        var filter = request.GetSecurityFilter();

        try
        {
            var securities = Securities.Filter(filter, true, true, true)
                                       .CastToArray();

            if (securities.Length > 0)
            {
                RaiseSearchSecuritiesResult(filter, null, securities);
            }
            else
            {
                var exception = new Exception(Strings.SecuritiesNotFound);
                RaiseSearchSecuritiesResult(filter, exception, securities);
            }
        }
        catch (Exception e)
        {
            this.LogError(Strings.Exception, e, true);
            RaiseSearchSecuritiesResult(filter, e, Enumerable.Empty<Security>());
        }
    }

    /// <summary>
    /// Maps a security code to its latest open interest, null until the first value arrives. The
    /// keys are the set of tracked futures symbols. The map is cleared on teardown.
    /// </summary>
    private readonly SyncDictionary<string, decimal?> _hashPriceCollection;

    /// <summary>
    /// Runs under the map's lock so that it cannot interleave with UnSubscribeUnnecessarily. Only
    /// codes newly added to the map start a background fetch of their first open-interest value, so
    /// a repeated subscribe does not fetch again.
    /// </summary>
    private void SubscribeMarkPriceData(IEnumerable<Security> securities)
    {
        lock (_hashPriceCollection.SyncRoot)
        {
            var securitiesArray = securities.CastToArray();

            this.LogInfo("Additional subscribe {Securities}",
                securitiesArray.Select(s => s.Id).Join(ResourceStrings.GetString(-1823751722)));

            foreach (var security in securitiesArray)
            {
                if (_hashPriceCollection.TryAdd(security.Code, null))
                {
                    Task.Run(() => GetTheFirstOpenInterestData(security));
                }
            }
        }
    }

    /// <summary>
    /// Removes codes from the open-interest map under the same lock, which also keeps
    /// ProcessOpenInterest from re-adding them later.
    /// </summary>
    private void UnSubscribeUnnecessarily(IEnumerable<Security> securities)
    {
        lock (_hashPriceCollection.SyncRoot)
        {
            var securitiesArray = securities.CastToArray();

            this.LogInfo("Unsubscribed {Securities}",
                securitiesArray.Select(s => s.Id).Join(ResourceStrings.GetString(-1823751722)));

            foreach (var security in securitiesArray)
            {
                _hashPriceCollection.Remove(security.Code);
            }
        }
    }

    /// <summary>
    /// One channel is created for the given API type, subscription flags and lower-cased symbols.
    /// Its endpoint is set from that API's settings before the channel is subscribed.
    /// </summary>
    private void Subscribe(ApiTypes apiType, IEnumerable<Security> securities, SubscriptionType subscriptionType)
    {
        var channel = new StreamSubscription();
        channel.SetApiType(apiType);
        channel.SetSubscriptionType(subscriptionType);
        channel.SetSymbols(securities.Select(s => s.Code.ToLowerInvariant()).ToArray());

        Common.Extensions.SetChannelEndPoint(channel, _apiSettings[apiType]);

        _webSocketManager.Subscribe(channel);
    }

    /// <summary>
    /// Only the first channel that matches the predicate is unsubscribed. A miss is ignored without
    /// logging.
    /// </summary>
    private void UnSubscribe<T>(Func<T, bool> predicate) where T : SocketChannel
    {
        var channel = _webSocketManager.GetChannels().OfType<T>().FirstOrDefault(predicate);

        if (channel == null) return;

        _webSocketManager.Unsubscribe(channel);
    }

    #endregion

    #region Portfolio

    /// <summary>
    /// Spot crypto can be traded from the Spot or Margin portfolio, and crypto futures only from
    /// the Futures portfolio. Other security types throw.
    /// </summary>
    protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
    {
        return security.Type switch
        {
            SecType.Crypto => Portfolios
                              .Where(p => p.AccountID == GetPortfolioName(ApiTypes.Spot) ||
                                          p.AccountID == GetPortfolioName(ApiTypes.Margin))
                              .ToArray(),
            SecType.CryptoFutures => Portfolios
                                     .Where(p => p.AccountID == GetPortfolioName(ApiTypes.Futures))
                                     .ToArray(),
            _ => throw new ArgumentOutOfRangeException(nameof(security.Type), security.Type, null)
        };
    }

    /// <summary>
    /// Returns null when there is no volume or average price, no risk, or no matching bracket. For
    /// cross positions, the local named crossWalletBalance sums the maintenance margin of the other
    /// open cross positions, and their unrealized PnL is added back. For example, an isolated long
    /// of 1 at 30000 with margin 1000, Cum 0 and ratio 0.004 gives (1000 - 30000) / (0.004 - 1),
    /// about 29116.47.
    /// </summary>
    public override decimal? CalcLiquidationPrice(Position position, decimal margin)
    {
        if (position is null)
            throw new ArgumentNullException(nameof(position));

        var risk = position.Risk;

        if (position.Volume == 0 || position.AveragePrice == 0)
            return null;

        if (risk is null)
            return null;

        if (!TryGetBracket(position, out var bracket))
            return null;

        var crossWalletBalance =
            risk.IsIsolated is true
                ? 0
                : Positions
                  .Where(e => e != position &&
                              e != null &&
                              e.IsInPosition &&
                              e.Risk?.IsIsolated is false)
                  .Sum(e => e.Risk?.MaintenanceMargin ?? 0);

        var unrealizedProfit =
            risk.IsIsolated is true
                ? 0
                : Positions
                  .Where(e => e != position &&
                              e != null &&
                              e.IsInPosition &&
                              e.Risk?.IsIsolated is false)
                  .Sum(e => e.UnrealizedPnL);

        return (margin
                - crossWalletBalance
                + unrealizedProfit
                + bracket.Cum
                - position.Volume * position.AveragePrice)
               /
            (Math.Abs(position.Volume) * bracket.MaintenanceMarginRatio - position.Volume);
    }

    /// <summary>
    /// Min is the smaller of the free balance (balance minus open-order margin minus cross
    /// maintenance margin) and the trading balance, floored at 0. Max is the smaller of margin
    /// minus maintenance margin and margin above the initial requirement at the mark price, also
    /// floored at 0. For example, margin 500, maintenance 50, 2 units bought at 100, mark 110 and
    /// leverage 10 give min(450, 520 - 22) = 450.
    /// </summary>
    public override (decimal? min, decimal? max) CalcIsolatedMarginChangeRange(Position position)
    {
        if (position is null)
            throw new ArgumentNullException(nameof(position));

        var risk = position.Risk;

        if (risk is null)
            return (default, default);

        var openOrdersMargin = GetOpenOrdersMarginAmount();
        var maintMargin = GetMaintMarginAmount();
        var tradingBalance = GetTradingBalance(position.Portfolio);
        var balance = position.Portfolio.Balance;

        var freeBalance = balance - openOrdersMargin - maintMargin;

        var min = Math.Min(freeBalance ?? 0, tradingBalance ?? 0);
        min = Math.Max(0, min);

        var marginRate = risk.Margin - risk.MaintenanceMargin ?? 0;

        var positionMargin = risk.Margin + position.Volume * (position.Security.MarkPrice - position.AveragePrice);
        var initialMargin = position.Security.MarkPrice * Math.Abs(position.Volume) * (1 / risk.Leverage);

        var marginAboveInitial = positionMargin - initialMargin ?? 0;

        var max = Math.Max(0, Math.Min(marginRate, marginAboveInitial));

        return (min, max);
    }

    /// <summary>
    /// Sums the maintenance margin of cross positions only. Positions with no risk are left out
    /// because IsIsolated is not false for them.
    /// </summary>
    private decimal? GetMaintMarginAmount() =>
        Positions.Where(x => x.Risk?.IsIsolated is false)
                 .Sum(x => x.Risk?.MaintenanceMargin);

    /// <summary>
    /// Only active orders count. Each contributes the margin from GetIsolatedOrderMarginAmount,
    /// which is zero unless the order's position is isolated.
    /// </summary>
    private decimal? GetOpenOrdersMarginAmount()
    {
        return Orders
               .Where(x => x.State == OrderStates.Active)
               .Sum(GetIsolatedOrderMarginAmount);
    }

    private decimal? GetIsolatedMarginAmount() =>
        Positions.Sum(x => x.Risk?.IsIsolated is true ? x.Risk?.Margin : 0);

    /// <summary>
    /// Trading balance is the wallet balance plus cross unrealized PnL, minus isolated position
    /// margin and open-order margin, floored at 0. For example, 1000 + 50 - (200 + 20) gives 830. A
    /// null balance also yields 0.
    /// </summary>
    private decimal? GetTradingBalance(Portfolio portfolio)
    {
        var balance = portfolio.Balance;

        var available = balance + GetCrossUnrealizedPnL() - (GetIsolatedMarginAmount() + GetOpenOrdersMarginAmount());

        return Math.Max(0, available ?? 0);
    }

    private decimal? GetCrossUnrealizedPnL() =>
        Positions.Sum(x => x.Risk?.IsIsolated is false ? x.UnrealizedPnL : 0);

    /// <summary>
    /// Gives quantity times price divided by the position's leverage. For example, 2 at 100 with
    /// leverage 10 gives 20. An order with no position, no risk or a cross position contributes 0.
    /// </summary>
    private decimal? GetIsolatedOrderMarginAmount(Order order)
    {
        if (!TryGetPosition(order, out var positionTest))
        {
            return 0;
        }

        var risk = positionTest.Risk;

        if (risk == null || risk.IsIsolated != true)
            return 0;

        var quantity = order.QuantityToFill;
        var price = order.Price;

        var initialMargin = (quantity * price) * (1 / positionTest.Risk.Leverage);

        return initialMargin;
    }

    /// <summary>
    /// Returns null when the security has no exchange trading rules as Parent, when there is no
    /// usable price, or when there is no mark price. Leverage defaults to 1 when the position has
    /// no risk. Cost is initial margin plus open loss, where open loss is the amount by which the
    /// order price is worse than the mark for its direction.
    /// </summary>
    protected override decimal? OnCalcOrderCost(
            OrderTypes orderType, Position position, OrderDirections direction,
            decimal? limitPrice, decimal volume, out object? detailing, bool giveDetailing = false)
    {
        detailing = null;

        var security = position.Security;

        if (security.Parent is not Rest.Model.TradingRules.Symbol)
            return null;

        var limitPriceActual = limitPrice ?? security.GetMarketPrice() ?? 0;

        if (limitPriceActual == 0)
            return null;

        var risk = position.Risk;

        var leverage = risk?.Leverage ?? 1;

        var initialMargin = BinanceCalculator.InitialMargin(volume, limitPriceActual, leverage);

        var directionMultiplier = direction switch
        {
            OrderDirections.Buy  => +1,
            OrderDirections.Sell => -1,
            _ => throw new ArgumentOutOfRangeException(nameof(direction), direction, null)
        };

        if (security.MarkPrice is not { } marketPrice)
            return null;

        var isReducingPosition = position.IsReducingPosition(direction);

        var marketPriceActual = marketPrice;

        decimal openLoss;

        switch (orderType)
        {
            case OrderTypes.Limit:
            case OrderTypes.Stop:
            case OrderTypes.StopLimit:
                // For a buy limit at 110 with mark 105 and volume 1, the multiplier gives -5,
                // Math.Min keeps -5, and the open loss is 5. A buy at or below the mark has no
                // open loss.
                openLoss = volume * Math.Abs(Math.Min(0, directionMultiplier * (marketPriceActual - limitPriceActual)));

                break;

            case OrderTypes.Market:
                // Market buys are priced 5 basis points above the best ask; for example, an ask of
                // 100 gives 100.05. Market sells use the higher of mark and best bid. The margin
                // is recomputed at this price.
                var marketOrderPrice = direction switch
                {
                    OrderDirections.Buy => security.BestAskPrice * (1 + 5 / 10000M),
                    OrderDirections.Sell => Math.Max(marketPriceActual, security.BestBidPrice),
                    _ => throw new ArgumentOutOfRangeException(nameof(direction), direction, null)
                };

                initialMargin = BinanceCalculator.InitialMargin(volume, marketOrderPrice, leverage);

                openLoss = volume * Math.Abs(Math.Min(0, directionMultiplier * (marketPriceActual - marketOrderPrice)));

                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(orderType), orderType, null);
        }

        var cost = initialMargin + openLoss;

        var fee = 0M;

        // When the order reduces the position, cost becomes the part of the target margin that is
        // not covered by the position's current margin, floored at 0. The negated smaller of the
        // two amounts is reported as the reducing-position value in the details.
        if (isReducingPosition)
        {
            var targetMargin = limitPriceActual * volume / leverage;
            var actualMargin = BinanceCalculator.InitialMarginAtOpen(position) * leverage - position.UnrealizedPnL;
            var finalCost = Math.Max(0, targetMargin - actualMargin);
            var profit = -Math.Min(actualMargin, targetMargin);
            fee = profit;
            cost = finalCost;
        }

        // Amounts are converted to quote money only when details are requested. A zero
        // reducing-position value is reported as null.
        if (giveDetailing)
        {
            var quoteCurrency = security.QuoteCurrency;

            detailing = new BinanceOrderDetails
            {
                InitialMargin = security.ToQuoteMoney(initialMargin),
                OpenLoss = security.ToQuoteMoney(openLoss),
                ReducingPosition = fee == 0 ? null : security.ToQuoteMoney(fee),
            };
        }

        return cost;
    }

    #endregion

    /// <summary>
    /// Reconciles local orders with the exchange's list of open orders. Every local order of the
    /// portfolio starts as possibly missed, and each order found in the snapshot is removed from
    /// the list. Orders already Done or Failed are dropped. Whatever remains is logged and marked
    /// Done, because the exchange no longer lists it as open.
    /// </summary>
    private void ProcessOrderSnapshot(GetCurrentOpenOrdersResponse response)
    {
        if (response?.Data == null)
            return;

        var portfolio = GetPortfolioName(response.ApiType);

        var missedOrders = new List<Order>();

        ProcessPortfolio(portfolio, string.Empty, (_, currentPortfolio) =>
        {
            missedOrders.AddRange(Orders.Where(o => o.Portfolio == currentPortfolio));
        }, false);

        foreach (var data in response.Data)
        {
            ProcessOrderInOrderSnapshot(response.ApiType, portfolio, data, missedOrders);
        }

        missedOrders.RemoveAll(x => x.State == OrderStates.Done || x.State == OrderStates.Failed);

        if (missedOrders.Count > 0)
        {
            this.LogWarn("Missing orders#: {Count} {NewLine}{OrderNumbers}", missedOrders.Count, Environment.NewLine,
                missedOrders.Select(x => x.ToString()).Join(Environment.NewLine));
        }

        foreach (var order in missedOrders)
        {
            ProcessOrder(order.ExtId, o => o.State = OrderStates.Done);
        }
    }

    /// <summary>
    /// The ext ID comes from the client order ID when it decodes for this API type, otherwise from
    /// the exchange order ID. Every field is overwritten and the state is forced to Active, since
    /// the snapshot holds only open orders.
    /// </summary>
    private void ProcessOrderInOrderSnapshot(ApiTypes apiType, string portfolio, Rest.Model.Order.OrderData data, List<Order> missedOrders)
    {
        var instrument = GetInstrument(data.Symbol, apiType);
        var extId = data.ClientOrderId.ToExtId(apiType) ?? data.OrderId;

        ProcessOrder<BaseResponse>(portfolio, instrument, extId, null, (_, isNew, item) =>
        {
            item.Id = data.OrderId.ToInvariantString();
            item.ExtId = extId;
            item.Time = data.Time;
            item.Direction = data.Side.ToOrderDirection();
            item.Price = data.Price;
            item.Type = data.Type.ToOrderType();
            item.QuantityToFill = data.OriginalQuantity;
            item.Unfilled = data.OriginalQuantity - data.ExecutedQuantity;
            item.State = OrderStates.Active;

            if (item.Type == OrderTypes.Stop || item.Type == OrderTypes.StopLimit)
            {
                item.TriggerPrice = data.StopPrice;
            }

            if (data.TimeInForce.HasValue)
            {
                item.ExpiryDate = data.TimeInForce.ToDateTime();
            }

            missedOrders.Remove(item);

            return isNew;
        });
    }

    /// <summary>
    /// Rejected executions are ignored here. The ext ID is taken from the original client ID, then
    /// the new client ID, then the exchange order ID, so a cancel reply maps to the order it
    /// cancels. Direction and quantity are set only for an order not yet known locally.
    /// </summary>
    private void ProcessOrderTradeUpdate(ApiTypes apiType, IOrderTradeData data)
    {
        if (data.ExecutionType == ExecutionTypes.Rejected)
        {
            return;
        }

        if (data.OrderStatus == OrderStatuses.PendingCancel)
        {
            this.LogInfo("Order cancelling ожидает подтверждения...");
        }

        var portfolio = GetPortfolioName(apiType);
        var instrument = GetInstrument(data.Symbol, apiType);
        var extId = data.OriginalClientOrderId.ToExtId(apiType)
                    ?? data.NewClientOrderId.ToExtId(apiType)
                    ?? data.OrderId;

        ProcessOrder<BaseResponse>(portfolio, instrument, extId, null, (_, isNew, item) =>
        {
            item.Id = data.OrderId.ToInvariantString();
            item.Time = data.TimeStamp.ToUniversalTime();
            item.Type = data.Type.ToOrderType();
            item.Price = data.Price;

            if (isNew)
            {
                item.ExtId = extId;
                item.Direction = data.Side.ToOrderDirection();
                var quantity = Math.Abs(data.Quantity);
                item.QuantityToFill = quantity;
                item.Unfilled = quantity;
            }

            if (data.StopPrice != null)
            {
                if (item.Type == OrderTypes.Stop || item.Type == OrderTypes.StopLimit)
                {
                    item.TriggerPrice = data.StopPrice.Value;
                }
            }

            if (data.TimeInForce.HasValue)
            {
                item.ExpiryDate = data.TimeInForce.ToDateTime();
            }

            // A partial fill subtracts only the last fill. For example, 5 unfilled with a fill of
            // 2 leaves 3. An expired stop or stop-limit with no expiry date stays Active, while
            // other expired orders become Done. After any status change, the portfolio's available
            // balance is recomputed.
            switch (data.OrderStatus)
            {
                case OrderStatuses.New:
                    item.State = OrderStates.Active;
                    item.Unfilled = Math.Abs(data.Quantity);
                    break;
                case OrderStatuses.PartiallyFilled:
                    item.State = OrderStates.Active;
                    item.Unfilled -= data.QuantityOfLastFilledTrade;
                    break;
                case OrderStatuses.Filled:
                    item.State = OrderStates.Done;
                    item.Unfilled = 0;
                    break;
                case OrderStatuses.Canceled:
                    item.State = OrderStates.Done;
                    break;
                case OrderStatuses.PendingCancel:
                    item.State = OrderStates.Active;
                    break;
                case OrderStatuses.Rejected:
                    item.State = OrderStates.Failed;
                    break;
                case OrderStatuses.Expired:
                    if (item.Type is OrderTypes.Stop or OrderTypes.StopLimit)
                    {
                        if (item.ExpiryDate == null)
                        {
                            item.State = OrderStates.Active;
                            break;
                        }
                    }

                    item.State = OrderStates.Done;
                    break;
            }

            item.Portfolio.BalanceAvailable = GetTradingBalance(item.Portfolio);
        });

        // A trade record is created only for Trade executions, keyed by the ext ID and the trade
        // ID, with the fill price, volume and commission.
        if (data.ExecutionType != ExecutionTypes.Trade)
            return;

        ProcessMyTrade<BaseResponse>(extId, data.TradeId.ToInvariantString(), null, (_, item) =>
        {
            item.IsMaker = data.IsBuyerMaker;
            item.Price = data.PriceOfLastFilledTrade;
            item.Time = data.TimeStamp;
            item.Volume = data.QuantityOfLastFilledTrade;
            item.Commission = data.Commission;
            item.CommissionCurrency = data.CommissionAsset;
        });
    }

    /// <summary>
    /// Maps the platform order type to the exchange type for the API. Futures stops go out as
    /// stop-market orders and futures stop-limits as stop orders. Spot stops become stop-loss-limit
    /// orders with a limit price SafeSpreadForStopLimit ticks beyond the trigger. For example, a
    /// buy triggered at 100 with a spread of 10 and a tick of 0.01 gets a limit of 100.1, and a
    /// sell gets 99.9.
    /// </summary>
    private void ApplyOrderData(NewOrder command, Order order, ApiTypes apiTypes)
    {
        switch (order.Type)
        {
            case OrderTypes.Market:
                command.Type = Common.OrderTypes.Market;
                break;
            case OrderTypes.Limit:
                command.Type = Common.OrderTypes.Limit;
                command.Price = order.Price;
                command.TimeInForce = order.TimeInForce.ToBinanceTimeInForce();
                break;
            case OrderTypes.StopLimit:
                command.Type = apiTypes == ApiTypes.Futures ? Common.OrderTypes.Stop : Common.OrderTypes.StopLossLimit;
                command.Price = order.Price;
                command.StopPrice = order.TriggerPrice;
                command.TimeInForce = order.TimeInForce.ToBinanceTimeInForce();
                break;
            case OrderTypes.Stop:
                if (apiTypes == ApiTypes.Futures)
                {
                    command.Type = Common.OrderTypes.StopMarket;
                    command.StopPrice = order.TriggerPrice;
                }
                else
                {
                    command.Type = Common.OrderTypes.StopLossLimit;
                    command.Price = order.TriggerPrice +
                                    ((order.Direction == OrderDirections.Buy ? 1 : -1) * SafeSpreadForStopLimit) *
                                    order.Security.TickSize;
                    command.StopPrice = order.TriggerPrice;
                    command.TimeInForce = order.TimeInForce.ToBinanceTimeInForce();
                }

                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(order.Type), order.Type, null);
        }

        // Spot post-only replaces the chosen type with limit-maker, after the switch. Futures
        // post-only instead sets time in force to GTX and keeps the type.
        if (order.ExtendedOptions is BinanceSpotOrderFlags spotOrderFlags)
        {
            if (spotOrderFlags.PostOnly)
            {
                command.Type = Common.OrderTypes.LimitMaker;
            }
        }

        if (order.ExtendedOptions is BinanceFuturesOrderFlags futuresOrderFlags)
        {
            if (futuresOrderFlags.PostOnly)
            {
                command.TimeInForce = Common.TimeInForce.Gtx;
            }
        }

        if (order.ExtendedOptions is BinanceFuturesOrderFlags futuresOrderFlags2 && futuresOrderFlags2.ReduceOnly ||
            order.ExtendedOptions is BinanceFuturesMarketOrderFlags futuresMarketOrderFlags && futuresMarketOrderFlags.ReduceOnly)
        {
            command.ReduceOnly = true;
        }

        // The trigger price source is set only for futures stop orders that specify one. Values
        // other than Last and Mark throw.
        if (apiTypes == ApiTypes.Futures && order.IsStopOrder() && order.TriggerPriceType != TriggerPriceType.None)
        {
            command.StopPriceTriggerPriceType = order.TriggerPriceType switch
            {
                TriggerPriceType.Last => StopPriceTriggerPriceType.Last,
                TriggerPriceType.Mark => StopPriceTriggerPriceType.MarkPrice,
                _ => throw new ArgumentOutOfRangeException(nameof(order.TriggerPriceType))
            };
        }
    }
}
