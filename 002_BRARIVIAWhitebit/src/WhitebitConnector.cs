using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BRARIVIA.Whitebit.Common;
using BRARIVIA.Whitebit.RestMessages;
using BRARIVIA.Whitebit.RestMessages.Enums;
using BRARIVIA.Whitebit.WsMessages;
using BRARIVIA.Whitebit.WsMessages.Pushes;

using Utils.Common;
using Utils.Common.Exceptions;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Whitebit;

/// <summary>
/// Коннектор к криптобирже WhiteBIT.
/// </summary>
public partial class WhitebitConnector : AsyncConnector<string, string>
{
    /// <summary>
    /// HTTP-клиент для REST API WhiteBIT с настроенными таймаутом и базовым адресом.
    /// </summary>
    private readonly HttpClient httpClient = new()
    {
        Timeout = TimeSpan.FromSeconds(15),
        BaseAddress = new Uri("https://whitebit.com/api/")
    };
    private readonly DomBuilder          domBuilder = new();
    private readonly BaseLoggerSource    loggerSource     = new();
    private readonly WhitebitSecurityTradingOptions tradingOptions = new();

    /// <summary>
    /// Текущее состояние WebSocket-соединения с биржей.
    /// </summary>
    private WhitebitConnectionStatus connectionStatus;
    /// <summary>
    /// Ошибка, вызвавшая переход коннектора в состояние Error, если она была.
    /// </summary>
    private Exception?               lastException;
    /// <summary>
    /// Источник токенов отмены для прерывания фоновых задач при дисконнекте.
    /// </summary>
    private CancellationTokenSource? cancellationSource;
    /// <summary>
    /// Текущий множитель кредитного плеча.
    /// </summary>
    private decimal leverage = 1m;

    public WhitebitConnector()
    {
        ordersSocket   = new(loggerSource);
        marketDataSocket  = new(loggerSource);
        privateSocket = new(loggerSource);

        SubscribeSocketEvents(ordersSocket);
        SubscribeSocketEvents(marketDataSocket);
        SubscribeSocketEvents(privateSocket);

        rateLimiter.Throttle += OnThrottled;
        
        // A shorter heartbeat timeout is used while a debugger is attached.
        HeartbeatTimeout = TimeSpan.FromSeconds(System.Diagnostics.Debugger.IsAttached ? 10 : 30);
    }
    
