/*
 * Connects a trading-platform connector base to Bitget perpetual futures. OnConnect opens a
 * websocket, sends a signed login, loads symbols and then reports success. Orders, cancels and
 * margin or leverage changes go out as HTTP requests signed by CreateSignature. Security search
 * builds Security objects from the static BitgetConstants.Instruments table. Portfolio and
 * position refreshes query account endpoints under per-endpoint rate limiters, keep only margin
 * coins with free balance, and pass the results to the base Process* methods. State is shared
 * through BitgetStatus, the cancellation token sources and _ws; OnSendHeartbeat and OnDisconnect
 * use the _ws that OnConnect creates.
 */
using System.Collections.Concurrent;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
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

public partial class BitgetConnector : AsyncConnector<string, string>
{
    #region Properties

    #region OBVENOMandatory

    /// <summary>
    /// Returned unchanged for every security by OnGetSecurityTradingOptions.
    /// </summary>
    private readonly BitgetSecurityTradingOptions SecurityTradingOptions;

    /// <summary>
    /// Supplies the websocket URL, key, passphrase and secret read by OnConnect, LogIn,
    /// CreateWsRequest and CreateSignature.
    /// </summary>
    public BitgetApiSettings ApiSettings;

    /// <summary>
    /// CleanUp cancels its pending requests, so any in-flight REST call ends when the connection is
    /// torn down.
    /// </summary>
    private readonly HttpClient http;

    /// <summary>
    /// IsBitgetSecurity matches a security against the values of this map, not its keys.
    /// </summary>
    private readonly Dictionary<string, string> SubscriptionPairMapping;

    private readonly Dictionary<string, string[]> IMsgProcessingMapping;

    /// <summary>
    /// Started per security only when a MarketDepth subscription arrives.
    /// </summary>
    private readonly DomBuilder DomBuilder;

    /// <summary>
    /// Keyed by instrument name; GetSecurityLeverage writes the leverage range together with the
    /// instrument's supported margin coins.
    /// </summary>
    private readonly ConcurrentDictionary<string, BitgetInstrumentLeverageInfo> _leverages;

    private readonly BaseLoggerSource logger;

    #endregion

    /// <summary>
    /// Read only by IsSupportedServerOCO in this file.
    /// </summary>
    private readonly bool _emul;

    /// <summary>
    /// Each endpoint group has its own limiter, passed into the send helpers. For example,
    /// _rateGatePortfolio is shared by GetPortfolio, GetBalance and UpdatePositions, and
    /// _rateGatePositions is used by GetPositions.
    /// </summary>
    private readonly RateLimiter _rateGateOrder;
    private readonly RateLimiter _rateGateOrderContract;
    private readonly RateLimiter _rateGateOrderCancels;
    private readonly RateLimiter _rateGateOrderFills;
    private readonly RateLimiter _rateGateAccounts;
    private readonly RateLimiter _rateGateAccountsLimit;
    private readonly RateLimiter _rateGatePositions;
    private readonly RateLimiter _rateGateSymbols;
    private readonly RateLimiter _rateGateSymbolLeverage;
    private readonly RateLimiter _rateGateSymbolMarginMode;
    private readonly RateLimiter _rateGateCurrentOrders;
    private readonly RateLimiter _rateGateMaxOpen;
    private readonly RateLimiter _rateGateHistoryFills;
    private readonly RateLimiter _rateGatePortfolio;
    private readonly (decimal, decimal) _comissionRange;

    private readonly BitgetJsonConverter _jsonConverter;

    #region Capabilities

    public override bool IsSupportedMaxOrderCalculation => false;

    /// <summary>
    /// Server-side OCO is reported as supported exactly when _emul is set.
    /// </summary>
    public override bool IsSupportedServerOCO => _emul;

    public override bool IsSupportedStopOrders => true;

    public override bool IsSupportedTradingFunctions => true;

    public override bool IsSupportedRussianMarket => false;

    public override bool IsSupportedAmericanFutures => false;

    public override bool IsSupportedAmericanStocks => false;

    public override bool IsSupportedCrypto => true;

