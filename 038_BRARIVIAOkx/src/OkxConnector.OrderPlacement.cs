/*
 * Sends OKX order and leverage requests, fills Security objects from instrument metadata, and adds
 * subscriptions to public websockets. PlaceOrder picks a trade mode from the instrument type and
 * the portfolio's position risk. It serializes either a trigger request or a regular order
 * request, sends it, and returns to the connector thread before checking the response code.
 * SetLeverageInfo also returns to the connector thread after its request, and only then writes the
 * confirmed leverage into the position's risk info through ProcessPosition. SecurityInitializer
 * bundles instrument data with the connector so Fill can copy sizes, currencies and precision onto
 * a Security.
 */
namespace BRARIVIA.Okx;

using OBVENO.DataFeedsCore;
using Common;
using WsMessages.Pushes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestMessages;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using Utils.Common.Collections;
using Utils.Common.Logging;
using WsMessages;

public partial class OkxConnector : AsyncConnector<string, string>
{
    public override async Task PlaceOrder(Order order)
    {
        string body = string.Empty;

        #region Format symbol

        // Security.Parent holds the InstrumentInfo that SecurityInitializer.Fill assigns; its
        // InstType drives both the trade mode and the target currency below.
        InstrumentInfo? instrInfo = order.Security?.Parent as InstrumentInfo;

        #endregion

        string tdMode = Resources.Cash;

        // Spot instruments trade in cash mode. Other types use isolated mode when the first
        // position with the same depo name reports Risk.IsIsolated, and cross mode otherwise,
        // including when there is no such position or it has no Risk.
        if (instrInfo.InstType != Resources.SpotInstType)
        {
            if (Positions.FirstOrDefault(p => p.Portfolio.DepoName == order.Portfolio.DepoName)?.Risk?.IsIsolated ?? false)
                tdMode = Resources.Isolated;
            else
                tdMode = Resources.Cross;
        }

        // Stop and StopLimit orders become a trigger request. A plain Stop sends "-1" in place of
        // a limit price. Ask, Bid and Last all map to the last-price trigger, and any other
        // trigger type throws before anything is sent. TgtCcy is "quote_ccy" only for buys on
        // non-swap instruments. ReduceOnly here reads only OkxOrderFlags.
        if (order.Type == OrderTypes.Stop || order.Type == OrderTypes.StopLimit)
        {
            PlaceStopOrderRequest req = new()
            {
                ClOrdId = order.ExtId.ToString(),
                Side = order.Direction == OrderDirections.Buy ? Resources.Buy : Resources.Sell,
                InstId = order.Security.Code,
                Size = order.QuantityToFill.ToString(CultureInfo.InvariantCulture),

                OrdType = Resources.Trigger,
                SlOrdPx = order.Type == OrderTypes.Stop ? "-1" : order.Price.ToString(CultureInfo.InvariantCulture),
                SlTriggerPxType = order.TriggerPriceType switch
                {
                    TriggerPriceType.Ask or TriggerPriceType.Bid or TriggerPriceType.Last => Resources.Last,
                    TriggerPriceType.Mark => Resources.Mark,
                    TriggerPriceType.Index => Resources.Index,
                    _ => throw new ArgumentOutOfRangeException(),
                },
                SlTriggerPx = order.TriggerPrice.ToString(CultureInfo.InvariantCulture),

                TdMode = tdMode,
                TgtCcy = (instrInfo.InstType == Resources.SwapInstType || order.Direction == OrderDirections.Sell) ? string.Empty : "quote_ccy",
                ReduceOnly = order.ExtendedOptions is OkxOrderFlags { ReduceOnly: true } ? "true" : "false",
                Tag = Resources.OrderTag,
            };

            body = JsonConvert.SerializeObject(req);
        }
        else
        {
            string ordType;
            // A post-only flag on a limit order takes precedence over time in force. Otherwise a
            // limit order maps GoodTillCancelled, FillAndKill and FillOrKill to limit, IOC and
            // FOK, and any other value throws. Every non-limit type is sent as a market order.
            if (order.Type == OrderTypes.Limit &&
                order.ExtendedOptions is OkxLimitOrderFlags { PostOnly: true })
                ordType = Resources.OrdTypePostOnly;
            else
                ordType = order.Type switch
                {
                    OrderTypes.Limit => order.TimeInForce switch
                    {
                        TimeInForce.GoodTillCancelled => Resources.Limit,
                        TimeInForce.FillAndKill => Resources.OrdTypeIoc,
                        TimeInForce.FillOrKill => Resources.OrdTypeFok,

                        _ => throw new ArgumentOutOfRangeException("Order.TimeInForce = " + order.TimeInForce.ToString()),
                    },
                    _ => Resources.Market
                };

            // Reduce-only is read from either flag class, so post-only limit orders can also
            // reduce; any other options object, or none, gives false.
            var reduceOnly = order.ExtendedOptions switch
            {
                OkxOrderFlags flags => flags.ReduceOnly,
                OkxLimitOrderFlags flags => flags.ReduceOnly,
                _ => false,
            };

            // Only limit orders carry a price; every other type sets Price to null.
            PlaceOrderRequest req = new()
            {
                ClOrdId = order.ExtId.ToString(),
                Side = order.Direction == OrderDirections.Buy ? Resources.Buy : Resources.Sell,
                Price = order.Type == OrderTypes.Limit ? order.Price.ToString(CultureInfo.InvariantCulture) : null,
                InstId = order.Security.Code,
                Size = order.QuantityToFill.ToString(CultureInfo.InvariantCulture),
                OrdType = ordType,
                TdMode = tdMode,
                TgtCcy = (instrInfo.InstType == Resources.SwapInstType || order.Direction == OrderDirections.Sell) ? string.Empty : "quote_ccy",
                ReduceOnly = reduceOnly ? Resources.OPositionTrueKey : Resources.OPositionFalseKey,
                Tag = Resources.OrderTag,
            };

            body = JsonConvert.SerializeObject(req);
        }

        // The endpoint is chosen by IsStopOrder, while the body shape above was chosen by
        // order.Type.
        OrderReqResponse? res = order.IsStopOrder() ?
            await RequestCreateStopOrder(body) :
            await PlaceOrder(body);

        // The response is inspected and logged only after execution is back on the connector
        // thread.
        await SwitchToConnectorThreadAsync();

        // On a failing top-level code, each per-order entry with its own failing sCode is logged,
        // and one exception then carries the top-level message. A successful call returns without
        // changing the order locally.
        if (res.Code != Resources.SuccessCode)
        {
            foreach (var r in res.Orders)
                if (r.SCode != Resources.SuccessCode)
                    this.LogError($"Exception in response on PlaceOrder: {r.SMsg}, {order}");

            throw new HttpRequestException($"Exception in response on PlaceOrder: {res.Message}, {order}");
        }
    }

