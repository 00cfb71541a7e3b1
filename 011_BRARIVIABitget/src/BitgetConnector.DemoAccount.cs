/*
 * Connects the Bitget connector to the exchange's REST and socket endpoints, with each call
 * switching between demo and live paths or names through ApiSettings.DemoAccount. When the socket
 * opens, Ws_OnOpen sends a signed login. When Ws_OnMessage sees a successful login, AccountInit
 * fetches the account and publishes its available balance. Later execution frames are routed
 * either to the wallet update or to ProcessPositionExecution, which dispatches each order by
 * status. Outgoing traffic all goes through SendRequestToWs, which logs problems instead of
 * throwing. Leverage and margin-mode changes and order placement are REST calls that turn a
 * non-success message into an HttpRequestException.
 */
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;
using BRARIVIA.Bitget.RestMessages;
using BRARIVIA.Bitget.WsMessages;
using static System.Threading.Tasks.Task;
using Order = OBVENO.DataFeedsCore.Order;

namespace BRARIVIA.Bitget;

public partial class BitgetConnector : AsyncConnector<string, string>
{
    #region Rest

    /// <summary>
    /// Registers one security per market. The kind is chosen from the text after the first
    /// underscore, so every market symbol must contain '_' or indexing split[1] throws. For
    /// example, "BTCUSDT_UMCBL" gives the data symbol "BTCUSDT" and the symbol "BTCUSDT_Perpetual".
    /// Any suffix outside the three listed gives "_Futures".
    /// </summary>
    private void ProcessSecurities(IEnumerable<BitgetMarket> symbols)
    {
        foreach (var market in symbols)
        {
            var split = market.Symbol.Split('_');
            var dataSymbol = split[0];
            var suffix = split[1];

            var kind = suffix is "SPBL" or "UMCBL" or "CMCBL"
                ? "Perpetual"
                : "Futures";

            var symbol = $"{dataSymbol}_{kind}";
            // The callback passed here is empty, so ProcessSecurity gets no extra per-security
            // setup from this method.
            ProcessSecurity<BitgetMarket>(dataSymbol,
                symbol,
                market,
                (t, created, security) =>
                {
                });
        }
    }

    #endregion

    /// <summary>
    /// In demo mode the first character of the name is dropped before parsing, so an empty name
    /// throws there. A name that matches no Currencies member returns null, because default for a
    /// nullable enum is null.
    /// </summary>
    private Currencies? CheckCurrency(string currencyName)
    {
        return Enum.TryParse(ApiSettings.DemoAccount
                ? currencyName.Remove(0, 1)
                : currencyName
            , out Currencies result)
            ? result
            : default;
    }

    #region Ws

    /// <summary>
    /// Logs the inner exception when there is one, otherwise the exception itself, and then reports
    /// a disconnect with true. Ws_OnClose reports it with false.
    /// </summary>
    private void ProcessError(ObvenoWebSocket ws, Exception e)
    {
        this.LogError("Process error: " + e.Message, e.InnerException ?? e, true);
        OnDisconnect(true);
    }

    private void Ws_OnOpen(ObvenoWebSocket ws)
    {
        this.LogDebug($"Websocket {ws.Url} open!");
        // The timestamp returned by GetSign goes into the login payload unchanged. The server
        // checks the signature against that same value, so the two must never be produced by
        // separate calls.
        var (sign, hmacBase64) = GetSign(ApiSettings.Secret);

        var request = new WsRequest
        {
            Operation = Operations.Login,
            Args = new object[]
            {
                new WsAuthMessage
                {
                    ApiKey = ApiSettings.Key,
                    Timestamp = sign.ToString(),
                    Passphrase = ApiSettings.PassPhrase,
                    Sign = hmacBase64
                }
            }
        };

        // The returned task is not awaited, so the send below does not wait on the limiter.
        _clientLimiter.WaitAsync();

        // With an API key the signed login is sent. Without one, only the ping text is sent, so no
        // login reply arrives and AccountInit never runs.
        SendRequestToWs(!string.IsNullOrEmpty(ApiSettings.Key)
            ? request
            : Operations.Ping, ws);
    }