    /// <summary>
    /// Вычисляет HMAC-SHA512 подпись запроса для аутентификации в WhiteBIT API.
    /// </summary>
    /// <param name="text">Строка для подписания (Base64-кодированное тело запроса).</param>
    /// <param name="apiSecret">Секретный ключ API.</param>
    /// <returns>Шестнадцатеричная строка подписи в нижнем регистре.</returns>
    public string CalcSignature(string text, string apiSecret)
    {
        using HMACSHA512 hmacsha512 = new(Encoding.UTF8.GetBytes(apiSecret));
        // The separator is removed from the BitConverter output so the result is a continuous
        // lowercase hex string.
        return BitConverter.ToString(hmacsha512.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace(ResourceStrings.GetString(-1222488535), string.Empty).ToLower();
    }
    
    public WhitebitApiSettings ApiSettings = new ();
    private readonly RateLimiter rateLimiter = new(100, TimeSpan.FromMinutes(1));
    private readonly decimal[] leverageOptions = new decimal[] { 1, 2, 3, 5, 10, 20 };
    private readonly WhitebitJsonConverter jsonConverter = new();
    private readonly HashSet<string> subscribedIds = new();
    
    /// <summary>
    /// Обновляет кредитное плечо аккаунта для указанного торгового инструмента через приватный REST API.
    /// </summary>
    /// <param name="leverage">Новое значение плеча (множитель).</param>
    /// <returns>Ответ биржи с новым значением кредитного плеча.</returns>
    private async Task<SetLeverageResponse?> SetLeverageAsync(decimal leverage)
    {
        SetLeverageRequest body = new((int)leverage);
        return await SendHttpRequestAsync<SetLeverageResponse?>(HttpMethod.Post, body.Request, true, body.StringBody);
    }
    
    /// <summary>
    /// Запрашивает актуальные комиссии WhiteBIT по каждому торговому инструменту.
    /// </summary>
    /// <returns>Словарь taker-комиссии по символу инструмента.</returns>
    private async Task<Dictionary<string, decimal>> GetMarketPricesAsync()
    {
        var response = await httpClient.GetAsync("v1/public/fee");
        var json     = JObject.Parse(await response.Content.ReadAsStringAsync());
        var result = new Dictionary<string, decimal>();
        foreach (var (key, value) in json)
        {
            result[key] = value["taker_fee"].Value<decimal>();
            // Every fee key gets a second entry with a "_PERP" suffix holding the futures fee, so
            // perpetual markets can be looked up by name.
            result[$"{key}_PERP"] = value["futures_fee"].Value<decimal>();
        }

        return result;
    }
    
    /// <summary>
    /// Получает информацию по позициям (futures) с биржи
    /// </summary>
    /// <returns></returns>
    private async Task<PositionInfo[]> GetOpenPositionsAsync()
    {
        var body = new RequestBody { Request = "/api/v4/collateral-account/positions/open" };
        var response = await SendHttpRequestAsync<PositionInfo[]>(
            HttpMethod.Post, body.Request, false, body.StringBody);

        return response ?? [];
    }
    
    /// <summary>
    /// Запрашивает информацию об аккаунте из приватного REST API с проверкой кредитного плеча.
    /// </summary>
    /// <returns>Ответ биржи с балансами и информацией об аккаунте, или <c>null</c> при ошибке.</returns>
    private async Task<AccountInfoResponse?> GetAccountInfoAsync()
    {
        var body = new RequestBody() { Request = "/api/v4/trade-account/balance" };
        var accountInfo = await SendHttpRequestAsync<AccountInfoResponse>(HttpMethod.Post, body.Request, false, body.StringBody);

        // Every balance query also forces leverage back to 1. A differing value in the reply is
        // only logged, and the balance is returned either way.
        var leverageResult = await SetLeverageAsync(1);
        if (leverageResult is not null)
        {
            if (leverageResult.Leverage != 1)
            {
                loggerSource.LogWarn("Wrong leverage was fixed");
            }
        }
        else
        {
            loggerSource.LogError("Can't set leverage");
        }

        return accountInfo;
    }

    /// <summary>
    /// Отправляет приватный REST-запрос на выставление ордера или ордера по условию (стоп/тейк).
    /// Маршрутирует запрос на нужный эндпоинт в зависимости от типа ордера и типа рынка.
    /// </summary>
    /// <param name="body">Тело запроса с параметрами ордера.</param>
    /// <returns>Ответ биржи с идентификатором созданного ордера или информацией об ошибке.</returns>
    private async Task<PlaceOrderResponse?> PlaceOrderAsync(RequestBody body)
    {
        // Only requests for a new order are rerouted here. Any other endpoint is sent through the
        // generic typed path.
        if (body.Request == "/api/v4/order/new")
        {
            if (body.StopPrice > 0)
            {
                body.Request = body.Type == OrderType.LIMIT ? "/api/v2/trade-account/order/stop-limit" : "/api/v2/trade-account/order/stop-market";
            }
            else
            {
                body.Request = body.Type == OrderType.LIMIT ? "/api/v2/trade-account/order/limit" : "/api/v1/trade-account/order/market";
            }

            // The order endpoint is picked from the stop price and the order type. The raw
            // response is then checked before it is deserialized.
            var json = JObject.Parse((await (await SendWhitebitRequestAsync(body))!.Content.ReadAsStringAsync())!);
            // ReSharper disable once ConvertIfStatementToReturnStatement
            if (json.HasValues && !json.ContainsKey("code"))
                return new PlaceOrderResponse() { Success = false, Message = body.Request, Error = "Failed to send order" };

            return JsonConvert.DeserializeObject<PlaceOrderResponse>($"{json}");
        }

        var orderResult = await SendHttpRequestAsync<PlaceOrderResponse>(
            HttpMethod.Post, body.Request, false, body.StringBody);
        return orderResult;
    }

    /// <summary>
    /// Отправляет приватный REST-запрос на отмену ордера по его идентификатору.
    /// </summary>
    /// <param name="orderId">Запрос на отмену ордера.</param>
    /// <returns>Ответ биржи об успешности отмены или <c>null</c> при ошибке.</returns>
    private async Task<PlaceOrderResponse?> CancelOrderAsync(CancelOrderRequest orderId)
    {
        try
        {
            PlaceOrderResponse? response;
            response = await SendHttpRequestAsync<PlaceOrderResponse?>(HttpMethod.Post, orderId.Body.Request, false, orderId.Body.StringBody);

            return response;
        }
        catch (WhitebitCancelOrderException ex)
        {
            // A cancel error that carries an order id leads to a new cancel request for that
            // order.
            SendCancelOrder($"{ex.OrderId}", true);
        }
        catch (Exception ex)
        {
            loggerSource.LogError("Can't cancel order", ex);
        }

        return null;
    }

    /// <summary>
    /// Отправляет REST-запрос к WhiteBIT API с заявленным таймаутом.
    /// </summary>
    /// <param name="body">Тело запроса с эндпоинтом и данными.</param>
    /// <returns>Ответ биржи или <c>null</c> при ошибке.</returns>
    private async Task<HttpResponseMessage?> SendWhitebitRequestAsync(RequestBody body)
    {
        var myHttp = new HttpClient { BaseAddress = new Uri(ApiSettings.RestUrl + "/"), Timeout = TimeSpan.FromSeconds(15) };
        var requestMessage = CreateSignedRequest(HttpMethod.Post, body.Request, body.StringBody);
        return await LogHandler.LogHandler.WhitebitHttp.HandleAsync(() => myHttp.SendAsync(requestMessage), $"{body.Request}: {requestMessage.Content}");
    }

    /// <summary>
    /// Формирует HTTP-запрос к WhiteBIT API с подписью и заголовками аутентификации.
    /// </summary>
    /// <param name="method">HTTP-метод запроса.</param>
    /// <param name="endpoint">Путь к эндпоинту WhiteBIT API.</param>
    /// <param name="content">Тело запроса в формате строки (JSON).</param>
    /// <returns>Готовый к отправке HTTP-запрос с заголовками аутентификации.</returns>
    private HttpRequestMessage CreateSignedRequest(HttpMethod method, string endpoint, string content)
    {
        // The exchange checks the request from the headers alone: the API key, the Base64 payload
        // and an HMAC-SHA512 of that payload keyed with the secret.
        HttpRequestMessage request = new(method, endpoint) { Headers = { { "X-TXC-APIKEY", ApiSettings.Key }, } };
        var payload   = content.Base64Encode();
        var signature = CalcSignature(payload, ApiSettings.Secret);
        request.Headers.Add("X-TXC-PAYLOAD", payload);
        request.Headers.Add("X-TXC-SIGNATURE", signature);
        return request;
    }

    /// <summary>
    /// Запрашивает у WhiteBIT временный WebSocket-токен для аутентификации WhiteBIT WS-соединения.
    /// </summary>
    /// <param name="method">WS-метод аутентификации, переданный в токене.</param>
    /// <returns>Токен авторизации WS-соединения или <c>null</c> при ошибке.</returns>
    private async Task<WsToken?> GetWsTokenAsync(string method)
    {
        var request = new
        {
            request = "/api/v4/profile/websocket_token",
            nonce   = nextNonce
        };
        RequestBody body = new() { Request = "/api/v4/profile/websocket_token", StringBody = JsonConvert.SerializeObject(request) };

        try
        {
            var response = await SendHttpRequestAsync<WsToken>(HttpMethod.Post, body.Request, false, body.StringBody);
            return response;
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, "Can't fetch WS-token", e);
            // Failing the pending authorization task makes a waiting connect fail rather than
            // hang.
            authTaskSource?.TrySetException(e);
        }

        return null;
    }

