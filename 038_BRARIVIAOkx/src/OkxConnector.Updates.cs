/*
 * Converts OKX exchange payloads into the framework's order, position, portfolio, security and
 * market-depth objects, and handles websocket connect and disconnect and order cancellation for
 * the connector. The position and leverage helpers copy the current OkxRiskInfo record, or a
 * default one, with `with`, and pass the result to the position manager's Update. Cancellation
 * marks the order on the connector thread, sends the request, and restores the earlier state if
 * the exchange refuses. Shared state includes _connectionStatus, the pending connect tasks in
 * _socketTasks and the open-interest cache _openInterest.
 */
namespace BRARIVIA.Okx
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net.Http;
    using System.Threading.Tasks;

    using OBVENO.DataFeedsCore;

    using Newtonsoft.Json;

    using BRARIVIA.Okx.RestMessages;
    using BRARIVIA.Okx.WsMessages;
    using BRARIVIA.Okx.WsMessages.Pushes;

    using Utils.Common;
    using Utils.Common.Collections;
    using Utils.Common.Network;

    using Extensions = OBVENO.DataFeedsCore.Extensions;

    public partial class OkxConnector : AsyncConnector<string, string>
    {
        /// <summary>
        /// Fills an Order from a conditional algo order. A side, order type, trigger price type or
        /// state outside the listed strings throws ArgumentOutOfRangeException, so a new exchange
        /// value stops the update instead of being mapped silently.
        /// </summary>
        private static void UpdateStopOrder(OkxStopOrder request, Order order)
        {
            order.Id = request.AlgoId;
            // If the integer parse of Time gives no value, GetValueOrDefault supplies 0, which
            // becomes the Unix epoch start.
            order.Time = request.Time.ToInt64(NumberStyles.Integer, null).GetValueOrDefault().FromUnixTimestampMs();

            order.Direction = request.Side switch
            {
                "buy" => OrderDirections.Buy,
                "sell" => OrderDirections.Sell,
                _ => throw new ArgumentOutOfRangeException(request.Side)
            };

            if (request.OrdType != "conditional")
                throw new ArgumentOutOfRangeException("Unknown order type: " + request.OrdType);

            // A null or empty SlOrdPx means a stop-market order, whose Price stays zero. Otherwise
            // it is a stop-limit order priced at SlOrdPx.
            order.Type = string.IsNullOrEmpty(request.SlOrdPx) ? OrderTypes.Stop : OrderTypes.StopLimit;
            order.Price = order.Type == OrderTypes.StopLimit ? request.SlOrdPx.StrToDecimal() : decimal.Zero;
            order.TriggerPrice = request.SlTriggerPx.StrToDecimal();

            order.TriggerPriceType = request.SlTriggerPxType switch
            {
                "last" => TriggerPriceType.Last,
                "index" => TriggerPriceType.Index,
                "mark" => TriggerPriceType.Mark,
                _ => throw new ArgumentOutOfRangeException("Unknown trigger price type: " + request.SlTriggerPxType + " specify default for connector maintainer")
            };

            order.QuantityToFill = request.Size.StrToDecimal();

            // "effective" is treated the same as "partially_filled" and maps to Partially.
            order.State = request.State switch
            {
                "live" => OrderStates.Active,
                "partially_filled" or "effective" => OrderStates.Partially,
                "filled" => OrderStates.Filled,
                _ => throw new ArgumentOutOfRangeException("Unknown state: " + request.State + " specify default for connector maintainer")
            };

            // Unfilled is set to the full size. No filled amount is subtracted here, even for
            // partially filled orders.
            order.Unfilled = order.QuantityToFill;
        }

        /// <summary>
        /// Waits for the connector queue, then searches only the locally held Securities. An empty
        /// match still raises the result event, with an error naming filter.Code and an empty
        /// array.
        /// </summary>
        private async Task SearchSecuritiesAsync(SecurityFilter filter)
        {
            await WaitConnectorQueueAsync();

            Security[] securities = Extensions.Filter(Securities, filter, true, true, true).CastToArray<Security>();
            Exception error = (securities.Length == 0) ? new Exception("Can't find security " + filter.Code) : null;
            RaiseSearchSecuritiesResult(filter, error, securities);
        }

        /// <summary>
        /// Starts from the position's existing risk, or the default when there is none. Leverage is
        /// overwritten only when the exchange sends a nonzero value, so a leverage of "0" keeps the
        /// earlier one. The risk's MaintenanceMargin comes from the position field, while the
        /// maintenanceMargin argument goes to Update in two slots.
        /// </summary>
        private bool UpdatePositionRisk(ISecurityPositionManager manager, OkxPosition position, decimal liquidationPrice,
            decimal unrealizedPnL, decimal maintenanceMargin, decimal batchId)
        {
            OkxRiskInfo risk = (OkxRiskInfo)manager.Position.Risk ?? GetDefaultRisk();

            risk = risk with
            {
                IsIsolated = position.MgnMode == "isolated",
                LiquidationPrice = liquidationPrice,
                Margin = position.Margin.StrToDecimal(),
                MaintenanceMargin = position.MaintenceMargin.StrToDecimal(),
                InitialMargin = position.InitialMargin.StrToDecimal()
            };

            decimal leverage = position.Leverage.StrToDecimal();

            if (leverage != 0m)
                risk = risk with { Leverage = leverage };

            manager.Position.Parent = position;
            manager.Position.UnrealizedPnL = unrealizedPnL;

            return manager.Update(maintenanceMargin, batchId, unrealizedPnL, default(decimal?), default(decimal?), maintenanceMargin, risk);
        }

        /// <summary>
        /// The status reads Disconnecting while the sockets stop, and is set to Offline only after
        /// OnDisconnected(false) has run.
        /// </summary>
        private async void HandleDisconnection()
        {
            _connectionStatus = OkxConnectionStatus.Disconnecting;
            await StopWebSocketsAsync();
            OnDisconnected(false);
            _connectionStatus = OkxConnectionStatus.Offline;
        }

        /// <summary>
        /// Completes the pending connect task for this socket so the code awaiting the connection
        /// can go on. After that, only a public socket flagged NeedReset does more work.
        /// </summary>
        private async void OnWebSocketConnected(ObvenoWebSocket wsSub)
        {
            EnterWsSubscriptionContext(wsSub, wsSub.Url);

            if (_socketTasks.TryRemove(wsSub, out var connectTask))
                connectTask.SetResult(wsSub);

            var publicSocket = wsSub as OkxPublicWebsocket;

            if (publicSocket == null || !publicSocket.NeedReset)
                return;

            // Sends one subscribe message per current subscription and waits for the socket's
            // request gate before each send.
            foreach (var current in publicSocket.GetCurrentSubscriptions())
            {
                var subscribe = new WsSubscriptionRequest
                {
                    Operation = "subscribe",
                    Args = new List<IWsRequest>
                    {
                        new WsInstrumentSubscription { Channel = current.Type, InstId = current.SecurityId }
                    }
                };

                await publicSocket.WaitWsRequestAsync(false);
                SendMessage(subscribe, publicSocket);
            }
        }

        /// <summary>
        /// leverage must have a value. A null isolatedMode means cross margin (IsIsolated false).
        /// Zero is passed as the first Update argument and the other numeric slots are left null.
        /// </summary>
        private bool UpdateLeverage(ISecurityPositionManager manager, Position position, decimal? leverage, bool? isolatedMode)
        {
            OkxRiskInfo risk = (OkxRiskInfo)position.Risk ?? GetDefaultRisk();

            risk = risk with
            {
                Leverage = leverage.Value,
                IsIsolated = isolatedMode ?? false
            };

            return manager.Update(0m, default(decimal?), default(decimal?), default(decimal?), default(decimal?), default(decimal?), risk);
        }

        /// <summary>
        /// Sets the security on each depth in place and returns the same list as a collection.
        /// </summary>
        private static ICollection<MarketDepth> AssignSecurity(List<MarketDepth> depths, Security security)
        {
            foreach (var depth in depths)
                depth.Security = security;

            return depths;
        }

        /// <summary>
        /// Compares by string, so the portfolio currency's ToString must match the instrument's
        /// BaseCcy exactly.
        /// </summary>
        private static bool IsBaseCurrencyPortfolio(Portfolio portfolio, InstrumentInfo instrument)
        {
            return portfolio.Currency.ToString() == instrument.BaseCcy;
        }

        private void UpdatePortfolio(Portfolio portfolio, BalanceInfo balance)
        {
            // The available equity feeds both BalanceAvailable and BalancePower.
            decimal availEq = balance.AvailEq.StrToDecimal();
            portfolio.Balance = balance.Eq.StrToDecimal();
            portfolio.BalanceAvailable = availEq;
            portfolio.BalancePower = availEq;
            portfolio.BlockedMargin = balance.FrozenBal.StrToDecimal();
            portfolio.DepoName = balance.Ccy;
            portfolio.OpenPnL = balance.Upl.StrToDecimal();
            portfolio.Currency = GetCurrencyFromString(balance.Ccy);
        }

        private void UpdateOpenInterest(Security security, OiData data)
        {
            // Reads the value from the _openInterest cache keyed by InstId. No other field of data
            // is used here.
            security.OpenInterest = _openInterest[data.InstId];
        }

        private async Task CancelOrderAsync(Order order)
        {
            // Stop orders are cancelled through the algo endpoint by AlgoId. Other orders are
            // cancelled by OrdId.
            bool isStop = order.IsStopOrder();

            object cancelRequestObject;

            if (!isStop)
            {
                cancelRequestObject = new CancelOrderRequest
                {
                    InstId = order.Security.Code, OrdId = order.Id,
                };
            }
            else
            {
                cancelRequestObject = new CancelStopOrderRequest
                {
                    InstId = order.Security.Code, AlgoId = order.Id,
                };
            }

            await SwitchToConnectorThreadAsync();

            // The order is marked as canceling on the connector thread before the request is sent;
            // a cancel the exchange refuses sets its state back.
            var state = order.State;
            ProcessOrder(order.ExtId, updated => MarkCanceling(order, updated));

            // The algo cancel takes a JSON array, so the single request is wrapped in a
            // one-element array. The regular cancel takes one JSON object.
            OrderReqResponse orderReqResponse = isStop
                ? await SendCancelAlgoOrders(JsonConvert.SerializeObject(new object[] { cancelRequestObject }))
                : await CancelOrder(JsonConvert.SerializeObject(cancelRequestObject));

            // The cancel counts as failed for every response code but success and "50117"; any other
            // code throws with the exchange message and the order.
            if (orderReqResponse.Code is not (Resources.SuccessCode or "50117"))
            {
                ProcessOrder(order.ExtId, updated => updated.State = state);
                throw new HttpRequestException($"Cancel order error: {orderReqResponse.Message}, order: {order}");
            }
        }

        private static MarketDepth ParseDepth(string[] level, MarketDataType type, DateTime date)
        {
            // level[0] is the price and level[1] the volume. Any further elements in the level are
            // ignored.
            return new MarketDepth
            {
                Price = level[0].StrToDecimal(),
                Type = type,
                Volume = level[1].StrToDecimal(),
                Time = date
            };
        }

        private static bool MatchesAccountCurrency(Portfolio portfolio, string accountCurrency)
        {
            // Uses a substring check. For example, an accountCurrency of "USDT,BTC" matches a
            // portfolio whose DepoName is "BTC".
            return accountCurrency.Contains(portfolio.DepoName);
        }
    }
}