    #endregion

    #region ConnectionStatus

    /// <summary>
    /// Set to Connecting in OnConnect and to Disconnecting in OnDisconnect and CleanUp.
    /// OnSearchSecuritiesAsync does nothing unless it is Connected. OnConnect skips its success
    /// report if it is Disconnected.
    /// </summary>
    private BitgetConnectionStatus BitgetStatus;

    /// <summary>
    /// Cleared at the start of every connect attempt.
    /// </summary>
    private Exception LastException;

    /// <summary>
    /// A new source is created on each connect and passed to ConnectAsync. Cancelling it in
    /// OnDisconnect or CleanUp aborts the connect.
    /// </summary>
    public CancellationTokenSource _disconnectToken;

    private CancellationTokenSource _bitgetWebsocketConnectToken;

    private HashSet<string> _pendingRequests;

    #endregion

    #region Socket

    private Task _subscriptionTask;

    /// <summary>
    /// OnConnect cancels it if it is not already cancelled, ending work tied to the previous
    /// session before the new socket connects.
    /// </summary>
    private CancellationTokenSource _cts;

    private ObvenoWebSocket _ws;

    /// <summary>
    /// Completed with the socket at the end of OnConnect. TrySetResult returns false instead of
    /// throwing when the task is already completed.
    /// </summary>
    private TaskCompletionSource<ObvenoWebSocket> _connectedTask;

    #endregion

    #endregion

    protected override ISecurityTradingOptions OnGetSecurityTradingOptions(Security security)
    {
        return SecurityTradingOptions;
    }

    protected override void PositionPnLChanged(Position position)
    {
        // Routes the change to ProcessPortfolio keyed by the position's account ID, passed for
        // both arguments, with an update action that has an empty body.
        ProcessPortfolio(position.Portfolio.AccountID, position.Portfolio.AccountID, portfolio =>
        {
        });
    }


    protected override ISecurityPositionManager CreatePositionManager(Position position)
    {
        // The position manager computes both opened and closed PnL for each position it is created
        // for.
        return new SecurityPositionManager(this, position)
        {
            CalculateOpenedPnL = true,
            CalculateClosedPnL = true
        };
    }

    protected override async void OnSendHeartbeat()
    {
        // The ping is sent only while the socket has not completed; after a close, no heartbeat
        // goes out.
        if (!_ws.IsCompleted)
        {
            await _ws.SendTextAsync(BitgetConstants.Ping);
            this.LogInfo("Sent Heartbeat");
        }
    }

    protected override async void OnConnect()
    {
        // The order below matters: create the socket, attach handlers, connect, log in, load
        // symbols, and only then report success and complete _connectedTask.
        this.LogInfo($"Attempting to connect to Bitget OM ${ApiSettings.WebSocketUrl}");
        BitgetStatus = BitgetConnectionStatus.Connecting;
        var uri = new Uri(ApiSettings.WebSocketUrl);

        _ws = new ObvenoWebSocket(uri);
        // Paired with OnSubscribeSocket(false) in CleanUp.
        OnSubscribeSocket(true);
        _disconnectToken = new CancellationTokenSource();

        if (!_cts.IsCancellationRequested)
            _cts.Cancel();

        LastException = null;
        await _ws.ConnectAsync(_disconnectToken.Token); //тут уже коннект серверный.
        // Login is sent over the socket, so it has to wait until ConnectAsync has finished.
        await LogIn();
        await GetSymbols();
        // A disconnect that happens during the awaits above sets the status away from Connecting.
        // In that case, or if the socket is no longer open, no success is reported.
        if (_ws.IsOpen() && BitgetStatus != BitgetConnectionStatus.Disconnected)
            ProcessConnectSuccess();
        // Registered on the new socket object after connecting. A later reconnect builds a fresh
        // ObvenoWebSocket, so this handler is not stacked on the same instance.
        _ws.OnClose += () => Disconnect();
        _connectedTask.TrySetResult(_ws);
    }