    /// <summary>
    /// Отправляет приватный REST-запрос к WhiteBIT API с автоматической подстановкой URI базы и сигнатурой аутентификации.
    /// </summary>
    /// <typeparam name="T">Тип, в который десериализуется ответ биржи.</typeparam>
    /// <param name="method">HTTP-метод запроса.</param>
    /// <param name="endpoint">Путь к эндпоинту WhiteBIT API.</param>
    /// <param name="isSilent">Записывать ли в лог ошибку разбора ответа вместо её выброса.</param>
    /// <param name="body">Тело запроса в формате строки (JSON).</param>
    /// <returns>Десериализованный ответ биржи или <c>null</c> при ошибке.</returns>
    private async Task<T?> SendHttpRequestAsync<T>(HttpMethod method, string endpoint, bool isSilent, string body)
    {
        var myHttp = new HttpClient { BaseAddress = new Uri(ApiSettings.RestUrl + "/"), Timeout = TimeSpan.FromSeconds(15) };
        var request = CreateSignedRequest(method, endpoint, body);

        // A failed send yields "{}" and not an exception. The caller then gets an object with
        // default fields, not null.
        var content = await LogHandler.LogHandler.WhitebitHttp.HandleAsync(() => myHttp.SendAsync(request)) is {} response ? await response.Content.ReadAsStringAsync() : "{}";

        try
        {
            return JsonConvert.DeserializeObject<T>(content);
        }
        catch (JsonReaderException jre) when (isSilent)
        {
            LoggerHelper.LogError(this, $"{endpoint}: Can't parse response {content} to {typeof(T)}", jre);
        }

        return default;
    }

