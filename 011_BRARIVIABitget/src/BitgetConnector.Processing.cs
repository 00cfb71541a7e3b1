/*
 * Turns Bitget order, position, margin, ticker, depth and trade payloads into calls on the base
 * connector's ProcessOrder, ProcessPosition, ProcessPortfolio, ProcessSecurity,
 * ProcessMarketDepths and ProcessTick handlers. Portfolio keys are built by one helper from the
 * optional portfolio name and the margin coin, and order ids come from the number after the last
 * '#' in a client id, or else from a hash of the exchange order id and instrument. Connect hands
 * its pending task to _connectionCompletionTaskSource, and the rate-limiter helpers only format
 * warnings.
 */
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;

using BRARIVIA.Attributes.Editors;
using BRARIVIA.Bitget.EnumMessages;
using BRARIVIA.Bitget.RestMessages;
using BRARIVIA.Bitget.WsMessages;
using BRARIVIA.Localization;

using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Bitget;

public partial class BitgetConnector : AsyncConnector<string, string>
{
    private BitgetMarket CloneMarketDataAndAttachMarginCoins(IEnumerable<BitgetMarket> data, string setting, string symbol)
    {
        // Takes the first market whose Symbol equals setting and returns the clone from
        // MemberwiseClone, so the entry in data keeps its own Symbol; null when nothing matches.
        var contract = data.FirstOrDefault(marketData => marketData.Symbol == setting)?.MemberwiseClone();
        if (contract != null)
        {
            contract.Symbol = symbol;
            // Margin coins are replaced only when the map has an entry for the new symbol;
            // otherwise the clone keeps the values of the source market.
            if (_symbolsToMarginCoinsMap.TryGetValue(symbol, out string[] marginCoins))
                contract.SupportMarginCoins = marginCoins;
            return contract;
        }
        else
            return null;
    }

    private void CheckApiCredentials(BitgetApiSettings settings)
    {
        if (settings.Key.IsNullOrEmpty())
            throw new ArgumentNullException(Strings.ApiKeyMustBeSpecified);
        if (settings.Secret.IsNullOrEmpty())
            throw new ArgumentNullException(Strings.ApiSecretKeyMustBeSpecified);
    }

    /// <summary>
    /// The returned task is not completed here: it is stored in _connectionCompletionTaskSource and
    /// finishes when that stored source is set, so a second call replaces the source of the first.
    /// </summary>
    private Task<ObvenoWebSocket> Connect(string subscribeMessage, bool isPrivateSocket)
    {
        if (string.IsNullOrWhiteSpace(ApiSettings.Key))
            throw new ArgumentNullException(Strings.ApiKeyMustBeSpecified);
        if (string.IsNullOrWhiteSpace(ApiSettings.Secret))
            throw new ArgumentNullException(Strings.ApiSecretKeyMustBeSpecified);

        TaskCompletionSource<ObvenoWebSocket> completionTaskSource = new TaskCompletionSource<ObvenoWebSocket>();
        try
        {
            _connectionCompletionTaskSource = completionTaskSource;
            // If StartClient throws, the error is logged and put on the task instead of being
            // thrown to the caller.
            _ws.StartClient(ApiSettings.BaseWebsocketAddress);
            return completionTaskSource.Task;
        }
        catch (Exception ex)
        {
            this.LogError(Strings.FailedToConnect, ex);
            completionTaskSource.SetException(ex);
        }

        return completionTaskSource.Task;
    }
    /// <summary>
    /// nameof(rateLimiter) yields the parameter name, so every message from these helpers begins
    /// with the text rateLimiter followed by the reason and the timeout in milliseconds.
    /// </summary>
    private void LogRateLimiterTimeout(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.HasTimedOut} {timeoutMs} {Strings.TheRequestHasBeenSkipped}");

    private void LogRateLimiterMaxCount(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedMaxCount} {timeoutMs} {Strings.TheRequestHasBeenSkipped}");

    private void LogRateLimiterHighCount(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedHighCount} {timeoutMs} {Strings.TheRequestWillBeSlowed}");

    private void LogRateLimiterMinExecutionCount(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedMinExecutionCount} {timeoutMs} {Strings.TheRequestExecutionWillBeSlowed}");

    private void LogRateLimiterExecutionHighCount(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedExecutionHighCount} {timeoutMs} {Strings.TheRequestExecutionWillBeSlowed}");