    protected override async Task OnCancelOrderAsync(Order order, long extId)
    {
        // The margin coin, product type and raw symbol are all derived from the security code; the
        // exchange identifies the order by ServerOrderId.
        var request = new BitgetCancelOrderRequest()
        {
            MarginCoin = GetCoinFromSecId(order.SecurityCode),
            OrderId = order.ServerOrderId,
            ProductType = GetProductType(order.SecurityCode),
            Symbol = GetRawSecurityFromCode(order.SecurityCode)
        };
        var responce =
            await SendOrderCancel<BitgetPlaceOrderResponse>(HttpMethod.Post, BitgetConstants.HttpOrderCancel, request);
    }

    protected override void OnDisconnect()
    {
        // Unlike CleanUp, this cancels _disconnectToken without checking it first. It also stops
        // the socket and resets connection state instead of detaching the socket handlers.
        _disconnectToken.Cancel();
        _bitgetWebsocketConnectToken.Cancel();
        _cts.Cancel();
        BitgetStatus = BitgetConnectionStatus.Disconnecting;
        _ws.Stop();
        ResetConnectionState();
    }

    protected override async Task OnRegisterOrderAsync(Order order)
    {
        // Every order is placed in crossed margin mode. Numeric fields are sent as strings.
        // ClientOrderId carries the platform's ExternalId so the exchange order can be matched
        // back to the order.
        var request = new BitgetPlaceOrderRequest
        {
            MarginCoin = GetCoinFromSecId(order.SecurityCode),
            MarginMode = MarginMode.Crossed.ToString(),
            OrderType = BitgetUtils.OrderTypeConvert(order.Type),
            PresetStopLossPrice = order.StopLoss.ToString(),
            PresetStopSurplusPrice = order.TakeProfit.ToString(),
            Price = order.Price.ToString(),
            ProductType = GetProductType(order.SecurityCode),
            Side = BitGetSide(order.Direction),
            Size = order.QuantityToFill.ToString(),
            Symbol = GetRawSecurityFromCode(order.SecurityCode),
            TimeInForce = order.TimeInForce.ToTif(),
            ClientOrderId = order.ExternalId.ToString(),
        };
        var responce = await SendOrderRequest<BitgetPlaceOrderResponse>(HttpMethod.Post,
            BitgetConstants.HttpPlaceOrder, request);
    }

    /// <summary>
    /// The single-id overload searches by code, restricted to crypto.
    /// </summary>
    protected override void OnSearchSecurities(string securityId) => OnSearchSecurities(new SecurityFilter
        { Code = securityId, Type = SecType.Crypto });