    private TaskCompletionSource<ObvenoWebSocket>? authTaskSource;
    private ObvenoWebSocket marketDataSocket;
    private ObvenoWebSocket privateSocket;
    private ObvenoWebSocket ordersSocket;

    /// <summary>
    /// Подключает WebSocket-соединение к WhiteBIT и устанавливает соответствующий URL в соответствии с текущими настройками.
    /// </summary>
    /// <param name="ws">WebSocket клиент для подключения.</param>
    /// <returns>Задача, завершающаяся при успешном подключении или отмене.</returns>
    private Task<ObvenoWebSocket> StartSocketAsync(ObvenoWebSocket ws)
    {
        TaskCompletionSource<ObvenoWebSocket> tcs = new();
        try
        {
            // Only one authorization can be pending at a time. A second start replaces the source
            // the first one was waiting on.
            authTaskSource = tcs;
            ws.StartClient(ApiSettings.WsUrl);
            return tcs.Task;
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Connection error", ex);
            tcs.SetException(ex);
        }

        return tcs.Task;
    }

    /// <summary>
    /// Определяет валюту по её коду.
    /// </summary>
    /// <param name="code">Код валюты.</param>
    /// <returns>Валюта или значение по умолчанию, если код не распознан.</returns>
    private Currencies ParseCurrency(string code)
    {
        if (Enum.TryParse<Currencies>(Regex.Replace(code, ResourceStrings.GetString(-1222488646), string.Empty), out var currency))
            return currency;

        return default;
    }

    /// <summary>
    /// Формирует код портфеля с учётом имени портфеля из настроек.
    /// </summary>
    /// <param name="code">Исходный код портфеля.</param>
    /// <returns>Код портфеля с префиксом.</returns>
    private string BuildPortfolioCode(string code)
    {
        var prefix = string.IsNullOrEmpty(ApiSettings.PortfolioName)
            ? string.Empty
            : ApiSettings.PortfolioName + ResourceStrings.GetString(-1222491511);
        return prefix + code;
    }

    /// <summary>
    /// Обрабатывает ответ биржи на WS-запрос авторизации или подписки.
    /// </summary>
    /// <param name="socket">WebSocket, от которого пришёл ответ.</param>
    /// <param name="result">Результат запроса.</param>
    private void HandleSubscriptionResult(ObvenoWebSocket socket, WsSubResult<SubResult> result)
    {
        switch (result.Id)
        {
            // Id 10000 answers the authorization request. Only a success completes the pending
            // StartSocketAsync task, and the source is cleared so a repeated reply cannot complete
            // it twice.
            case 10000:
                if (result.Error == null)
                {
                    if (authTaskSource == null)
                        return;

                    authTaskSource.SetResult(socket);
                    authTaskSource = null;
                    return;
                }

                LoggerHelper.LogError(this, ResourceStrings.GetString(-1222488754));
                // An authorization failure reconnects with false. The subscription failures below
                // pass true.
                ScheduleReconnectAsync(false);
                return;
            case 10100:
                if (result.Error == null)
                    return;

                LoggerHelper.LogError(this, ResourceStrings.GetString(-1222488705) + result.Error.Message);
                ScheduleReconnectAsync(true);
                return;
            case 10200:
                if (result.Error == null)
                    return;

                LoggerHelper.LogError(this, ResourceStrings.GetString(-1222488795) + result.Error.Message);
                ScheduleReconnectAsync(true);
                return;
            case 10300:
                if (result.Error == null)
                    return;

                LoggerHelper.LogError(this, ResourceStrings.GetString(-1222488881) + result.Error.Message);
                ScheduleReconnectAsync(true);
                return;
            case 10400:
                if (result.Error == null)
                    return;

                LoggerHelper.LogError(this, ResourceStrings.GetString(-1222488846) + result.Error.Message);
                ScheduleReconnectAsync(true);
                return;
            // Unknown ids with an error are only logged and do not trigger a reconnect.
            default:
                if (result.Error == null)
                    return;

                LogSocketError(socket, ResourceStrings.GetString(-1222488944) + result.Error, null);
                return;
        }
    }