    private async void Ws_OnMessage(ObvenoWebSocket ws, string message)
    {
        // In live mode the plain pong text is recognised first; every other frame goes on to the
        // same login, wallet and order handling as the demo branch.
        switch (ApiSettings.DemoAccount)
        {
            case false:
                if (message.Equals(Text.Pong))
                {
                    this.LogTrace($"Process pong success");
                    break;
                }

                goto case true;

            case true:
                // Every frame, including channel data, is first read as a common response. A frame
                // that has an Event but matches none of the checks below falls through to the
                // channel switch.
                var commonData = FromJson<WsCommonResponse>(message);
                if (commonData?.Event != null)
                {
                    if (commonData.Event == "pong")
                    {
                        this.LogTrace($"Process pong success");
                        break;
                    }

                    if (commonData.Event == Events.Login &&
                        commonData.Code == CodesResponses.SuccessLoginCode)
                    {
                        // Not awaited, so the login trace is logged before the account request
                        // finishes, and any exception from it does not reach this handler.
                        AccountInit();
                        this.LogTrace($"Login success");
                        break;
                    }

                    if (commonData.Code == CodesResponses.InvalidArgsWsCode ||
                        commonData.Code == CodesResponses.RequestUnknownErrorWsCode)
                    {
                        this.LogWarn(message);
                        break;
                    }
                }

                switch (commonData?.Arg?.Channel)
                {
                    case Text.Execution:
                        var executionData = FromJson<WsWalletResponse>(message);
                        // A wallet frame is recognised only when its first entry's coin equals the
                        // configured wallet asset. Any other Execution frame, including one with
                        // empty data, is parsed again as a position and order update.
                        if (executionData?.Data is { Length: > 0 } && executionData.Data[0].Coin == ApiSettings.WalletAsset)
                        {
                            ProcessWalletInfo(
                                new OBVENO.DataFeedsCore.Portfolio(ApiSettings.Portfolio),
                                executionData.Data[0].Available);
                            break;
                        }

                        await ProcessPositionExecution(FromJson<WsSubPositionResponse>(message));
                        break;

                    case Text.None:
                        this.LogWarn(message);
                        break;
                    default:
                        this.LogTrace($"Unhandled message {message}");
                        break;
                }

                break;
        }
    }

    private void Ws_OnClose(ObvenoWebSocket ws, ObvenoWebSocket.CloseEventArgs e)
    {
        OnDisconnect(false);
    }

    #endregion

    /// <summary>
    /// A string payload, such as the ping text, is sent as it is, and any other object is
    /// serialised to JSON. A null socket, a serialisation error, a closed socket or a send error
    /// each end the call with a log entry and no exception.
    /// </summary>
    private void SendRequestToWs(object? payload, ObvenoWebSocket ws)
    {
        if (ws == null)
        {
            this.LogDebug($"ws = null, send canceled {payload}");
            return;
        }

        string data;

        try
        {
            data = payload as string ?? JsonConvert.SerializeObject(payload);
        }
        catch (Exception e)
        {
            this.LogError("Serialize error", e, true);
            return;
        }

        try
        {
            if (!ws.IsConnected)
            {
                this.LogDebug("Client not connected, send canceled");
                return;
            }

            ws.SendAsync(data);
        }
        catch (Exception e)
        {
            this.LogError("Send message error", e, true);
        }
    }