    /// <summary>
    /// Callers set all fields before calling Fill: Info and InstType drive the mapping, ErrorPrefix
    /// prefixes validation messages, and Connector supplies the precision store.
    /// </summary>
    private sealed class SecurityInitializer
    {
        public InstrumentInfo Info;
        public string Exchange;
        public string InstType;
        public string ErrorPrefix;
        public OkxConnector Connector;

        internal void Fill(InstrumentInfo info, bool isNew, Security security)
        {
            // Identity fields and the security type are written only for new securities; sizes,
            // currencies, precision and Parent are refreshed on every call.
            if (isNew)
            {
                security.Code = Info.InstId;
                security.Instrument = Info.InstId;
                security.Exchange = Exchange;

                // Spot maps to Crypto and swap maps to CFD; any other instrument type throws.
                security.Type = InstType switch
                {
                    Resources.SpotInstType => SecType.Crypto,
                    Resources.SwapInstType => SecType.CFD,
                    _ => throw new ArgumentException("Invalid InstrumentInfo.instType: " + Info.InstType),
                };
            }

            // These checks run before any size is written, so a rejected new security keeps its
            // identity fields but no sizes.
            if (string.IsNullOrEmpty(Info.TickSz))
                throw new ArgumentNullException(ErrorPrefix + "Missing tickSize");
            if (string.IsNullOrEmpty(Info.LotSz))
                throw new ArgumentNullException(ErrorPrefix + "Missing lotSize");

            decimal tickSize = Info.TickSz.StrToDecimal();
            decimal lotSize = Info.LotSz.StrToDecimal();
            decimal maxLotSize = Info.MaxLotSize();
            decimal minSize = Info.MinSz.StrToDecimal();

            security.TickSize = tickSize;
            security.LotSize = lotSize;
            // One tick is valued at the tick size itself.
            security.TickCost = security.TickSize;
            security.LotMaxSize = maxLotSize;
            security.LotMinSize = minSize;
            // Swaps use Resources.Cont as the base currency and the settlement currency as the
            // quote; spot uses the instrument's own base and quote currencies.
            security.BaseCurrency = InstType switch
            {
                Resources.SpotInstType => Info.BaseCcy,
                _ => Resources.Cont,
            };
            security.QuoteCurrency = InstType switch
            {
                Resources.SpotInstType => Info.QuoteCcy,
                _ => Info.SettleCcy,
            };
            // When the store has no entry for the quote currency, precision falls back to 2.
            security.QuoteCurrencyPrecision = Connector._currencyPrecisionStore.TryGetValue(security.QuoteCurrency, out decimal precision) ?
                precision : 2;
            security.Parent = Info;
        }
    }