    /// <summary>
    /// Записывает в лог предупреждение о срабатывании ограничителя частоты запросов.
    /// </summary>
    private void OnThrottled(RateLimiter limiter, int delay)
    {
        LoggerHelper.LogWarnWithFloodProtection(this, $"{ResourceStrings.GetString(-1222488908)}{delay}{ResourceStrings.GetString(-1222489074)}", null);
    }
    
    #region SubscribeData
    /// <summary>
    /// Подписывается на WebSocket-каналы для получения рыночных данных по инструменту.
    /// </summary>
    /// <param name="security">Инструмент, по которому запрашивается рыночная информация.</param>
    /// <returns>Задача, завершающаяся после отправки всех WS-запросов подписки.</returns>
    private async Task SubscribeDataAsync(Security security, Action<Process>? addActionOnResult = null)
    {
        var ws = ordersSocket;
        await privateSocket.SendAsync($$"""
            {
            "id": 1,
            "method": "authorize",
            "params": ["market-data", "limited"]
            }
            """);
        var instrument = (WhitebitInstrument)security.Parent;
        // Instruments without leverage info count as spot. This picks the depth endpoint, the
        // ticker source and the socket used below.
        var isSpot = !instrument.Info.ContainsKey("leverage");

        // With a callback the snapshot goes into a throwaway builder, and only its outcome is
        // reported: DO_NOTHING when both best prices are 0. Without one it updates the shared book
        // and publishes it.
        Func<Task> marketState = addActionOnResult is not null
            ? async () =>
            {
                try
                {
                    var domBuilder = new DomBuilder();
                    var (askTask, bidTask) = await WhitebitRequests.GetDepthAsync(security.Code, 1, security.MinPriceStep, isSpot);
                    // The first level of each side is read with First(), so an empty side throws
                    // and lands in the catch.
                    var bids = await bidTask;
                    var asks = await askTask;
                    var (_, bestBid) = domBuilder.AddBest(security.MinPriceStep, Sides.Buy, [new(){Price = bids.Result.First()[0].Val(), Amount = bids.Result.First()[1].Val()}]);
                    var (_, bestAsk) = domBuilder.AddBest(security.MinPriceStep, Sides.Sell, [new(){Price = asks.Result.First()[0].Val(), Amount = asks.Result.First()[1].Val()}]);
                    if(bestBid.Price == 0 && bestAsk.Price == 0)
                        addActionOnResult(Process.DO_NOTHING);
                    else
                        addActionOnResult(Process.SUCCESS);
                }
                catch (Exception e)
                {
                    addActionOnResult(Process.ERROR);
                    RaiseError(e);
                }
            }
            : async () =>
            {
                try
                {
                    var (askTask, bidTask) = await WhitebitRequests.GetDepthAsync(security.Code, 1, security.MinPriceStep, isSpot);
                    var bids = await bidTask;
                    var asks = await askTask;
                    var (keyBidsToUpdate, bestBid) =
                        domBuilder.AddBest(security.MinPriceStep, Sides.Buy, [new(){Price = bids.Result.First()[0].Val(), Amount = bids.Result.First()[1].Val()}]);
                    var (keyAsksToUpdate, bestAsk) =
                        domBuilder.AddBest(security.MinPriceStep, Sides.Sell, [new(){Price = asks.Result.First()[0].Val(), Amount = asks.Result.First()[1].Val()}]);
                    NewValues(domBuilder.AsksSorted, domBuilder.BidsSorted, security, keyBidsToUpdate, keyAsksToUpdate, bestBid, bestAsk);
                }
                catch (Exception e)
                {
                    RaiseError(e);
                }
            };
            
        await marketState();
        var tickerBody = new RequestBody() { Request = !isSpot ? "/api/v4/futures/last-funding-rate" : "/api/v4/public/ticker" };
        var response = await SendHttpRequestAsync<dynamic>(HttpMethod.Post, tickerBody.Request, false, tickerBody.StringBody);
        // On spot the bid from the ticker is published as the last trade price. On futures the
        // funding rate of the single matching market is used, and the lookup throws if there is no
        // match or more than one.
        var position = isSpot ?
            response.ticker[security.Code.ToLower()].bid :
            ((IEnumerable<dynamic>)response).Single(x => x.market == security.Code).funding_rate;
        
        NewMarketData(security, new MarketDataArg() { Timestamp = DateTime.Now, LastTradePrice = position });
        
        ws = !isSpot ? ordersSocket : marketDataSocket;
        // The depth precision is sent as MinPriceStep cast to int, so fractional steps are
        // truncated.
        await ws.SendAsync($@"{{""id"": 555, ""method"": ""market_subscribe"", ""params"": [""{security.Code}"", [{(int)security.MinPriceStep}], ""0""]}}");
    }
    