    protected override async Task OnSearchSecuritiesAsync(SecurityFilter filter)
    {
        if (BitgetStatus != BitgetConnectionStatus.Connected)
            return;

        if (filter.Type != SecType.Crypto && filter.Type != null)
        {
            // A filter for any type other than crypto is answered with an empty list, so the
            // caller still gets a reply.
            ProcessSecurities(null, new List<Security>(30), true);
            return;
        }

        //If no filter passed
        if (filter.Text == null && filter.Code == null)
        {
            // With neither text nor code set, the full symbol list is reloaded instead of
            // filtered.
            await GetSymbols();
            return;
        }

        // A search that has only Code set (as the single-id overload makes) is filtered by the
        // code in place of the text.
        var bitInstruments = BitgetConstants.Instruments.Where(q =>
            q.Key.Contains(filter?.Text ?? filter?.Code ?? string.Empty, StringComparison.OrdinalIgnoreCase) ||
            q.Value.DisplayName.Contains(filter?.Text ?? filter?.Code ?? string.Empty, StringComparison.OrdinalIgnoreCase)).ToList();

        // The matches are turned into Security objects one by one; every one of them is included
        // in the single ProcessSecurities call at the end.
        var secCount = bitInstruments.Count;
        var securities = new List<Security>(30);
        for (int i = 0; i < secCount; i++)
        {
            var item = bitInstruments[i];
            this.LogInfo($"i = {i}; sec = {item.Key}; filter = {filter.Text}");
            var displayName = item.Value.DisplayName;

            // Inserts the display name four characters from the end of the upper-cased key. For
            // example, key "btcusdt" (length 7) becomes "BTC" + displayName + "USDT". Keys shorter
            // than four characters make Insert throw.
            var finalName = item.Key.ToUpper().Insert(item.Key.Length - 4, displayName);
            // Only the first supported margin coin is used. If the instrument has none, it is null
            // and interpolates as an empty string in Code.
            var marginCoin = item.Value.SupportMarginCoins.FirstOrDefault();
            var secItem = new Security
            {
                UpdatedDate = DateTime.Now.ToUniversalTime(),
                SecurityId = GetSecurityIdFromInstData(item.Key, marginCoin),
                Code = item.Key.ToUpper().Insert(item.Key.Length - 4, $"{PerpFuturesIndicator}{marginCoin}"),
                Decimals = item.Value.PricePlace,
                Currency = marginCoin,
                Name = $"{finalName} {PerpFuturesIndicator}",
                LotSize = item.Value.QuantityMultiplier,
                MinPriceStep = 1 / (decimal)Math.Pow(10, item.Value.PricePlace),
                BestBidPrice = item.Value.ClosingPrice,
                BestAskPrice = item.Value.ClosingPrice,
                TickSize = 1 / (decimal)Math.Pow(10, item.Value.PricePlace),
                CreatedDate = DateTime.Now.ToUniversalTime(),
                QuoteCurrency = "USDT",
                ExtendedTradeDailyInfo = new ExtendedTradeDailyInfo(),
                Exchange = new OBVENO.DataFeedsCore.Exchange
                    { Country = "US", Code = FeedName, Rank = 100, Name = "BITGET" },
                ExpirationDate = null,
                Board = Board.MOEX,
                PaperLotVolume = Convert.ToInt32(item.Value.QuantityMultiplier),
            };

            securities.Add(secItem);
        }

        ProcessSecurities(null, securities, true);
    }

    protected override async Task OnSubscribeMarketDataAsync(Security security,
        SubscriptionType subscriptionTypes)
    {
        // Only the MarketDepth flag triggers work here; other requested flags are not acted on by
        // this method.
        if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
            await DomBuilder.StartDom(security);
    }

    protected override Task OnUnsubscribeMarketDataAsync(Security security,
        SubscriptionType subscriptionTypes)
    {
        // The security is unlinked by calling LinkSecurity with false for the given subscription
        // types.
        LinkSecurity(security, subscriptionTypes, false);
        return Task.CompletedTask;
    }


    protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
    {
        // Portfolio account IDs are margin-coin names; GetPositions passes AccountID in place of a
        // coin. A security is therefore offered only the portfolios whose coin its market
        // supports, and falls back to the base list otherwise.
        if (security.Parent is null)
            return base.OnGetPortfolios(security);

        var market = security.Parent as BitgetMarket;
        var marginCoins = market?.SupportMarginCoins;
        if (marginCoins is null || !marginCoins.Any())
            return base.OnGetPortfolios(security);

        return Portfolios.Where(p => marginCoins.Contains(p.AccountID));
    }

    protected override async Task OnChangeMarginParametersAsync(Position position, bool? isIsolated, decimal? leverage)
    {
        var name = position.Security.Code;
        var secList = await GetSymbols();
        // First throws if no loaded market's Name equals the security code. The cast yields null
        // when the match is not a BitgetMarket.
        var market = secList.First(m => m.Name == name) as BitgetMarket;
        var marginCoin = position.Portfolio.AccountID;

        // Margin mode is changed before leverage. A failure throws, so the leverage change is not
        // attempted.
        if (isIsolated is not null)
        {
            var setMarginModeRes = 
                await SetMarginMode(name, position.Portfolio.AccountID, (bool)isIsolated);
            if (setMarginModeRes.Msg != BitgetConstants.Ok)
            {
                var rejectReason =
                    $"{setMarginModeRes.Msg}, Code={setMarginModeRes.Code}";
                this.LogError(rejectReason);
                throw new Exception(rejectReason);
            }
        }

        // A null leverage means only the margin mode was requested.
        if (leverage is null)
            return;

        // A Sell position sets the short side; every other direction sets the long side.
        var direction = position.Direction == OrderDirections.Sell
            ? TradeDirection.Short
            : TradeDirection.Long;
        var setMarginRes = await SetInstrumentLeverage(name, position.Portfolio.AccountID, (decimal)leverage, direction);
        var maxLeverage = market?.MaxLeverage;
        // A failed leverage change throws: with the market maximum when the requested value exceeds
        // it, otherwise with the exchange's message.
        if (setMarginRes.Msg != BitgetConstants.Ok)
        {
            // If maxLeverage is null, the lifted comparison is false and the exchange message is
            // used. For example, leverage 150 against a maximum of 125 picks the maximum message.
            var rejectReason = leverage > maxLeverage
                ? $"New leverage must be lower then or equal maxLeverage. Code={setMarginRes.Code}, maxLeverage={maxLeverage}"
                : $"{setMarginRes.Msg}, Code={setMarginRes.Code}";
            this.LogError(rejectReason);
            throw new Exception(rejectReason);
        }
    }

