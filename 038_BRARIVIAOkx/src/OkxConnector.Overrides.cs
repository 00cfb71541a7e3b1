/*
 * Implements the exchange-specific hooks of an AsyncConnector. It opens and tears down the
 * private, public and business WebSockets and keeps them alive with pings. It places and cancels
 * orders and sets leverage through request and reply calls on the private socket, sizes and prices
 * orders, converts between currency amounts and contract counts, and loads instruments. Every
 * pushed message arrives in WsOnMessage, which parses it by channel and passes it to the Process*
 * helpers; these feed the base class's securities, positions, portfolios, orders, trades and
 * books. Connect and disconnect both go through _reconnectToken, and _orders, _securities,
 * _portfolios and _openInterests are shared between the request and push paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;

using OBVENO.DataFeedsCore;

using Newtonsoft.Json;

using BRARIVIA.Okx.RestMessages;
using BRARIVIA.Okx.WsMessages.Pushes;

using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

using RootSettings = BRARIVIA.Okx.Settings.RootSettings;

namespace BRARIVIA.Okx;

public partial class OkxConnector : AsyncConnector<string, string>
{
    /// <summary>
    /// Runs as a fire-and-forget loop for as long as IsConnected is true. Each pass checks every
    /// socket on its own, so a socket that is down is skipped and tried again on the next pass.
    /// Only the private socket, publicWebsocket101 and businessWebsocket301 are pinged here.
    /// </summary>
    protected override async void OnSendHeartbeat()
    {
        while (IsConnected)
        {
            if (privateWebSocket?.IsConnected == true)
                privateWebSocket?.SendString(Constants.Ping);

            if (publicWebsocket101?.IsConnected == true)
                publicWebsocket101?.SendString(Constants.Ping);

            if (businessWebsocket301?.IsConnected == true)
                businessWebsocket301?.SendString(Constants.Ping);

            // Sends a ping every 25 seconds on each open socket. WsOnMessage drops the matching
            // pong before it parses JSON.
            await Task.Delay(TimeSpan.FromSeconds(25));
        }
    }

    /// <summary>
    /// Runs as async void, so callers cannot await it. Any failure is caught here: the sockets are
    /// torn down through Disconnect, and the error goes out through RaiseError instead of being
    /// thrown. The Connected status is not set here but by WsOnConnected.
    /// </summary>
    protected override async void OnConnect()
    {
        this.LogInfo("Connecting...");
        // Set inside the try block so the catch block can wait for any margin change already
        // started before it reports the failure.
        Task<ICollection<OkxBaseResponse<BalanceResponse>>> onChangeMarginParametersTask = null; ;
        // Stays false until every step inside the token block has returned. The finally block
        // reads it to put the status back to Disconnected after any exception.
        bool success = false;
        try
        {
            this.LogInfo("Configuring WebSocket...");
            ConfigureWebSocket();

            this.LogInfo("Loading presets from settings...");
            // Presets are loaded and applied to LeverageSettingsInternal and RiskSetting before
            // the handshake starts, so a presets error fails the connect before Establish runs.
            var presets = new Presets(Settings.Presets);
            presets.LoadPresets();
            presets.ApplyPresets(LeverageSettingsInternal, RiskSetting);

            // Holds the reconnect token for the whole handshake so that OnDisconnect, which takes
            // the same token, cannot tear sockets down halfway through.
            using (await _reconnectToken.BeginAsyncOperation(_cancellationSource.Token))
            {
                this.LogInfo("Establishing...");
                // The order matters: log in comes before the private subscriptions, and the
                // account check comes before the subscriptions.
                await Establish();

                this.LogInfo("Logging in...");
                await LogIn();

                this.LogInfo("Check account configuration...");
                await CheckAccountConfigInternal();


                this.LogInfo("Subscribing to private channel...");
                await SubscribeToPrivateChannelInternal();

                this.LogInfo("Subscribing to public channel...");
                await SubscribeToPublicChannelInternal();

                this.LogInfo("Subscribing to business channel...");
                await SubscribeToBusinessChannelInternal();

                this.LogInfo("Applying margin parameters...");
                // Not awaited. The task is kept only so a failure path can wait on it.
                onChangeMarginParametersTask = ApplyMarginParameters();
                success = true;
            }
        }
        catch (Exception ex)
        {
            this.LogWarn("Failed to connect", ex);
            Disconnect();
            onChangeMarginParametersTask?.WaitAsyncTask();
            // Listeners get the error only after the teardown and the wait above have been
            // started.
            RaiseError(ex);
        }
        finally
        {
            // On success the status is left alone here; it becomes Connected when WsOnConnected
            // runs.
            if (!success)
                _connectionStatus = ConnectionStatus.Disconnected;
        }
    }

    /// <summary>
    /// Estimates a first volume from the free balance, then walks it down one lot per pass, pricing
    /// each candidate with OnCalcOrderCost until the cost fits. Spot sells skip all of this and
    /// return the free base-currency balance. Null means no size can be given: there is no
    /// InstrumentInfo parent, a derivative has a null or negative balance or a negative price, or
    /// OnCalcOrderCost returned null.
    /// </summary>
    protected override decimal? OnCalcMaxOrderVolume(OrderTypes orderType, Position position, OrderDirections direction,
        decimal? limitPrice = null)
    {
        if (position.Security.Parent is not InstrumentInfo instrumentInfo)
            return null;

        // A limit price takes precedence over the market price. With neither, the price is 0, and
        // each branch below handles that in its own way.
        var marketPrice = limitPrice ?? position.Security.GetMarketPrice() ?? 0M;
        decimal volume;
        decimal balanceAvailable;
        if (instrumentInfo.InstType == Constants.InstType.Spot)
        {
            if (direction == OrderDirections.Buy)
            {
                // The balance is read with .Value, so a null balance throws
                // InvalidOperationException here. For example, 1000 free at a price of 50 gives a
                // first estimate of 20.
                balanceAvailable = position.Portfolio.BalanceAvailable.Value;
                // Spot buy size is the quote balance divided by price. A zero price here would
                // throw DivideByZeroException.
                volume = balanceAvailable / marketPrice;
            }
            else
            {
                // A spot sell is limited by the free balance of the base currency, not the quote
                // portfolio. A missing portfolio gives zero.
                var portfolio = Portfolios.FirstOrDefault(x => x.Currency == instrumentInfo.BaseCcy);
                // This value is returned as it stands, without the lot loop and without rounding
                // to the lot size below.
                return portfolio?.BalanceAvailable ?? decimal.Zero;
            }
        }
        else
        {
            // CtVal is stored on the instrument as a string and is parsed on every call.
            var ctVal = instrumentInfo.CtVal.StrToDecimal();
            if (position.Portfolio.BalanceAvailable is null)
                return null;

            balanceAvailable = position.Portfolio.BalanceAvailable ?? decimal.Zero;
            if (marketPrice < decimal.Zero || balanceAvailable < decimal.Zero)
                return null;

            // With nothing to spend or no price, the maximum is zero, and the cost loop below is
            // never entered.
            if (marketPrice is decimal.Zero || balanceAvailable is decimal.Zero)
                return decimal.Zero;

            // Without risk settings, leverage counts as 1. Leverage divides the cost of one
            // contract below: with a USD contract value of 100, a price of 50000 and leverage 10,
            // one contract costs 100/50000/10 = 0.0002, so a balance of 1 gives 5000 contracts
            // before the existing position is added.
            var leverage = position.Risk?.Leverage ?? 1M;

            // Size of 1 contract
            var contractPrice = instrumentInfo.CtValCcy == Constants.Currency.Usd
                ? ctVal / marketPrice / leverage
                : ctVal * marketPrice / leverage;

            // Preliminary calculation
            volume = balanceAvailable / contractPrice + Math.Abs(position.Volume * leverage);
            // Adds the current position scaled by leverage, and the margin already posted
            // converted at the market price. For example, a margin of 0.5 at a price of 50000 adds
            // 0.00001.
            volume += (position.Risk?.Margin ?? 0M) / marketPrice;
        }

        // Additional checking
        object detailing;
        decimal? totalCost;
        // Steps the volume down one lot at a time until the cost fits the balance. The loop always
        // runs at least once and always takes one lot off, even when the first estimate already
        // fits. A very large first estimate can take many passes.
        do
        {
            // Each pass prices at the same marketPrice, so only the volume changes from one pass
            // to the next.
            totalCost = OnCalcOrderCost(
                orderType,
                position,
                direction,
                marketPrice,
                volume,
                out detailing);

            // OnCalcOrderCost returns null when the market price is zero, so a null here means no
            // price is known and no size can be worked out.
            if (totalCost is null)
                return null;

            // Reduce volume by LotSize if required
            volume -= position.Security.LotSize;
        } while (totalCost > balanceAvailable);

        // Just adjust to real volume
        volume += position.Security.LotSize;

        // The add-back above restores the lot taken off in the last pass, which leaves the largest
        // candidate whose cost fit. For example, with a lot of 1 and a first estimate of 20: if 20
        // fits, the loop leaves 19 and the add-back gives 20; if only 19 fits, the loop leaves 18
        // and the add-back gives 19. RoundDown then cuts the result to a whole number of lots.
        return volume.RoundDown(position.Security.LotSize).Normalize();
    }

    /// <summary>
    /// Returns the margin part plus the fee for the given volume. It returns null when the security
    /// has no InstrumentInfo parent or when no price is known. detailing is always returned at its
    /// default.
    /// </summary>
    protected override decimal? OnCalcOrderCost(
        OrderTypes orderType, Position position, OrderDirections direction,
        decimal? limitPrice, decimal volume,
        out object detailing, bool giveDetailing = false)
    {
        detailing = default;

        if (position.Security.Parent is not InstrumentInfo instrumentInfo)
            return null;

        // Stop orders use the same fee rates as limit orders.
        var isLimitOrder = orderType == OrderTypes.Limit ||
                           orderType == OrderTypes.Stop;

        decimal feeRate;
        switch (instrumentInfo.InstType)
        {
            case Constants.InstType.Spot:
            {
                // The fee rate is picked by instrument type, by settlement or quote currency, and
                // by order type. Any other instrument type throws.
                feeRate = instrumentInfo.QuoteCcy == Constants.Currency.Okb
                    ? isLimitOrder ? fp : fk
                    : isLimitOrder? fo : fj;
                break;
            }
            case Constants.InstType.Swap:
            {
                feeRate = instrumentInfo.SettleCcy == Constants.Currency.Okb
                    ? isLimitOrder? fm : fh
                    : instrumentInfo.SettleCcy == Constants.Currency.Usdt
                        ? isLimitOrder? fn : fi
                        : isLimitOrder? fl : fg;
                break;
            }
            default:
            {
                // This throw comes before the price check, so an unsupported type fails even when
                // no price is known.
                throw new ArgumentOutOfRangeException($"{nameof(instrumentInfo.InstType)}: " + instrumentInfo.InstType);
            }
        }

        // Without risk settings, leverage counts as 1, so the margin part equals the full
        // notional.
        var leverage = position.Risk?.Leverage ?? 1M;
        var ctVal = instrumentInfo.CtVal.StrToDecimal();

        var marketPrice = limitPrice ?? position.Security.GetMarketPrice() ?? 0M;
        // Without a limit price or a market price, no cost can be given, and callers take null as
        // "unknown".
        if (marketPrice == decimal.Zero)
            return null;

        // The multiplier is the quote value of one unit. For spot that is the price. For
        // USD-valued contracts it is ctVal itself. Otherwise it is ctVal times price.
        var multiplier = instrumentInfo.InstType == Constants.InstType.Spot
            ? marketPrice
            : instrumentInfo.CtValCcy == Constants.Currency.Usd
                ? ctVal
                : ctVal * marketPrice;

        // The margin part of the cost. For example, a USD-valued contract with ctVal 100, volume
        // 3, price 50000 and leverage 10 gives 100*3/50000/10 = 0.0006.
        var notionalUsd = (instrumentInfo.CtValCcy == Constants.Currency.Usd
            ? multiplier * volume / marketPrice / leverage
            : multiplier * volume / leverage);

        // The fee is taken on the full notional, not the leveraged one, so it does not shrink with
        // leverage.
        var fee = instrumentInfo.CtValCcy == Constants.Currency.Usd ?
            multiplier * volume / marketPrice * feeRate :
            multiplier * volume * feeRate;
        
        // For a contract not valued in USD, with ctVal 0.01, price 50000, volume 2 and leverage 5:
        // the multiplier is 500, the margin part is 500*2/5 = 200, the fee is 1000 times the rate,
        // and the result is 200 plus that fee.
        var pnlWithFee = notionalUsd + fee;

        return pnlWithFee;
    }

    /// <summary>
    /// Sends one set-leverage request on the private socket and waits for the reply. A failed reply
    /// or a failed send is logged and then thrown to the caller. The portfolio for the security's
    /// quote currency and the security under (AccountID, Code) must both already be known;
    /// otherwise KeyNotFoundException is thrown before anything is sent.
    /// </summary>
    protected override async Task OnChangeMarginParametersAsync(Position position,
        bool? isIsolated,
        decimal? leverage)
    {
        // The socket state is checked before the argument, so with a closed socket a null position
        // gives InvalidOperationException, not ArgumentNullException.
        if (privateWebSocket?.State is not WebSocketState.Open)
            throw new InvalidOperationException("Cannot set percent of unrealized profit if connection isn't established.");

        if (position is null)
            throw new ArgumentNullException(nameof(position));

        if (!_portfolios
            .TryGetValue(position.Security.QuoteCurrency!, out var portfolio))
            throw new KeyNotFoundException($"Portfolio \"{position.Security.QuoteCurrency}\" not found.");

        if (!_securities.TryGetValue((position.Portfolio.AccountID, position.Security.Code), out var security) ||
            security is null)
            throw new KeyNotFoundException($"Security \"{position.Security}\" not found");

        // Null arguments are passed on as null, so a call can change only the margin mode or only
        // the leverage. Leverage is formatted in the invariant culture so the decimal point stays
        // a dot.
        var request = new SetLeverageRequest(
                MgnMode: isIsolated is null ? null : isIsolated == true ? MarginModes.Isolated : MarginModes.Cross,
                Lever: leverage?.ToString(CultureInfo.InvariantCulture),
                instId: position.Security.Code,
                PosSide: null,
                Ccy: null);

        try
        {
            var response = await privateWebSocket!.ExecuteAsync(
                Constants.RequestType.SetLeverage,
                request);

            if (response.IsSuccess)
            {
                // Only the first entry of the reply's data is read, and only for the log line.
                var message = response.Body.Data[0];
                this.LogInfo($"Successfully set lever {message.SLever} to {message.MgnMode} {message.InstId}.");
            }
            else
            {
                // This exception passes through the catch below, so it is logged a second time
                // there before it reaches the caller.
                var ex = new Exception($"Okx reported error {response.Body.Code} {response.ErrorMessage}");
                this.LogError(ex.Message, ex);
                throw ex;
            }
        }
        catch (Exception ex)
        {
            this.LogError("Unable to set margin parameters", ex);
            throw;
        }
    }

    /// <summary>
    /// Runs as async void. The status switches to Disconnected before any socket closes. Then each
    /// socket is closed and awaited in turn: the public sockets, the private socket,
    /// businessWebsocket302 and businessWebsocket301. The finally block frees the reconnect token
    /// even when a close or a wait throws, so the token is free for the next connect.
    /// </summary>
    protected override async void OnDisconnect()
    {
        // Waits for any connect that is running before it closes the sockets.
        await _reconnectToken.BeginOperationAsync();
        try
        {
            SwitchConnectionStatus(ConnectionStatus.Disconnected);

            foreach (var public_websocket in publicWebSockets)
            {
                if (public_websocket.IsConnected)
                    public_websocket.Close();
                // Waits for close even when the socket was not connected, so the wait must return
                // for a socket that is already closed.
                await public_websocket.WaitForClose();
            }

            if (privateWebSocket?.IsConnected == true)
                privateWebSocket.Close();
            // The wait happens for any non-null socket, whether or not it was closed just above.
            if (privateWebSocket is not null)
                await privateWebSocket.WaitForClose();

            if (businessWebsocket302?.IsConnected == true)
                businessWebsocket302.Close();
            if (businessWebsocket302 is not null)
                await businessWebsocket302.WaitForClose();

            if (businessWebsocket301?.IsConnected == true)
                businessWebsocket301.Close();
            if (businessWebsocket301 is not null)
                await businessWebsocket301.WaitForClose();
        }
        finally
        {
            _reconnectToken.EndOperation();
        }
    }

    /// <summary>
    /// Searches for a plain ID as a future: the filter carries the code and SecType.Future and goes
    /// to the filter overload.
    /// </summary>
    protected override void OnSearchSecurities(string securityId)
    {
        var filter = new SecurityFilter
        {
            Code = securityId,
            Type = SecType.Future
        };
        OnSearchSecurities(filter);
    }

    /// <summary>
    /// Fetches the full list of swap instruments and then of spot instruments through the private
    /// socket and registers them. It then ties currency balances to their securities as positions
    /// and refreshes open interest for stored swap instruments. Any exception, such as an error
    /// reply or an empty list for either type, ends the whole search and is only logged.
    /// </summary>
    protected override async Task OnSearchSecuritiesAsync(SecurityFilter filter)
    {
        var instTypes = new[] { Constants.InstType.Swap, Constants.InstType.Spot };
        try
        {
            var instrumentsMap = new Dictionary<string, InstrumentInfo>();
            foreach (var instType in instTypes)
            {
                var request = new GetInstrumentsRequest(
                    InstType: instType);

                var (error, body) = 
                    await privateWebSocket!.ExecuteAsync(
                        Constants.RequestType.Instruments,
                        request
                    );

                if (error is not null)
                    throw new Exception($"[{instType}] Request failed. {error}");

                if (body!.Data.IsEmpty())
                    throw new Exception($"[{instType}] Unsuccessful response from Okx.");

                // ProcessInstruments registers the securities and zero positions before the map is
                // filled, so _securities holds them by the time balances are processed below.
                ProcessInstruments(body.Data);
                foreach (var instrumentInfo in body.Data)
                    instrumentsMap.Add(instrumentInfo.InstId, instrumentInfo);
            }

            // Force to process positions since we have all securities in _securities dict
            foreach (var balanceResponse in await base.OnGetPortfoliosAsync())
            foreach (var balance in balanceResponse.Balances)
            {
                // Each balance is treated as a position manager and tied to the security keyed by
                // (Ccy, Ccy). The indexer throws KeyNotFoundException when no such security
                // exists, and that ends the search.
                var positionManager = (ISecurityPositionManager)balance;
                positionManager.Security = _securities[(balance.Ccy, balance.Ccy)];
                ProcessPosition(balance.Ccy, balance.Ccy, (update, item) => item.Update(positionManager));
            }

            // Only keys of _openInterests that are swap instruments from this search get a
            // request. Other keys are passed over without any delay.
            foreach (var (instId, openInterest) in _openInterests)
                if (instrumentsMap.TryGetValue(instId, out var instrumentInfo) && instrumentInfo.InstType == Constants.InstType.Swap)
                {
                    var request = new OpenInterestRequest(instrumentInfo.Uly);
                    var (error, body) =
                        await privateWebSocket!.ExecuteAsync(
                            Constants.RequestType.OpenInterest,
                            request
                        );
                    // A failed or empty reply is skipped without any log, and the loop moves on to
                    // the next instrument.
                    if (error is null && body!.Data is { Count: > 0 })
                    {
                        // The request is made by Uly, so the reply can hold several instruments.
                        // Only the one asked for is kept.
                        var oiData = body.Data.Where(x => x.InstId == instId).ToList();
                        foreach (var data in oiData)
                        {
                            data.InstType = instrumentInfo.InstType;
                            data.CtVal = instrumentInfo.CtVal;
                        }
                        ProcessOpenInterestData(oiData);
                    }

                    // Spaces out the open interest requests.
                    if (_openInterests.Count > 0)
                        await Task.Delay(TimeSpan.FromMilliseconds(100));
                }
        }
        catch (Exception ex)
        {
            this.LogError(Resources.FailedToSearchSecurities, ex);
        }
    }

    /// <summary>
    /// Securities without a parent go to the base logic. Others are matched to portfolios whose
    /// currency and clearing currency both equal the quote currency. A null quote currency gives an
    /// empty list.
    /// </summary>
    protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
    {
        if (security.Parent is null)
            return base.OnGetPortfolios(security);

        var currency = security.QuoteCurrency;
        return currency is not null
            ? Portfolios.Where(p =>
                p.Currency == currency
                && p.ClearingCurrency == currency)
            : Array.Empty<Portfolio>();
    }

    /// <summary>
    /// Both steps run synchronously, so every path returns a completed task. Open interest is
    /// subscribed only when isInstTypeOpenInterest() returns false.
    /// </summary>
    protected override Task OnSubscribeMarketDataAsync(Security security,
        SubscriptionType subscriptionTypes)
    {
        trackedSecurities(security, subscriptionTypes, true);
        // Spot has no open interest, so only swaps subscribe to it.
        if (security.Exchange == Constants.InstType.Spot)
            return Task.CompletedTask;
        if (!isInstTypeOpenInterest())
            SubscribeOpenInterest(security);
        return Task.CompletedTask;
    }

    protected override Task OnUnsubscribeMarketDataAsync(Security security,
        SubscriptionType subscriptionTypes)
    {
        // Passes false to the same tracker that the subscribe call passes true to.
        trackedSecurities(security, subscriptionTypes, false);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Stores the order in _orders under its client ID before the request is awaited, then sends it
    /// on the private socket. A rejected reply logs the reason, removes the entry keyed by order.Id
    /// and marks the order Failed. An accepted reply changes nothing here; later state changes are
    /// made by push handlers such as ProcessPrivateOrder.
    /// </summary>
    protected override async Task OnRegisterOrderAsync(Order order)
    {
        if (order.Type == OrderTypes.Conditional)
            throw new InvalidOperationException("Cannot create conditional orders.");

        var (request, injection) = this.CreateOrder(order);

        // Map the order ID to the order for future reference
        _orders[request.ClOrdId!] = order;

        var response = await privateWebSocket!
            .ExecuteAsync<PlaceOrderRequest, OrderResult, OkxOrderResponse>(
                Constants.RequestType.PlaceOrders, request, injection);

        switch (response.IsSuccess)
        {
            case false:
            {
                var rejectInfo = response.BriefRejectInfo;
                this.LogWarn($"Unable to place order. {rejectInfo.message}");

                // Terminate the order
                _orders.TryRemove(order.Id.ToString(), out _);
                ProcessOrder(
                    order.Portfolio.AccountID!,
                    order.Security.Code,
                    order.Id,
                    (_, item) => item.State = OrderStates.Failed);
            }
            break;

            case true:
                break;
        }
    }

    /// <summary>
    /// For swaps, converts between an amount and a contract count using the contract value and the
    /// price; a zero volume or a zero price gives 0. All other securities go to the base
    /// conversion.
    /// </summary>
    protected override decimal OnConvertCurrency(Security security,
        string currencyFrom, string currencyTo,
        decimal volume, decimal? limitPrice = null)
    {
        if (security.Exchange == Constants.InstType.Swap)
        {
            if (volume == decimal.Zero)
                return decimal.Zero;
            var instrumentInfo = (InstrumentInfo)security.Parent!;

            // A zero price returns zero instead of dividing by zero.
            switch (limitPrice ?? security.GetMarketPrice() ?? 0M)
            {
                case decimal.Zero:
                    return decimal.Zero;

                case var l_marketPrice:
                    // l_ctVal is parsed once and used by both directions below. In the
                    // coin-to-contract direction, contracts not valued in USD are not truncated: a
                    // volume of 1000 at price 50000 with ctVal 0.01 gives 1000/(0.01*50000) = 2.
                    var l_ctVal = instrumentInfo.CtVal.StrToDecimal();
                    {
                        // For a USD-valued contract, ctVal / price is the coin value of one
                        // contract.
                        var l_ctValue = l_ctVal / l_marketPrice;

                        // For example, with a USD contract value of 100 and a price of 50000, a
                        // volume of 500 gives 500*100/50000 = 1. With a coin contract value of
                        // 0.01 at the same price, a volume of 2 gives 0.01*2*50000 = 1000.
                        if (currencyFrom == Constants.Currency.Usd)
                            return instrumentInfo.CtValCcy == Constants.Currency.Usd
                                ? volume * l_ctVal / l_marketPrice
                                : l_ctVal * volume * l_marketPrice;

                        // Coin to contracts. USD-valued contracts are truncated to whole
                        // contracts. For example, 1 coin at 50000 with ctVal 100 gives 500.
                        return instrumentInfo.CtValCcy == Constants.Currency.Usd
                            ? Math.Truncate(volume / l_ctValue)
                            : volume / (l_ctVal * l_marketPrice);
                    }
            }
        }

        return base.OnConvertCurrency(security, currencyFrom, currencyTo, volume, limitPrice);
    }

    /// <summary>
    /// Builds one cancel request for both kinds of order. A conditional order is named by an AlgoId
    /// taken from ExtId, with an empty client ID. Any other order is named by its exchange ID and
    /// client ID. The two branches below differ only in request type and result type.
    /// </summary>
    protected override async Task OnCancelOrderAsync(Order order, long extId)
    {
        var request = new CancelOrderRequest(
            InstId: order.Security.Code,
            OrdId: order.ExtId.ToString(),
            ClOrdId: order.Type == OrderTypes.Conditional ? "" : order.Id.ToString(),
            AlgoId: order.Type == OrderTypes.Conditional ? order.ExtId.ToString() : "",
            AlgoClOrdId: "",
            InstType: "",
            Uly: "",
            AdvanceAlgos: "",
            TriggerPx: "");

        if (order.Type == OrderTypes.Conditional)
        {
            var response = await privateWebSocket!
            .ExecuteAsync<CancelOrderRequest, StopOrderResult, CancelAlgosRequest>(
                Constants.RequestType.CancelAlgos, request, null);
            var (orderResult, rejectInfo) = response;
            // Success needs a result and no reject info. A reply with neither counts as a failure
            // and logs the transport error message.
            var isSuccess = orderResult is not null && rejectInfo is null;

            if (isSuccess)
            {
                this.LogInfo($"Order {order.Id} successfully cancelled.");
                return;
            }

            this.LogWarn($"Unable to cancel order. {rejectInfo?.message ?? response.ErrorMessage}");

            // Revert order status
            ProcessOrder(
                order.Portfolio.AccountID!,
                order.Security.Code,
                order.Id,
                (_, item) =>
                {
                    if (item.State is not OrderStates.Pending)
                        item.State = order.State;
                });

        }
        else
        {
            var response = await privateWebSocket!
            .ExecuteAsync<CancelOrderRequest, CancelOrderResult, CancelOrderRequest>(
                Constants.RequestType.CancelOrders, request, null);
            var (orderResult, rejectInfo) = response;
            var isSuccess = orderResult is not null && rejectInfo is null;

            if (isSuccess)
            {
                this.LogInfo($"Order {order.Id} successfully cancelled.");
                return;
            }

            this.LogWarn($"Unable to cancel order. {rejectInfo?.message ?? response.ErrorMessage}");
            // Revert order status
            ProcessOrder(
            order.Portfolio.AccountID!,
            order.Security.Code,
            order.Id,
            (_, item) =>
            {
                // Keeps a Pending state. Otherwise it restores the state the caller's order holds.
                if (item.State is not OrderStates.Pending)
                    item.State = order.State;
            });
        }
    }

    #region WS

    /// <summary>
    /// Stores a pushed position under the code generated from its currency together with its
    /// InstId. Quantity, average price, liquidation price and unrealized PnL arrive as strings and
    /// are parsed here.
    /// </summary>
    private void ProcessPositions(OkxPosition position)
    {
        var name = position.Ccy;
        var code = GeneratePositionCode(name);
        var qty = position.Pos.StrToDecimal();
        var price = position.AvgPx.StrToDecimal();
        var liqPx = position.LiqPx.StrToDecimal();
        var unrealizedPnl = position.UnrealizedPl.StrToDecimal();
        ProcessPosition(
            code,
            position.InstId,
            (_, item) => item.Update(
                qty,
                price,
                unrealizedPnl,
                liqPx,
                null,
                null,
                GetLeverageSettings()));
    }

    /// <summary>
    /// Builds a new risk object on each call, with a leverage step of 0.01 and nothing else set.
    /// </summary>
    private OkxRiskInfo GetLeverageSettings()
        => new OkxRiskInfo()
        {
            LeverageIncrement = 0.01m,
        };

    private void ProcessBalance(BalanceInfo balanceInfo)
    {
        // The same generated code is passed as both portfolio arguments, and it is the same code
        // ProcessInstruments uses for positions.
        var code = GeneratePositionCode(balanceInfo.Ccy);
        ProcessPortfolio(
            code,
            code,
            portfolio =>
            {
                if (portfolio.BalanceCurrency == Constants.Currency.Usdt)
                {
                    var t = portfolio.Position;
                }
                else
                {
                    var t = portfolio.Position;
                }
            });
    }

    /// <summary>
    /// Splits one ticker into two best-price updates, bid then ask, with the same timestamp on
    /// both. A missing or unparsable Ts is read as 0 ms.
    /// </summary>
    private void ProcessTicker(string instId, TickerInfo tickerInfo)
    {
        var localTime = tickerInfo.Ts.ToInt64().GetValueOrDefault().FromUnixTimestampMs();

        ProcessBestBidAsk(
            instId,
            localTime,
            MarketDataType.Bid,
            tickerInfo.BidPx.StrToDecimal(),
            tickerInfo.BidSz.StrToDecimal(),
            string.Empty);

        ProcessBestBidAsk(
            instId,
            localTime,
            MarketDataType.Ask,
            tickerInfo.AskPx.StrToDecimal(),
            tickerInfo.AskSz.StrToDecimal(),
            string.Empty);
    }

    /// <summary>
    /// Every trade in the push carries the open interest stored for the instrument, or the default
    /// value when none is stored. A side other than buy or sell throws, so the trades not yet
    /// handled in that push are dropped; the trades case in WsOnMessage logs it.
    /// </summary>
    private void ProcessTick(WsTickPush message)
    {
        var symbol = message.Info.InstId;
        _openInterests.TryGetValue(symbol, out var openInterest);

        // Ticks are walked from last to first.
        for (var i = message.Ticks.Length - 1; i >= 0; i--)
        {
            var trade = message.Ticks[i];

            // A trade ID that does not parse becomes 0.
            var tradeId = trade.TradeId.ToInt64().GetValueOrDefault();
            var converted = trade.Time.ToInt64().GetValueOrDefault().FromUnixTimestampMs();
            var price = trade.Price.StrToDecimal();
            var volume = trade.Size.StrToDecimal();

            TradeDirection side;
            switch (trade.Side)
            {
                case Constants.Buy:
                    side = TradeDirection.Buy;
                    break;
                case Constants.Sell:
                    side = TradeDirection.Sell;
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"{nameof(trade.Side)}: " + trade.Side + ".");
            }

            ProcessTick(symbol, tradeId, converted, side, price, volume, string.Empty, openInterest);
        }
    }

    /// <summary>
    /// Turns each bid and ask row of the first book entry into a MarketDepth, tracks it on the
    /// builder's change set for the instrument, and hands the changes to ProcessMarketDepths. An
    /// empty Dom throws on the index, and WsOnMessage catches it.
    /// </summary>
    private void ProcessDepth(WsDomPush message)
    {
        var symbol = message.Info.InstId;
        // Only the first book entry of the push is used, and its time stamps every level.
        var localTime = message.Dom[0].Time.ToInt64().GetValueOrDefault().FromUnixTimestampMs();

        var tracker = _domBuilder.BeginChanges(symbol);

        var depthsToUpdate = ProcessOnlyDepthStream(message.Dom[0].Bids, MarketDataType.Bid, localTime);
        depthsToUpdate.AddRange(ProcessOnlyDepthStream(message.Dom[0].Asks, MarketDataType.Ask, localTime));

        foreach (var depth in depthsToUpdate)
            tracker.TrackChange(depth);

        var changes = tracker.GetChanges();

        ProcessMarketDepths(symbol, _ => changes);
    }

    /// <summary>
    /// Each row is read as price at index 0 and size at index 1. Any further entries in a row are
    /// ignored, and a shorter row throws.
    /// </summary>
    private List<MarketDepth> ProcessOnlyDepthStream(string[][] rawDepth, MarketDataType type, DateTime time)
    {
        var updates = rawDepth
            .Select(data => new MarketDepth(data[0].StrToDecimal(), data[1].StrToDecimal(), type)
            {
                Time = time
            })
            .ToList();

        return updates;
    }

    /// <summary>
    /// Registers each instrument as a security and as a zero position. The exchange name equals the
    /// instrument type, and the security is given both the bare InstId and the InstId with that
    /// type appended. A type other than spot or swap throws ArgumentException, so the instruments
    /// after it in the same batch are not processed.
    /// </summary>
    private void ProcessInstruments(
        IEnumerable<InstrumentInfo> instrumentInfos)
    {
        foreach (var instrumentInfo in instrumentInfos)
        {
            string exchange;
            switch (instrumentInfo.InstType)
            {
                case Constants.InstType.Spot:
                    exchange = Constants.InstType.Spot;
                    break;
                case Constants.InstType.Swap:
                    exchange = Constants.InstType.Swap;
                    break;
                default:
                    throw new ArgumentException($"{nameof(instrumentInfo.InstType)}: {instrumentInfo.InstType}");
            }

            ProcessSecurity(instrumentInfo.InstId, $"{instrumentInfo.InstId}:{exchange}", instrumentInfo, (update, item, security) =>
            {
                security.Exchange = exchange;
                security.PriceStep = instrumentInfo.TickSz.StrToDecimal();
            });

            // Positions are grouped under the quote currency for spot and under the settlement
            // currency for swaps.
            var quoteCurrency = instrumentInfo.InstType == Constants.InstType.Spot
                ? instrumentInfo.QuoteCcy
                : instrumentInfo.SettleCcy;

            var positionCode = GeneratePositionCode(quoteCurrency!);
            ProcessPosition(
                positionCode,
                instrumentInfo.InstId,
                (_, item) =>
                {
                    var leverageSettings = GetLeverageSettings();
                    // A zero quantity with the default leverage settings registers a flat position
                    // for the instrument.
                    return item.Update(
                        0M,
                        null,
                        null,
                        null,
                        null,
                        null,
                        leverageSettings);
                });
        }
    }

    /// <summary>
    /// Stores each value by InstId, replacing any earlier value, then has the security recompute
    /// its lot from GetAutodetectedLot.
    /// </summary>
    private void ProcessOpenInterestData(
        IEnumerable<OiData> oi)
    {
        foreach (var data in oi)
        {
            var value = data.Oi.StrToDecimal();
            _openInterests[data.InstId] = value;
            ProcessSecurity(data.InstId, security => security.Lot = security.GetAutodetectedLot());
        }
    }

    /// <summary>
    /// Finds the account through the first security with this code and then the first portfolio in
    /// that security's quote currency. If either is not loaded yet, KeyNotFoundException is thrown
    /// and WsOnMessage only logs the push. For example, an Effective state marks the order Filled,
    /// and states not listed keep the current state.
    /// </summary>
    private void ProcessStopOrder(OkxStopOrder stopOrder)
    {
        var symbol = stopOrder.InstId;
        var quoteCurrency = Securities.FirstOrDefault(x => x.Code == symbol)?.QuoteCurrency;
        var account = Portfolios.FirstOrDefault(x => x.Currency == quoteCurrency)?.AccountID;
        if (account is null)
            throw new KeyNotFoundException($"Portfolio {quoteCurrency} doesn't exists, wait until load.");
        
        // An order without a client ID gets a made-up ID from a hash of the exchange ID and
        // symbol.
        var orderId = string.IsNullOrEmpty(stopOrder.ClOrdId)
                    ? GenerateOrderId(stopOrder.AlgoId, symbol!)
                    : stopOrder.ClOrdId.ToInt64().GetValueOrDefault();

        ProcessOrder(account, symbol, orderId, (update, item) =>
        {
            item.State = stopOrder.State switch
            {
                Types.Canceled => OrderStates.Cancelled,
                Types.Effective => OrderStates.Filled,
                Types.PartiallyFilled => OrderStates.Active,
                Types.Live => OrderStates.Active,
                _ => item.State,
            };
        });
    }

    /// <summary>
    /// Finds the account the same way as ProcessStopOrder and updates the order state from the
    /// exchange's state text. Unless the PnL is "0", it then passes the order on to the position
    /// and the portfolio as well. A ClOrdId that is present but not numeric gives ID 0 here,
    /// whereas ProcessMyTrade falls back to the hash.
    /// </summary>
    private void ProcessPrivateOrder(OkxOrder okxOrder)
    {
        var symbol = okxOrder.InstId;
        var quoteCurrency = Securities.FirstOrDefault(x => x.Code == symbol)?.QuoteCurrency;
        var account = Portfolios.FirstOrDefault(x => x.Currency == quoteCurrency)?.AccountID;
        if (account is null)
            throw new KeyNotFoundException($"Portfolio {quoteCurrency} doesn't exists, wait until load.");

        var orderId = string.IsNullOrEmpty(okxOrder.ClOrdId)
            ? GenerateOrderId(okxOrder.OrdId, symbol)
            : okxOrder.ClOrdId!.ToInt64().GetValueOrDefault();

        ProcessOrder(account!, symbol, orderId, (update, item) =>
        {
            // State texts not listed leave the state as it is.
            switch (okxOrder.State)
            {
                case "canceled":
                    item.State = OrderStates.Cancelled;
                    break;
                case "filled":
                    item.State = OrderStates.Filled;
                    break;
                case "partially_filled":
                case "live":
                    item.State = OrderStates.Active;
                    break;
            }
        });

        // Zero PnL skips the balance and position update.
        if (okxOrder.Pnl == "0")
            return;

        // Only the exact text "0" skips these updates; "0.0" or an empty PnL still reaches them.
        ProcessPosition(account, symbol, (update, item) => item.PropagateBalanceAndPosition(okxOrder));
        ProcessPortfolio(account!, account!, portfolio => portfolio.PropagateBalance(okxOrder));
    }

    /// <summary>
    /// string.GetHashCode is randomised per process in .NET, so these IDs change between runs.
    /// Also, Math.Abs(int.MinValue) throws OverflowException.
    /// </summary>
    private long GenerateOrderId(string orderIdPart, string symbolPart)
    {
        // The parts are joined with no separator, so ("12","3") and ("1","23") form the same
        // string and get the same ID.
        var deterministicString = orderIdPart + symbolPart;
        return Math.Abs(deterministicString.GetHashCode());
    }

    private void ProcessMyTrade(OkxOrder myTrade)
    {
        // A client ID that does not parse falls back to the hashed ID, the same as for orders.
        var orderId = myTrade.ClOrdId.ToInt64()
                      ?? GenerateOrderId(myTrade.OrdId, myTrade.InstId);

        // The trade is keyed by the resolved order ID and the exchange trade ID, and its fields
        // are filled from the fill push.
        ProcessMyTrade(orderId, myTrade.TradeId, trade => trade.PropagateMyTrade(myTrade));
    }

    /// <summary>
    /// Sends a structured ping request on the private socket, whereas OnSendHeartbeat sends the raw
    /// ping text. The send is not awaited, so the returned task completes before the send does.
    /// </summary>
    private async Task SendHeartBeatMessage()
    {
        var pingRequest = new PingRequest
        {
            ReqType = Constants.RequestType.Ping
        };
        privateWebSocket!.SendAsync(Constants.RequestType.Ping, request: pingRequest);
    }


    #endregion

    #region WS Common

    /// <summary>
    /// Hooks up the handlers: WsOnConnected switches the status to Connected, each public socket
    /// resubscribes when it connects, and every active socket routes messages, disconnects and
    /// errors to the handlers below. OnConnect calls this first, before Establish.
    /// </summary>
    private void ConfigureWebSocket()
    {
        ge.Connected += WsOnConnected;

        foreach (var websocket in publicWebSockets)
        {
            websocket.Connected += PublicWebSocketInternalOnConnected;
        }

        foreach (var item in GetActiveWebSockets())
        {
            item.Message += WsOnMessage;
            item.Disconnected += WsOnDisconnected;
            item.Error += WsOnError;
        }
    }

    #region Connections
    /// <summary>
    /// Runs on every Connected event of a public socket, so public subscriptions are sent again
    /// each time one connects.
    /// </summary>
    private async void PublicWebSocketInternalOnConnected(ObvenoWebSocket webSocket)
    {
        await SubscribeToPublicChannelInternal();
    }

    private async void WsOnConnected(ObvenoWebSocket webSocket)
    {
        this.LogInfo("Connection successfully estabilished.");
        SwitchConnectionStatus(ConnectionStatus.Connected);
    }
    #endregion Connections
    #region Logging

    /// <summary>
    /// Entry point for all pushed messages. Pong text is dropped, everything else is parsed as a
    /// push, messages without data are dropped, and the channel name picks the handler; channels
    /// not listed are ignored. Any exception from a handler is caught and logged here, so one bad
    /// message does not stop the ones after it.
    /// </summary>
    private async void WsOnMessage(ObvenoWebSocket webSocket, string data)
    {
        try
        {
            if (string.Equals(data, Constants.Pong, StringComparison.Ordinal))
                return;

            var response = JsonConvert.DeserializeObject<OkxSocketMessage<PushedResponse>>(data);
            if (response?.Data is null)
                return;

            // A message that has data but no Arg throws here and is logged by the catch below.
            switch (response!.Arg.Channel)
            {
                case WsChannels.OkxPingResponse:
                    break;

                case WsChannels.OkxAccountsChannel:
                    var positionHistories = response.Data.SelectToList(BalanceInfo.FromBalanceDataArray);
                    // Cross-margin accounts update only the balance. Other margin modes update
                    // both the balance and the position.
                    foreach (var balance in positionHistories)
                        if (balance.MgnMode == Constants.MarginModes.OKX.Cross)
                            ProcessBalance(balance);
                        else
                            ProcessBalanceAndPosition(balance);
                    break;

                case WsChannels.OkxPositionHistoryChannel:
                    break;

                case WsChannels.OkxPositionsChannel:
                    var positions = response.Data.SelectToList(
                        PositionsResponse.ToOkxPosition);
                    foreach (var okxPosition in positions)
                        ProcessPositions(okxPosition);
                    break;

                case WsChannels.OkxTickerChannel:
                    foreach (var rawTick in response.Data.Select(WsTickerPush.TryCreate))
                    {
                        // Only the first ticker entry of each push item is used.
                        ProcessTicker(rawTick.Info.InstId, rawTick.Ticks[0]);
                    }
                    break;

                case WsChannels.OkxTradesChannel:
                    // This case has its own catch, which logs the exception's own message; other
                    // channels rely on the outer catch.
                    try
                    {
                        var rawTickResponse = response.Data.SelectToList(WsTickPush.TryCreate);
                        foreach (var rawTick in rawTickResponse)
                            ProcessTick(rawTick);
                    }
                    catch (Exception e)
                    {
                        this.LogError(e.Message, e);
                    }

                    break;

                case WsChannels.OkxBooks5Channel:
                    foreach (var rawTick in response.Data.Select(WsDomPush.TryCreate))
                    {
                        ProcessDepth(rawTick);
                    }
                    break;

                case WsChannels.OkxInstrumentsChannel:
                    var rawInstruments = response.Data.SelectToList(InstrumentsResponse.ToInstrumentInfo);
                    ProcessInstruments(rawInstruments);
                    break;

                case WsChannels.OkxOpenInterest:
                    var rawOpenInterests = response.Data.SelectToList(OpenInterestResponse.ToOiData);
                    ProcessOpenInterestData(rawOpenInterests);
                    break;

                case WsChannels.OkxOrdersAlgoChannel://stop-order

                    // Stop orders are handled one by one, and a throw on one of them ends the rest
                    // of the batch through the outer catch.
                    var rawStopOrder = response.Data.SelectToList(OrderResponse.ToOkxStopOrder);
                    foreach (var stopOrder in rawStopOrder)
                        ProcessStopOrder(stopOrder);

                    break;

                case WsChannels.OkxOrdersChannel:

                    var rawOrder = response.Data.SelectToList(OrderResponse.ToOkxOrder);
                    foreach (var order in rawOrder)
                        ProcessPrivateOrder(order);

                    break;

                case WsChannels.OkxOrdersONChannel:

                    var rawOrderOnChannel = response.Data.SelectToList(OrderResponse.ToOrdersOnChannel);

                    // Only the first element's type is checked, and option batches are skipped.
                    if (!rawOrderOnChannel[0].instType.Equals("OPTION"))
                    {
                        var rawOrderOn = rawOrderOnChannel.SelectToList(Orders.ToOkxOrder);
                        foreach (var order in rawOrderOn)
                            ProcessPrivateOrder(order);
                    }

                    break;

                case WsChannels.OkxFillsChannel:
                    // Fills are parsed with the same converter as orders, and each one is then
                    // recorded as an own trade through ProcessMyTrade.
                    var myTrades = response.Data.SelectToList(OrderResponse.ToOkxOrder);
                    foreach (var myTrade in myTrades)
                        ProcessMyTrade(myTrade);
                    break;

                case WsChannels.OkxLoginResponse:
                    // Login succeeds only on a login event with code 0.
                    _isLogged = response.Event == Constants.EventName.Login && response.Code == 0;
                    break;
            }
        }
        catch (Exception ex)
        {
            this.LogError("Message reaction was unsuccessful", ex);
        }
    }
    #endregion Logging
    #endregion WS Common
}