    private void LogExceedOrderCreatingCount(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedOrderCreating} {timeoutMs} {Strings.TheRequestWillBeSkipped}");

    private void LogExceedOrderCancelingCount(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedOrderCanceling} {timeoutMs} {Strings.TheRequestWillBeSkipped}");

    private void LogExceedOrderCreatingCountButWaiting(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedOrderBulkCreating} {timeoutMs} {Strings.TheRequestWillBeSlowed}");

    private void LogExceedOrderCancelingCountButWaiting(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedOrderBulkCanceling} {timeoutMs} {Strings.TheRequestWillBeSlowed}");

    private void LogExceedSyncRequestCountButWaiting(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedSyncRequest} {timeoutMs} {Strings.TheRequestWillBeSlowed}");

    private void LogRateLimiterExecutionOverTimeout(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedExecutionHighCountOverTimeout} {timeoutMs} {Strings.TheRequestWillBeSlowed}");

    /// <summary>
    /// This one case logs at debug level without flood protection; the other helpers warn with
    /// flood protection.
    /// </summary>
    private void LogRateLimiterNoTimeout(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogDebug($"{nameof(rateLimiter)} {Strings.ExceedNoTimeout} {timeoutMs} {Strings.TheRequestWillBeSlowed}");

    private void LogRateLimiterNoTimeoutStop(RateLimiter rateLimiter, int timeoutMs) =>
        this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.ExceedNoTimeout} {timeoutMs} {Strings.TheRequestWillBeSkipped}");

    private void LogRateLimiterNoTimeoutMaxStop(RateLimiter rateLimiter, int timeoutMs) =>
            this.LogWarnWithFloodProtection($"{nameof(rateLimiter)} {Strings.MaxExceedNoTimeout} {timeoutMs} {Strings.TheRequestWillBeSkipped}");

    private void ProcessMyOrders(BitgetOrder[] data)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            var bitgetOrder = data[i];