    private async Task LogIn()
    {
        // The login signature uses a timestamp in seconds, while REST signing in CreateSignature
        // uses milliseconds.
        var timestamp = ApiHelpers.GetTimestampSeconds();
        var sign = ApiHelpers.GenerateWsLoginSig(timestamp, ApiSettings);
        var request = new BitgetSocketLoginRequest
        {
            ApiKey = ApiSettings.Key,
            Passphrase = ApiSettings.PassPhrase,
            Timestamp = timestamp,
            Sign = sign
        };

        // The request is only sent here; no reply is awaited before OnConnect moves on to
        // GetSymbols.
        await _ws.SendAsync(request);
    }

    private string GetSecurityId(string instrumentName)
    {
        // Concatenating with an empty string returns the name's text, or "" when the name is null.
        return "" + instrumentName;
    }

    private void CheckAndSubscribeMissingPositions(IEnumerable<Position> positions)
    {
        foreach (var position in positions)
        {
            var subType = GetCurrentSubscription(position.Security);
            // HasFlag on the combined value is true only when both bits are set. A security
            // subscribed to MarketData alone therefore still reaches SubscribeToMarketData.
            if (!subType.HasFlag(SubscriptionType.ExchangeInfo) &&
                !subType.HasFlag(SubscriptionType.MarketData | SubscriptionType.MarketDepth))
            {
                SubscribeToMarketData(position.Security, SubscriptionType.MarketData);
            }
        }
    }

    private void CleanUp()
    {
        // Checked first so a source already cancelled by OnDisconnect is left alone.
        if (!_disconnectToken.IsCancellationRequested)
            _disconnectToken.Cancel();
        _bitgetWebsocketConnectToken.Cancel();
        _cts.Cancel();

        http.CancelPendingRequests();
        BitgetStatus = BitgetConnectionStatus.Disconnecting;
        // Detaches the socket handlers attached by OnConnect; the socket itself is not stopped
        // here.
        OnSubscribeSocket(false);
    }

    private void ProcessAccount(BitgetPortfolioResponse accounts)
    {
        if (accounts is null)
            return;
        // Only a response whose Msg equals BitgetConstants.Ok has its entries turned into margin
        // blocks; any other message is logged.
        if (accounts.Msg == BitgetConstants.Ok)
            ProcessTradableAssets(accounts.Data);
        else
            this.LogError("Msg: " + accounts.Msg);
    }