    /// <summary>
    /// _websockets must be non-empty, because Last() throws on an empty sequence. When the newest
    /// socket refuses the messages, InitPublicWs opens another and the messages go to the new last
    /// socket.
    /// </summary>
    private async Task OpenSubscensions(List<IWsRequest> messages)
    {
        var lastSocket = _websockets.Last();

        if (lastSocket.TryAddSubscription(messages))
            return;

        await InitPublicWs();

        _websockets.Last().TryAddSubscription(messages);
    }

    /// <summary>
    /// Pairs a stop order with the security code and depo name it belongs to; both matches use
    /// exact string equality.
    /// </summary>
    private sealed class StopOrderFilter
    {
        public string SecurityCode;
        public string DepoName;
        public OkxStopOrder StopOrder;

        internal bool MatchesSecurity(Security security)
        {
            return security.Code == SecurityCode;
        }

        internal bool MatchesPortfolio(Portfolio portfolio)
        {
            return portfolio.DepoName == DepoName;
        }
    }

    /// <summary>
    /// Arguments that are not given fall back to position.Risk. For example, leverage 5 with no
    /// isIsolated, on a position whose Risk.IsIsolated is true, sends isolated mode with leverage
    /// 5. If either value is still missing, the method logs and throws before sending any request.
    /// </summary>
    private async Task SetLeverageInfo(Position position, bool? isIsolated = null, decimal? leverage = null)
    {
        isIsolated ??= position.Risk?.IsIsolated;
        leverage ??= position.Risk?.Leverage;

        if (leverage == null)
        {
            string errMsg = $"Can't set leverage, because leverage value was not given and Position.Risk also null! Position: {position}";
            this.LogError(errMsg);
            throw new InvalidOperationException(errMsg);
        }

        if (isIsolated == null)
        {
            string errMsg = $"Can't set leverage, because margin mode was not given and Position.Risk also null! Position: {position}";
            this.LogError(errMsg);
            throw new InvalidOperationException(errMsg);
        }

        try
        {
            LeverageResponse? response =
                await SetLeverageRequest(position.Security.Code,
                isIsolated.Value ? Resources.Isolated : Resources.Cross,
                leverage.Value);
            // This failure, like any other in the try block, leaves through the catch as an
            // HttpRequestException that wraps the original.
            if (response.Code != Resources.SuccessCode)
                throw new HttpRequestException(Resources.OSetLeverageInfoErrorMsg + response.Message);

            await SwitchToConnectorThreadAsync();

            // The local risk info changes only after the exchange accepts the new leverage, and
            // only on the connector thread.
            ProcessPosition(position.AccountID, position.Security.Instrument!, delegate (bool b, ISecurityPositionManager p)
            {
                // Creates RiskInfo when the position has none, so the confirmed leverage and mode
                // can be stored.
                p.RiskInfo ??= new RiskInfo();

                p.RiskInfo.Leverage = leverage;
                p.RiskInfo.IsIsolated = isIsolated;
                return true;
            });
        }
        catch (Exception e)
        {
            throw new HttpRequestException(Resources.OSetLeverageInfoErrorMsg + e.Message, e);
        }
    }
}