    /// <summary>
    /// Отменяет подписку на WebSocket-каналы рыночных данных по инструменту.
    /// </summary>
    /// <param name="security">Инструмент, по которому отменяется подписка.</param>
    private async void UpdateSubscriptionAsync(Security security, SubscriptionType subscriptionTypes, bool additionHeartbeat)
    {
        if(subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
        {
            // The market stream is stopped on the socket it was subscribed on: the orders socket
            // for futures, the market-data socket for spot, whatever the security. This call is
            // fire-and-forget.
            var ws = ((WhitebitInstrument)security.Parent).Info.ContainsKey("leverage") ? ordersSocket : marketDataSocket;
            await ws.SendAsync($$"""{"id": 0, "method": "market_unsubscribe", "params": []}""");
        }
    }
    
    /// <inheritdoc />
    public override bool IsSupportedServerOCO => false;
    /// <inheritdoc />
    public override bool IsSupportedStopOrders => true;
    /// <inheritdoc />
    public override bool IsSupportedTradingFunctions => true;
    /// <inheritdoc />
    public override bool IsSupportedRussianMarket => false;
    /// <inheritdoc />
    public override bool IsSupportedAmericanFutures => false;
    /// <inheritdoc />
    public override bool IsSupportedAmericanStocks => false;
    /// <inheritdoc />
    public override bool IsSupportedCrypto => true;
    /// <inheritdoc />
    public override bool IsSupportedMaxOrderCalculation => true;
    /// <inheritdoc />
    protected override decimal? OnCalcMaxOrderVolume(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice = null)
    {
        // A limit price, when given, overrides the market price for the sizing.
        var mktPrice = limitPrice ?? position.Security.GetMarketPrice() ?? 0m;
        var instr = (WhitebitInstrument)position.Security.Parent;
        var isSpot = !position.Portfolio.AccountID.Contains(ResourceStrings.GetString(-1222490602));
        // A spot sell is limited by the balance of the spot portfolio of the security's base
        // currency, not by price or fees.
        if (direction == OrderDirections.Sell && isSpot)
        {
            return Portfolios.FirstOrDefault(p => p.IsSpot() && p.DepoName == position.Security.BaseCurrency)?.BalanceAvailable;
        }
        var available = position.Portfolio.BalanceAvailable!.Value;
        // Futures buying power grows with the current leverage multiplier. Spot uses the balance
        // alone.
        var mxVlm = isSpot ? available / mktPrice : available * leverage / mktPrice;
 
        decimal orderCost;
        do
        {
            mxVlm -= position.Security.LotSize;
            // A null cost counts as 0, so that value ends the loop at once.
            orderCost = OnCalcOrderCost(orderType, position, direction, mktPrice, mxVlm, out _).GetValueOrDefault();
        }
        while(orderCost > available);
        
        // Round down to whole lots so a volume that is not a multiple of the lot still fits the
        // balance.
        return mxVlm.RoundDown(position.Security.LotSize).Normalize();
    }
    /// <inheritdoc />
    protected override decimal? OnCalcOrderCost(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice, decimal volume, out object? detailing, bool giveDetailing = false)
    {
        detailing = null;
        var mktPrice = limitPrice ?? position.Security.GetMarketPrice() ?? 0m;
        var instr = (WhitebitInstrument)position.Security.Parent;
        var isMkt = orderType is OrderTypes.Market or OrderTypes.Stop;
        var feeRate = isMkt ? instr.DecimalTaker : instr.DecimalMaker;
        var isSpot = !position.Portfolio.AccountID.Contains(ResourceStrings.GetString(-1222490602));

        // The notional value in quote currency. Price falls back to 0 when neither a limit price
        // nor a market price is known, and then the cost is 0.
        var orderVolume = volume * mktPrice;
        // On spot the cost is the notional plus the fee. Otherwise the cost is margin (notional / leverage)
        // plus the fee on the full notional. Example: volume 2 at price 100 with leverage 5 and
        // fee 0.001 gives 200 / 5 + 200 * 0.001 = 40.2.
        return isSpot ? orderVolume + (orderVolume * feeRate) : (orderVolume / leverage) + (orderVolume * feeRate);
    }
    /// <inheritdoc />
    /// <summary>
    /// Отправляет heartbeat ping на все активные WebSocket-соединения для поддержания соединения.
    /// </summary>
    protected override void OnSendHeartbeat()
    {
        WsRequest request = new(0) { Method = "ping" };

        SendRequest(request, ordersSocket);
        SendRequest(request, marketDataSocket);
        // The private socket is pinged only when an API key is set.
        if(ApiSettings.Key != string.Empty)
            SendRequest(request, privateSocket);
    }

    /// <inheritdoc />
    protected override ISecurityTradingOptions OnGetSecurityTradingOptions(Security security) => this.tradingOptions;

    /// <inheritdoc />
    protected override ISecurityPositionManager CreatePositionManager(Position position)
    {
        return new SecurityPositionManager(this, position)
        {
            CalculateClosedPnL = true,
            CalculateOpenedPnL = true
        };
    }

    /// <inheritdoc />
    protected override void OnConnect() => StartConnection();

    /// <inheritdoc />
    protected override void OnDisconnect()
    {
        connectionStatus = WhitebitConnectionStatus.Disconnecting;
        // Cancel comes before closing the sockets so background tasks stop before their sockets go
        // away. This throws if no connect has created the source.
        cancellationSource!.Cancel();
        CloseSockets();
        OnDisconnected(false);
        connectionStatus = WhitebitConnectionStatus.Offline;
    }
    
    protected override async Task OnSearchSecuritiesAsync(SecurityFilter filter)
    {
        if (!string.IsNullOrWhiteSpace(filter.Code))
        {
            decimal? leverage = null;
            if (filter.Type == SecType.Fut)
                leverage = (await httpClient.GetFromJsonAsync<FuturesLeveragesResponse>("v4/public/futures/market/leverage"))!.Result[filter.Code];

            var fees = await GetMarketPricesAsync();
            var markets = await httpClient.GetFromJsonAsync<MarketInfoResponse>("v1/public/markets");
            // Market names are compared with underscores removed, and Single throws unless exactly
            // one market matches.
            var market = markets!.Single(x => x.Name.Replace("_", string.Empty) == filter.Code);
            // The fee from the feed is divided by 100, which treats it as a percentage.
            var security = new WhitebitInstrument(market, leverage) { DecimalTaker = fees[market.Name] / 100 };
            this.LogInfo($"OnSearchSecuritiesAsync DecimalTaker {security.DecimalTaker} {market.Name}  .");
            ProcessInstrument(security);
            // The result lists the market under its own name.
            filter.Code = market.Name;
            await RaiseSearchResultAsync(filter);
            return;
        }

        // An empty code falls back to a futures search with an empty code.
        OnSearchSecurities("");
    }

    protected override void OnSearchSecurities(string securityId)
    {
        OnSearchSecurities(new SecurityFilter() { Code = securityId, Type = SecType.Fut });
    }

    /// <inheritdoc />
    protected override async Task OnSubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
        => await SubscribeDataAsync(security);

    /// <inheritdoc />
    protected override Task OnUnsubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
    {
        UpdateSubscriptionAsync(security, subscriptionTypes, false);
        return Task.CompletedTask;
    }
    #endregion
}