    private async Task GetPortfolio()
    {
        var accounts = await SendWsAccountRequest<BitgetPortfolioResponse>(HttpMethod.Get,
            BitgetConstants.HttpPortfolio,
            _rateGatePortfolio);

        var supportedMarginCoins = GetSupportMarginCoins();

        // A coin passes only if it is supported, nothing is locked, and AvailableBalance,
        // Available and MaxTransferOut are all positive. ToArray runs the Select, so every
        // per-coin request has started before WhenAll.
        var validMarginCoinRequests = accounts?.Data?
            .Where(p => supportedMarginCoins.Any(s =>
                string.Equals(s, p.MarginCoin, StringComparison.CurrentCultureIgnoreCase) &&
                p.Locked == 0 && p.AvailableBalance > 0 && p.Available > 0 && p.MaxTransferOut > 0))
            .Select(p => GetAccountInstrument(p.MarginCoin, p.MarginCoin))
            .ToArray();

        var accs = new BitgetPortfolioResponse();
        if (validMarginCoinRequests?.Any() is true)
        {
            // The per-coin requests run in parallel. Each one may retry internally for about three
            // seconds.
            var validMarginCoinResponses = await Task.WhenAll(validMarginCoinRequests);
            accs.Msg = accounts.Msg;
            // A supported coin survives only if some per-coin response returned data with exactly
            // that MarginCoin.
            var validMarginCoins =
                supportedMarginCoins.Where(m => validMarginCoinResponses.Any(v => v.Data?.MarginCoin == m));
            // Reapplies the balance filter, now restricted to coins confirmed by the second round.
            // With no candidates, an empty response is passed on.
            accs.Data = accounts?.Data?
                .Where(p => validMarginCoins.Any(s =>
                    string.Equals(s, p.MarginCoin, StringComparison.CurrentCultureIgnoreCase) &&
                    p.Locked == 0 && p.AvailableBalance > 0 && p.Available > 0 && p.MaxTransferOut > 0))
                .ToArray(); 
        }

        ProcessAccount(accs);
    }

    private void ProcessTradableAssets(IEnumerable<PortfilioInfo> assets)
    {
        foreach (var asset in assets)
        {
            // Each asset is converted by ToMarginBlock and processed on its own.
            ProcessMarginBlock(BitgetExtensions.ToMarginBlock(asset));
        }
    }

    private async Task FetchLeverages()
    {
        var secs = Securities;
        // Leverages are fetched one security at a time, each awaited, so requests do not pile up
        // against the limiter.
        foreach (var sec in secs)
        {
            await GetSecurityLeverage(sec);
        }
    }

    private bool IsBitgetSecurity(Security security)
    {
        return SubscriptionPairMapping.ContainsValue(security.Code);
    }

    private async Task GetSecurityLeverage(Security security)
    {
        var instrumentName = security.Code;
        // Securities absent from the instrument table are skipped without a request.
        if (BitgetConstants.Instruments.All(p => p.Key != instrumentName))
            return;

        var leverage = await GetLeverage(instrumentName);

        // On failure the previous _leverages entry, if any, is kept.
        if (leverage is null)
            return;

        var marginCoins = BitgetConstants.Instruments[instrumentName].SupportMarginCoins;

        _leverages[instrumentName] = new BitgetInstrumentLeverageInfo(leverage, marginCoins);
    }

    private async Task<LeverageRange> GetLeverage(string instrumentName)
    {
        try
        {
            var responce = await GetSymbolLeverage(instrumentName);
            // Single throws when Data is empty or holds more than one entry. That case and any
            // request error end in the catch, which returns null.
            var data = responce.Data.Single();

            return new LeverageRange
            {
                MinLeverage = data.MinLeverage,
                MaxLeverage = data.MaxLeverage,
            };
        }
        catch (Exception ex)
        {
            this.LogError(ex.Message);
            return null;
        }
    }