    private static (long sign, string hmacBase64) GetSign(string secret)
    {
        var timestamp = DateTime.UtcNow.ToUnixTimestamp();
        // The string signed is the socket login's: the timestamp plus "GET/user/verify". The login
        // payload must carry the same timestamp, which is why the tuple returns it next to the
        // signature. An example string is "1700000000GET/user/verify".
        string dataToSign = $"{timestamp}GET/user/verify";

        byte[] messageBytes = Encoding.UTF8.GetBytes(dataToSign);
        // The HMAC key is the UTF-8 bytes of the API secret, and the resulting digest is sent
        // base64-encoded.
        HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret));

        byte[] hashBytes = hmac.ComputeHash(messageBytes);
        var hmacBase64 = Convert.ToBase64String(hashBytes);
        return (timestamp, hmacBase64);
    }

    private void Connection_OnWsMessage(ObvenoWebSocket ws, string message)
    {
        // The socket's hash code is used only to tell sockets apart in the log.
        this.LogDebug($"{ws?.GetHashCode()}: {message}");
    }

    private void Connection_OnWsLogout(ObvenoWebSocket ws, string message)
    {
        this.LogWarn($"{ws.GetHashCode()}: {message}");
    }

    private void Connection_OnWsError(ObvenoWebSocket ws, string message, Exception ex)
    {
        this.LogError($"{ws?.GetHashCode()}: {message}", ex, true);
    }

    /// <summary>
    /// The security, subscription type and flag are ignored. Each call resubscribes the full
    /// channel set on the authenticated socket.
    /// </summary>
    private async void OnSendOrder(Security security, SubscriptionType type, bool arg3)
    {
        await SubscribeAllChannels()
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Builds twelve subscriptions: three entries for each of four instrument types. In demo mode
    /// the entries name ticker, candle and depth channels. In live mode the suffix strings "SPBL",
    /// "UMCBL" and "CMCBL" are used as the channel names.
    /// </summary>
    private Task SubscribeAllChannels()
    {
        WsRequest request;
        if (ApiSettings.DemoAccount)
        {
            request = new()
            {
                Operation = Operations.Subscribe,
                Args = new object[]
                {
                    new ChannelInfo(Channels.Tickers, Types.Spbl, Coins.Default),
                    new ChannelInfo(Channels.Candles, Types.Spbl, Coins.Default),
                    new ChannelInfo(Channels.Depth, Types.Spbl, Coins.Default),
                    new ChannelInfo(Channels.Tickers, Types.Scmcbl, Coins.Default),
                    new ChannelInfo(Channels.Candles, Types.Scmcbl, Coins.Default),
                    new ChannelInfo(Channels.Depth, Types.Scmcbl, Coins.Default),
                    new ChannelInfo(Channels.Tickers, Types.Sumcbl, Coins.Default),
                    new ChannelInfo(Channels.Candles, Types.Sumcbl, Coins.Default),
                    new ChannelInfo(Channels.Depth, Types.Sumcbl, Coins.Default),
                    new ChannelInfo(Channels.Tickers, Types.Sdmcbl, Coins.Default),
                    new ChannelInfo(Channels.Candles, Types.Sdmcbl, Coins.Default),
                    new ChannelInfo(Channels.Depth, Types.Sdmcbl, Coins.Default)
                }
            };
        }
        else
        {
            request = new()
            {
                Operation = Operations.Subscribe,
                Args = new object[]
                {
                    new ChannelInfo("SPBL", Types.Spbl, Coins.Default),
                    new ChannelInfo("UMCBL", Types.Spbl, Coins.Default),
                    new ChannelInfo("CMCBL", Types.Spbl, Coins.Default),
                    new ChannelInfo("SPBL", Types.Scmcbl, Coins.Default),
                    new ChannelInfo("UMCBL", Types.Scmcbl, Coins.Default),
                    new ChannelInfo("CMCBL", Types.Scmcbl, Coins.Default),
                    new ChannelInfo("SPBL", Types.Sumcbl, Coins.Default),
                    new ChannelInfo("UMCBL", Types.Sumcbl, Coins.Default),
                    new ChannelInfo("CMCBL", Types.Sumcbl, Coins.Default),
                    new ChannelInfo("SPBL", Types.Sdmcbl, Coins.Default),
                    new ChannelInfo("UMCBL", Types.Sdmcbl, Coins.Default),
                    new ChannelInfo("CMCBL", Types.Sdmcbl, Coins.Default)
                }
            };
        }

        SendRequestToWs(request, _authWs);
        // The send itself is synchronous, so the task is already complete when returned.
        return CompletedTask;
    }

    /// <summary>
    /// Complete login process
    /// </summary>
    private async Task AccountInit()
    {
        // The balance is taken from the first account entry, so an empty account list throws here.
        var accounts = await GetAccountInfo(WalletAssets.Perp);

        ProcessWalletInfo(new OBVENO.DataFeedsCore.Portfolio(ApiSettings.Portfolio), accounts[0].Available);
    }

    /// <summary>
    /// Dispatches each order in the frame by status. PendingCancel is ignored on purpose, and an
    /// unknown status is logged as an error rather than thrown.
    /// </summary>
    private async Task ProcessPositionExecution(WsSubPositionResponse message)
    {
        foreach (var execution in message.Data)
        {
            switch (execution.Status)
            {
                case OrderStatus.New:
                    ProcessNewOrderReceived(execution);
                    break;

                case OrderStatus.PendingCancel:
                    break;

                case OrderStatus.Canceled:
                    ProcessCanceledOrder(execution);
                    break;

                case OrderStatus.PartiallyFilled:
                case OrderStatus.Filled:
                    ProcessTrade(execution);
                    break;

                default:
                    this.LogError($"Action required {execution}");
                    break;
            }
        }
    }

    /// <summary>
    /// Change leverage
    /// </summary>
    /// <exception cref="HttpRequestException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    protected override async Task ChangeLeverageAndMarginMode(Position position, bool? isHedge = null, decimal? leverage = null)
    {
        // Each explicit argument wins, and otherwise the position's risk settings are used. If
        // neither gives a value, the checks below throw InvalidOperationException before the try
        // block, so those errors are not wrapped.
        var isIsolated = isHedge ?? position.Risk?.IsIsolated;
        var newLeverage = leverage ?? position.Risk?.Leverage;

        if (!newLeverage.HasValue)
        {
            var message = $"Leverage is not defined for position {position}";
            this.LogError(message);
            throw new InvalidOperationException(message);
        }

        if (!isIsolated.HasValue)
        {
            var message = $"Margin mode is not defined for position {position}";
            this.LogError(message);
            throw new InvalidOperationException(message);
        }

        try
        {
            // This compares against isHedge, not the resolved isIsolated. With isHedge null and
            // risk IsIsolated true, the test is true != null, so the margin-mode request is sent
            // even though nothing changes.
            if (position.Risk?.IsIsolated != isHedge)
            {
                var resultChangeModeResponse = await ChangeMarginMode(position.Security.Code,
                    position.Portfolio.DepoName,
                    isIsolated.Value);

                if (resultChangeModeResponse.Msg != Text.Success)
                {
                    throw new HttpRequestException($"{Errors.ChangeMarginIsolated}{resultChangeModeResponse.Code} {resultChangeModeResponse.Msg}");
                }
            }

            // Isolated margin sets the leverage separately for the long side and the short side,
            // and both must succeed. Cross margin sets it once with no direction.
            if (isIsolated.Value)
            {
                var resultMarginLongResponse = await ChangeMargin(position.Security.Code,
                    position.Portfolio.DepoName,
                    newLeverage.Value,
                    TradeDirection.Buy);

                if (resultMarginLongResponse.Msg != Text.Success)
                {
                    throw new HttpRequestException($"{Errors.ChangeMarginLong}{resultMarginLongResponse.Code} {resultMarginLongResponse.Msg}");
                }

                var resultMarginShortResponse = await ChangeMargin(position.Security.Code,
                    position.Portfolio.DepoName,
                    newLeverage.Value,
                    TradeDirection.Sell);

                if (resultMarginShortResponse.Msg != Text.Success)
                {
                    throw new HttpRequestException($"{Errors.ChangeMarginShort}{resultMarginShortResponse.Code} {resultMarginShortResponse.Msg}");
                }
            }
            else
            {
                var resultMarginResponse = await ChangeMargin(position.Security.Code,
                    position.Portfolio.DepoName,
                    newLeverage.Value,
                    TradeDirection.None);

                if (resultMarginResponse.Msg != Text.Success)
                {
                    throw new HttpRequestException($"{Errors.ChangeMargin}{resultMarginResponse.Code} {resultMarginResponse.Msg}");
                }
            }

            // The position is refreshed only after every request succeeded, and only on the
            // connector thread.
            await SwitchToConnectorThreadAsync();
            ProcessPosition(position.AccountID, position.Security.Instrument, (_, p) => !p.IsNettingOnly);
        }
        catch (Exception exception)
        {
            // Every failure inside the try, including the HttpRequestExceptions thrown above, is
            // wrapped once more with the change-margin-and-mode prefix.
            throw new HttpRequestException($"{Errors.ChangeMarginAndMode}{exception.Message}", exception);
        }
    }

    /// <summary>
    /// The account endpoint differs for demo and live accounts, and the request sends the given
    /// symbol with the configured wallet asset as margin coin. No HTTP method is passed, so
    /// MakeApiRequest chooses its default.
    /// </summary>
    private async Task<BitgetAccountResponse> GetAccountInfo(string symbol)
    {
        var path = ApiSettings.DemoAccount
            ? $"{Paths.AccountPathV1}{Paths.AccountsDemo}"
            : $"{Paths.AccountPathV1}{Paths.Accounts}";

        var response = await MakeApiRequest(path,
           null,
           new
           {
               symbol,
               marginCoin = ApiSettings.WalletAsset
           });

        var result = await DeserializeAsync<BitgetAccountResponse>(response);

        return result;
    }

    private async Task<BitgetPlaceOrderResponse> PlaceOrderInternalAsync(Order order)
    {
        var path = ApiSettings.DemoAccount
            ? $"{Paths.OrderPlacementPath}{Paths.PlaceOrderDemo}"
            : $"{Paths.OrderPlacementPath}{Paths.PlaceOrder}";

        // The portfolio's DepoName is sent as the exchange symbol, and the order Id as
        // clientOrderId. A Buy direction opens a long; any other direction opens a short. The
        // order type is the lower-cased enum name, so a value named Limit is sent as "limit".
        var value = new
        {
            symbol = order.Portfolio.DepoName,
            marginCoin = ApiSettings.WalletAsset,
            size = order.QuantityToFill.ToString(),
            side = order.Direction == OrderDirections.Buy ? "open_long" : "open_short",
            orderType = order.Type.ToString().ToLower(),
            clientOrderId = order.Id,
            timeInForceValue = "normal",
        };

        var response = await MakeApiRequest(path,
            HttpMethod.Post,
            value);

        var result = await DeserializeAsync<BitgetPlaceOrderResponse>(response);

        // A response whose message is not the success text becomes an HttpRequestException
        // carrying the exchange code and message. Otherwise the parsed response is returned to the
        // caller.
        if (result.Msg != Text.Success)
        {
            throw new HttpRequestException($"{Errors.CreateOrder} {result.Code} {result.Msg}");
        }

        return result;
    }
}