            switch (bitgetOrder.Status)
            {
                // Only fully and partially filled orders are passed to ProcessMyTrade here. The
                // other statuses are skipped.
                case BitgetOrderStatus.Order_Full_Filled:
                case BitgetOrderStatus.Order_Partial_Filled:
                    // A numeric client id wins; when it yields 0 the id falls back to the hash of
                    // OrderId and InstId, e.g. client id "x#42" gives 42.
                    long nativeId = GetExtensedOrderId(bitgetOrder.ClientId);
                    ProcessMyTrade(nativeId == 0 ? GetNativeId(bitgetOrder.OrderId, bitgetOrder.InstId) : nativeId, bitgetOrder.TradeId, bitgetOrder);
                    break;
                default:
                    break;
            }
        }
    }

    private void ProcessMyPosition(BitgetPosition position)
    {
        // The margin coin picks the portfolio, e.g. portfolio name "Main" and coin "USDT" give
        // "Main-USDT".
        string portfolioId = GeneratePortflioKey(position.MarginCoin),
               securityName = position.InstName;

        decimal quantity = position.Total.StrToDecimal(),
                currentPosition = position.Available.StrToDecimal();

        // Invert the position if it's a short position
        if (position.HoldSide == HoldSide.Short)
        {
            quantity = -quantity;
            currentPosition = -currentPosition;
        }

        decimal price = position.AverageOpenPrice.StrToDecimal();
        // Negative liquidation prices are clamped, so -5 becomes 0.
        decimal liquidationPrice = Math.Max(0, position.LiquidationPrice.StrToDecimal());
        decimal floatProfit = position.UnRealizedPnl.StrToDecimal();
        decimal? profit = position.RealizedPnl.StrToDecimal();

        // A realized PnL of exactly 0 is passed to Update as null rather than as zero.
        if (profit.HasValue && profit.Value is 0)
            profit = null;

        ProcessPosition(portfolioId, securityName, (isClosed, portfolioPosition) =>
        {
            // The platform's position takes quantity, price, profits and liquidation price through Update.
            portfolioPosition.Update(volume: quantity, averagePrice: price, closedPnL: profit, openPnL: floatProfit,
                riskInfo: (portfolioPosition.Position.Risk ?? new RiskInfo()) with { LiquidationPrice = liquidationPrice });

            return PositionIsOpened(portfolioPosition, isClosed);
        });
    }

    /// <summary>
    /// Range and sections both come from the _instrumentLeverage pair, Item1 as the lower and Item2
    /// as the upper bound, with a fixed step of 1.
    /// </summary>
    private SecurityLeverage GetLeverageRange()
        => new SecurityLeverage
        {
            // We set a default increment
            LeverageIncrement = 1.0M,

            LeverageRange = _instrumentLeverage,

            LeverageSections = SectionsHelper.GetSections(_instrumentLeverage.Item1, _instrumentLeverage.Item2)
        };


    private void ProcessBitgetOrder(BitgetOrder bitgetOrder, long? id)
    {
        // Only the text before the first '_' is kept, e.g. "ABC_X" gives "ABC".
        string securityName = bitgetOrder.InstId.Split('_').First(),
            portfolioId = GeneratePortflioKey(bitgetOrder.MarginCoin);

        // Throws when no portfolio has this key or its AccountID is null, so an order for an
        // unknown margin coin stops here.
        if (Portfolios.FirstOrDefault(p => p.PortfolioId == portfolioId)?.AccountID is not {} account)
            throw new KeyNotFoundException(
                $"{Strings.NoPortfolioFor} {portfolioId} {Strings.YouTriedToRefreshOrder}");


        long orderId = GetExtensedOrderId(bitgetOrder.ClientId);
        ProcessOrder(account, securityName, orderId, bitgetOrder);
    }

    /// <summary>
    /// Parses the text after the last '#', or the whole string when there is none: "a#17" gives 17,
    /// "17" gives 17, and a non-numeric tail or empty input gives 0.
    /// </summary>
    private long GetExtensedOrderId(string clientOid)
    {
        if (string.IsNullOrEmpty(clientOid))
            return 0;

        var id = clientOid.Split('#').Last().ToInt64();
        return id ?? 0;
    }

    private void ProcessPlanOrder(PlanOrder planOrder, long? id)
    {
        string securityName = planOrder.InstId.Split('_').First(),
            portfolioId = GeneratePortflioKey(planOrder.MarginCoin);

        if (Portfolios.FirstOrDefault(p => p.PortfolioId == portfolioId)?.AccountID is not {} account)
            throw new KeyNotFoundException(
                $"{Strings.NoPortfolioFor} {portfolioId} {Strings.YouTriedToRefreshOrder}");


        long orderId = GetExtensedOrderId(planOrder.ClientId);
        ProcessOrder(account, securityName, orderId, planOrder);
    }

    private void ProcessBitgetOrderPositionChanges(BitgetOrder bitgetOrder, decimal quantity)
    {
        // Here the portfolio key is built with the name prefix, as in ProcessBitgetOrder.
        string securityName = bitgetOrder.InstId.Split('_').First(),
            portfolioId = GeneratePortflioKey(bitgetOrder.MarginCoin);

        ProcessPosition(portfolioId, securityName, (isClosed, portfolioPosition) =>
        {
            // Adds quantity to the current volume instead of setting it, so a negative quantity
            // reduces the position.
            portfolioPosition.Update(volume: portfolioPosition.Position.Volume + quantity);

            return PositionIsOpened(portfolioPosition, isClosed);
        });

        ProcessPortfolio(portfolioId, portfolioId, portfolio =>
        {
        });
    }

    /// <summary>
    /// An empty or null portfolio name gives the bare coin, e.g. "USDT".
    /// </summary>
    private string GeneratePortflioKey(string marginCoin) =>
        (ApiSettings.PortfolioName.IsNullOrEmpty()
            ? string.Empty
            : $"{ApiSettings.PortfolioName}-") + marginCoin;


    private void RemoveOrder(string clientOid)
    {
        // Matches on the number parsed from clientOid, the same way ids were assigned in
        // ProcessBitgetOrder.
        Order order = Orders.FirstOrDefault(o => o.ExtId == GetExtensedOrderId(clientOid));

        if (order is null)
            return;

        // The order is re-processed through ProcessChangeInOrder, using the account and instrument
        // stored on the existing order.
        ProcessOrder(order.AccountID, order.Security.Instrument,
            order.ExtId, ProcessChangeInOrder);
    }

    /// <summary>
    /// The 32-bit string hash of the joined order id and instrument, widened to long.
    /// </summary>
    private long GetNativeId(string orderId, string instrument) =>
        string.Concat(orderId, instrument).GetHashCode();
    private void ProcessTriggerOrder(TriggerOrder triggerOrder)
    {
        string securityName = triggerOrder.Symbol.Split('_').First();
        string marginCoin = triggerOrder.MarginCoin;
        string portfolioId = GeneratePortflioKey(marginCoin);

        if (portfolioId is null)
            throw new KeyNotFoundException($"{Strings.NoPortfolioFor} {marginCoin} {Strings.YouTriedToRefreshOrder}");

        // Unlike ProcessMyOrders, the hash here uses the name trimmed at '_' rather than the full
        // instrument id.
        var id = GetNativeId(triggerOrder.OrderId, securityName);

        // The portfolio key itself is passed as the account, whereas the other order paths look up
        // the portfolio's AccountID.
        ProcessOrder(portfolioId, securityName, id, triggerOrder);
    }


    private void ProcessMarginBlocks(MarginBlock[] data)
    {
        foreach (var marginBlock in data)
            ProcessMarginBlock(marginBlock);
    }

    private void ProcessMarginBlock(MarginBlock data)
    {
        string portfolioId = GeneratePortflioKey(data.MarginCoin);

        ProcessPortfolio(portfolioId, portfolioId, portfolio =>
        {
            // Case-insensitive parse of the coin into Currencies; a coin with no matching member
            // sets Currency to null.
            portfolio.Currency = Enum.TryParse(data.MarginCoin, true, out Currencies currency) ? currency : null;
        });
    }



    private void ProcessWsSubDomResponse(WsSubDomResponse response)
    {
        var securityName = response.Channel.InstId;
        var tracker = _domBuilder.BeginChanges(securityName);

        // Only the first depth entry is read; bids and asks are tracked together so the builder
        // can derive a single change set and new best prices.
        var depths = ConvertBidAskToMarketDepthsList(response.Depth[0].Bids, MarketDataType.Bid);
        depths.AddRange(ConvertBidAskToMarketDepthsList(response.Depth[0].Asks, MarketDataType.Ask));

        foreach (var marketDepth in depths)
            tracker.TrackChange(marketDepth);

        var changes = tracker.GetChanges();

        // The same change list is returned for the security, computed once before the call.
        ProcessMarketDepths(securityName, security => changes);

        // Best bid and ask are each published only when the tracker reports a new value, so
        // unchanged tops produce no call.
        if (tracker.NewBestBid is not null)
            ProcessBestBidAsk(securityName, tracker.NewBestBid);

        if (tracker.NewBestAsk is not null)
            ProcessBestBidAsk(securityName, tracker.NewBestAsk);
    }

    /// <summary>
    /// Each entry is read as [price, size] strings; extra elements are ignored.
    /// </summary>
    private List<MarketDepth> ConvertBidAskToMarketDepthsList(string[][] side, MarketDataType type)
        => side.Select(item =>
                new MarketDepth
                {
                    MarketDataType = type,
                    Price = item[0].StrToDecimal(),
                    Size = item[1].StrToDecimal(),
                })
                .ToList();

    private void ProcessWsTickerInfo(TickerInfo data)
        => ProcessSecurity(data.InstId, security =>
        {
            // PricePlace is the number of decimal places, e.g. 2 gives a step of 1 / 100 = 0.01.
            security.MinPriceStep = 1M / (10M.Pow(data.PricePlace.ToInt32()));
            // VolumePlace sets Decimals; an unparsable value gives 0.
            security.Decimals = data.VolumePlace.ToInt32() ?? 0;
        });

    private void ProcessWsSubTradesResponse(WsSubTradesResponse response)
    {
        string symbol = response.Channel.InstId;

        // Entries are passed to ProcessTick from the last array element to the first.
        for (int i = response.Data.Length - 1; i >= 0; i--)
        {
            var item = response.Data[i];
            // Each entry is [timestamp ms, price, volume, side]; an unparsable timestamp is
            // treated as 0 before conversion.
            DateTime time = item[0].ToInt64().GetValueOrDefault().FromUnixTimestampMs();
            decimal price = item[1].StrToDecimal(),
                volume = item[2].StrToDecimal();
            // Any side other than lowercase "buy" or "sell" throws, which stops processing of the
            // remaining entries in this message.
            var direction = item[3] switch
            {
                "buy" => TradeDirection.Buy,
                "sell" => TradeDirection.Sell,
                _ => throw new ArgumentOutOfRangeException($"{Strings.UnkownTradingDirection} = {item[3]} {Strings.IsSet}")
            };

            // The trade id is always passed as 0; the exchange does not supply one in this array
            // form.
            ProcessTick(
                    symbol,
                    0L,
                    time,
                    direction,
                    price,
                    volume
            );
        }
    }
}