    private async Task<BitgetAccountResponse> GetAccountInstrument(string marginCoin, string symbol)
    {
        // Passes 3000 to the send helper along with the account limiter.
        async Task<BitgetAccountResponse> SendWsRequest() => await SendWsAccountRequest<BitgetAccountResponse>(HttpMethod.Get,
            $"{BitgetConstants.HttpAccount}?symbol={symbol}&marginCoin={marginCoin}",
            _rateGateAccounts, 3000);

        // Retries while the response has no Data, up to maxAttempts times, pausing 1 s after every
        // empty reply, including the last. With three empty replies it waits about 3 s and returns
        // the third reply, still without Data.
        async Task<BitgetAccountResponse> SendWsRequestRetriable(Func<Task<BitgetAccountResponse>> sendWsRequest, int maxAttempts) 
        {
            BitgetAccountResponse result = null;
            for (int i = 0; i < maxAttempts; i++)
            {
                result = await sendWsRequest();
                if (result.Data != null)
                    break;

                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            return result;
        } 

        BitgetAccountResponse accountInstrument =
            await SendWsRequestRetriable(SendWsRequest, 3);
        return accountInstrument;
    }

    private async Task UpdatePositions()
    {
        var portfolios = Portfolios.ToArray();
        var positions = new List<SymbolPosition>();

        for (int i = 0; i < portfolios.Length; i++)
        {
            var portfolio = portfolios[i];

            // If the limiter refuses, its exception is thrown. Positions gathered for earlier
            // portfolios are discarded and none are processed.
            if (_rateGatePortfolio.TryDo(out var limitException))
            {
                // The semaphore serialises position requests with other portfolio requests. It is
                // released even if GetPositions throws, so a later update does not wait forever.
                PortfolioRequestSemaphore.Wait();
                AllPositionsResponse pos;
                try
                {
                    // The portfolio's AccountID is used as both product type and margin coin.
                    pos = await GetPositions(portfolio.AccountID, portfolio.AccountID);
                }
                finally
                {
                    PortfolioRequestSemaphore.Release();
                }
                // A null response or null Data counts as no positions.
                positions.AddRange(pos?.Data ?? Array.Empty<SymbolPosition>());
            }
            else
            {
                throw limitException;
            }
        }

        // Positions are processed only after every portfolio has been queried.
        foreach (var pb in positions)
        {
            ProcessMyPosition(pb.ToWsPosition());
        }
    }

    private async Task GetOrdersOnInit()
    {
        // Orders are fetched before the portfolio check, so the request is made even when the
        // method then returns early.
        var orders = await GetOrders();
        var tradableInstruments = Portfolios.ToArray();

        if (tradableInstruments.Length == 0)
        {
            this.LogError("You have not selected any portfolios for trading");
            return;
        }

        if (orders.Count == 0)
            return;

        // Uses the overload that takes the fetched orders.
        await UpdatePositions(orders);
    }

    private async Task FetchOrderHistory()
    {
        // Null and empty histories both return without processing.
        var histOrders = await GetOrdersHistory();
        if (histOrders?.Count == 0)
            return;

        if (histOrders is null)
            return;

        var addedFills = CreateHistoricalFill(histOrders);
        // Fills are reported only when CreateHistoricalFill produced at least one.
        if (addedFills?.Count > 0)
            ProcessMyFills(addedFills);
    }

    #region Security

    private async Task<SymbolLeverageResponce> GetSymbolLeverage(string symbol)
    {
        var responce =
            await SendWsAccountRequest<SymbolLeverageResponce>(HttpMethod.Get,
                $"{BitgetConstants.HttpSymbolLeverage}?symbol={symbol}", _rateGateSymbolLeverage);

        return responce;
    }

    private async Task<MaxOrderResponse> GetMaxOpenOrder(string symbol, string marginCoin, decimal leverage,
        decimal amountS, decimal amountL)
    {
        var responce = await SendWsAccountRequest<MaxOrderResponse>(HttpMethod.Get,
            $"{BitgetConstants.HttpMaxOpenOrders}?symbol={symbol}&productType={marginCoin}&openPriceS={leverage}&openPriceL={leverage}&leverage={amountS}&openAmount={amountS}&openAmount={amountL}",
            _rateGateMaxOpen);

        return responce;
    }


    #endregion

    #region Portfolio

    private async Task<BitgetBalancesResponse> GetBalance()
    {
        // Uses the same endpoint and limiter as GetPortfolio but reads the reply as a balances
        // response.
        return await SendWsAccountRequest<BitgetBalancesResponse>(HttpMethod.Get, BitgetConstants.HttpPortfolio,
            _rateGatePortfolio);
    }

    #endregion

    #region Position

    private async Task<AllPositionsResponse> GetAllPositions(string productType)
    {
        // Queries positions by product type alone, under its own limiter.
        var responce = await SendWsAccountRequest<AllPositionsResponse>(HttpMethod.Get,
            $"{BitgetConstants.HttpAccounts}?productType={productType}", _rateGateAccountsLimit);

        return responce;
    }

    private async Task<AllPositionsResponse> GetPositions(string productType, string marginCoin)
    {
        var responce = await SendWsAccountRequest<AllPositionsResponse>(HttpMethod.Get,
            $"{BitgetConstants.HttpAllPositions}?productType={productType}&marginCoin={marginCoin}",
            _rateGatePositions);

        return responce;
    }

    #endregion

    #region Order

    /// <summary>
    /// Sets margin mode for a given symbol.
    /// <see href="https://www.bitget.com/api-doc/contract/account/Change-Margin-Model"/>.
    /// </summary>
    /// <param name="marginCoin">Margin coin e.g. USDT</param>
    /// <param name="isIsolated">True for isolated, false for crossed</param>
    private async Task<BitgetChangeMarginModeResponse> SetMarginMode(string symbol, string marginCoin,
        bool isIsolated)
    {
        // The product type is derived from the symbol; the mode is sent as "isolated" or
        // "crossed".
        var request = new BitgetChangeMarginModeRequest
        {
            Symbol = symbol,
            MarginCoin = marginCoin,
            ProductType = GetProductType(symbol),
            MarginMode = isIsolated ? "isolated" : "crossed",
        };
        var responce =
            await SendChangeMarginModeRequest<BitgetChangeMarginModeResponse>(HttpMethod.Post,
                BitgetConstants.HttpSetMarginMode, request);

        return responce;
    }

    /// <summary>
    /// Sets leverage for a given symbol.
    /// <see href="https://www.bitget.com/api-doc/contract/account/Change-Leverage"/>.
    /// </summary>
    /// <param name="marginCoin">Margin coin e.g. USDT</param>
    private async Task<BitgetChangeMarginResponse> SetInstrumentLeverage(string symbol, string marginCoin,
        decimal leverage, TradeDirection direction)
    {
        // HoldSide is the lower-cased direction name, "short" or "long".
        var request = new BitgetChangeMarginRequest
        {
            Symbol = symbol,
            MarginCoin = marginCoin,
            Leverage = leverage,
            HoldSide = direction == TradeDirection.Short
                ? TradeDirection.Short.ToString().ToLower()
                : TradeDirection.Long.ToString().ToLower(),
            ProductType = GetProductType(symbol)
        };
        var responce =
            await SendLeverageChangeWSRequest<BitgetChangeMarginResponse>(HttpMethod.Post,
                BitgetConstants.HttpChangeMargin, request);

        return responce;
    }

    private HttpRequestMessage CreateWsRequest(HttpMethod method, string requestUrl, string message)
    {
        var request = new HttpRequestMessage(method, requestUrl);
        // GET requests are signed with an empty body, since they carry none; other methods sign
        // the given message.
        var (timestamp, sign) = CreateSignature(method, requestUrl,
            method == HttpMethod.Get ? string.Empty : message);

        if (requestUrl == "" || requestUrl == "")
            request.Headers.Add("", "");

        request.Headers.Add("", ApiSettings.Key);
        request.Headers.Add("", sign);
        request.Headers.Add("", ApiSettings.PassPhrase);
        request.Headers.Add("", timestamp.ToString());
        request.Headers.Add("", "");

        return request;
    }

    private (long, string) CreateSignature(HttpMethod method, string requestUrl, string body)
    {
        // The same millisecond timestamp goes into the signed message and is returned, so the
        // timestamp sent with the request matches what was signed.
        var timestamp = DateTimeExtensions.ToUnixTimestampMs(DateTime.UtcNow);
        var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ApiSettings.Secret));
        // The signed message is timestamp, upper-case method, URL and body concatenated. For GET
        // with URL U and timestamp T it is T + "GET" + U; the HMAC-SHA256 digest over it, keyed by
        // the secret's UTF-8 bytes, is Base64-encoded.
        var message = $"{timestamp}{method.ToString().ToUpper()}{requestUrl}{body}";
        var sign = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(message)));

        return (timestamp, sign);
    }

    #endregion
}
