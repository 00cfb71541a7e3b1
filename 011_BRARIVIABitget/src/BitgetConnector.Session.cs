/*
 * Handles the session side of the Bitget connector: subscribing securities, tearing down the
 * connection, reacting to position pushes and converting exchange order and fill messages into
 * connector objects. Disconnect is the main shutdown path; it reports any error stored in _err,
 * stops the authenticated socket, calls OnStop to reset portfolios, positions and orders, and then
 * signals disconnection. Position handling can itself store an error in _err and start a
 * disconnect. Processing steps hop onto the connector thread with SwitchToConnectorThreadAsync
 * before touching shared collections. The static Update helpers copy parsed string fields into
 * Order and MyTrade and throw on unrecognised side, type or status values.
 */
namespace BRARIVIA.Bitget
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;

    using OBVENO.DataFeedsCore;

    using Utils.Common;
    using Utils.Common.Collections;
    using Utils.Common.Logging;
    using Utils.Common.Network;

    using RestMessages;

    using WsMessages;

    public partial class BitgetConnector : AsyncConnector<string, string>
    {
        #region Methods

        /// <summary>
        /// Subscribes only when the security's demo flag matches the account mode, fetching
        /// security details once per code when an API key is configured.
        /// </summary>
        private async Task SubscribeSecurityAsync(Security security, SubscriptionType type)
        {
            if (ApiSettings.DemoAccount != IsDemoSecurity(security))
            {
                return;
            }

            var apiKey = ApiSettings.Key;

            // The details request happens only if the key is non-null, differs from a fixed value,
            // and this code is not yet in _requestedSecurities.
            if (apiKey != y.eo(-2069443799) && apiKey != null && !_requestedSecurities.Contains(security.Code))
            {
                await RequestSecurityAsync(security);
            }

            // The await above can overlap a disconnect or a stored error, so linking is skipped in
            // that case.
            if (_disconnectToken.IsCancellationRequested || _err != null)
            {
                return;
            }

            LinkSecurity(security, type, true);
        }

        /// <summary>
        /// The socket is disposed before the status check, so it is released even when the
        /// connector is already Offline.
        /// </summary>
        private async void Disconnect(bool reconnect)
        {
            _ws?.Dispose();

            if (BitgetStatus == BitgetConnectionStatus.Offline)
            {
                return;
            }

            // Non-short-circuit OR: a reconnect is raised if the session was Working or the caller
            // asked for one. For example, Disconnect(false) while Working still gives true.
            var raiseReconnect = BitgetStatus == BitgetConnectionStatus.Working | reconnect;
            BitgetStatus = BitgetConnectionStatus.Disconnecting;

            await SwitchToConnectorThreadAsync();

            // A pending error is raised once, then cleared so a later disconnect does not report
            // it again.
            if (_err != null)
            {
                BitgetStatus = BitgetConnectionStatus.Offline;
                RaiseError(_err);
                _err = null;
            }

            _authWs.Stop();

            var attempts = 0;

            // Polls once a second. From the tenth attempt on, it logs a warning and swaps in a
            // fresh socket instance.
            while (_authWs.IsConnected || _authWs.IsConnecting)
            {
                Task.Delay(1000).Wait();
                attempts++;

                if (attempts >= 10)
                {
                    LoggerHelper.LogWarn(this, y.eo(-2069446630));
                    _authWs.Dispose();
                    _authWs = new(null);
                }
            }

            // Connector state is reset before disconnection is reported.
            OnStop();
            OnDisconnected(raiseReconnect);
        }

        private async Task OnChangePosition(WsSubPositionResponse message)
        {
            // An empty position update triggers a full reload through UpdatePositions instead of
            // per-instrument updates.
            switch (message.Positions.Length == 0)
            {
                default:

                    // If any position's hold mode differs from the expected value, an error is
                    // stored and the session disconnects without a reconnect request.
                    if (message.Positions.Any(
                            (x) => x.HoldMode != y.eo(-2069443746)))
                    {
                        _err = new(y.eo(-2069445080));
                        BitgetStatus = BitgetConnectionStatus.Disconnecting;
                        Disconnect(false);
                        break;
                    }

                    foreach (var p in message.Positions)
                    {
                        // Requests are spaced 100 ms apart, one per pushed instrument.
                        await Task.Delay(100);
                        var response = await GetProductPositions(p.InstId, p.MarginCoin);
                        // The pushed total is replaced by the larger of the first two returned
                        // totals. For example, 0.5 and 1.2 give "1.2". The response must hold at
                        // least two entries.
                        p.Total = Math.Max(response.Data[0].Total.StrToDecimal(), response.Data[1].Total.StrToDecimal())
                            .ToString(CultureInfo.InvariantCulture);
                        // Moves back to the connector thread after the awaits, before position
                        // state is updated.
                        await SwitchToConnectorThreadAsync();
                        ProcessMyPosition(p);
                    }

                    break;
                case true:
                    await UpdatePositions();
                    break;
            }
        }

        private async Task OnProcessSecurities(SecurityFilter filter)
        {
            await WaitConnectorQueueAsync();

            var securities = Securities.Filter(filter, true, true, true).CastToArray();

            // An empty filter result is reported as an exception carrying the filter code.
            // Otherwise the exception is null.
            var exception = securities.Length == 0 ? new Exception(y.eo(-2069444906) + filter.Code) : null;

            RaiseSearchSecuritiesResult(filter, exception, securities);
        }

        /// <summary>
        /// Applies the reset handlers to every portfolio, to every position that passes
        /// HasPosition, and to every order.
        /// </summary>
        private async void OnStop()
        {
            await SwitchToConnectorThreadAsync();

            foreach (var portfolio in Portfolios)
            {
                var account = portfolio.AccountID;
                ProcessPortfolio(account, account, ResetPortfolio);
            }

            foreach (var position in Positions.Where(HasPosition))
            {
                var account = position.Portfolio.AccountID;
                var symbol = position.Security.Instrument;

                ProcessPosition(account, symbol, ResetPosition);
            }

            foreach (var order in Orders)
            {
                ProcessOrder(order.Portfolio.AccountID, order.Security.Instrument, order.ExtId, ResetOrder);
            }
        }

        private static bool IsPortfolioOf(Portfolio portfolio, string depoName)
        {
            return portfolio.DepoName == depoName;
        }

        private static void UpdatePlanOrder(PlanOrder planOrder, Order order)
        {
            order.Parent = planOrder.PosSide;
            order.Id = planOrder.Id;
            // A CTime that cannot be parsed becomes 0, so the order time is the Unix epoch.
            order.Time = planOrder.CTime.ToInt64().GetValueOrDefault().FromUnixTimestampMs();

            var side = planOrder.Side;

            // Two side values map to each direction. Any other side throws, with the raw side as
            // the message.
            order.Direction = side == y.eo(-2069443700) || side == y.eo(-2069443681) ? OrderDirections.Buy
                : side == y.eo(-2069443695) || side == y.eo(-2069443613) ? OrderDirections.Sell
                : throw new ArgumentOutOfRangeException(planOrder.Side);

            order.Type = planOrder.OrdType == y.eo(-2069443596) ? OrderTypes.Stop
                : planOrder.OrdType == y.eo(-2069443637) ? OrderTypes.StopLimit
                : throw new ArgumentOutOfRangeException(y.eo(-2069443617) + planOrder.OrdType);

            // Only stop-limit orders carry a limit price. Plain stop orders get zero.
            order.Price = order.Type == OrderTypes.StopLimit ? planOrder.OrderPrice.StrToDecimal() : decimal.Zero;
            order.TriggerPrice = planOrder.TriggerPrice.StrToDecimal();
            order.QuantityToFill = planOrder.Size.StrToDecimal();

            var status = planOrder.Status;

            // Status mapping: two values mean Active, two mean Done and one means Failed. Anything
            // else throws with the status in the message.
            order.State = status == y.eo(-2069443930) || status == y.eo(-2069444092) ? OrderStates.Active
                : status == y.eo(-2069443920) || status == y.eo(-2069443968) ? OrderStates.Done
                : status == y.eo(-2069443945) ? OrderStates.Failed
                : throw new ArgumentOutOfRangeException(
                    y.eo(-2069444021) + planOrder.Status + y.eo(-2069443922));

            // Unfilled is set to the full size taken from the message.
            order.Unfilled = order.QuantityToFill;
            order.Parent = planOrder;
        }

        private static void UpdateTrade(BitgetOrder fill, MyTrade trade)
        {
            trade.Price = fill.FillPx.StrToDecimal();
            trade.Time = fill.FillTime.ToInt64().GetValueOrDefault().FromUnixTimestampMs();
            trade.Volume = fill.FillSz.StrToDecimal();
            trade.Commission = fill.FillFee.StrToDecimal();
            trade.CommissionCurrency = fill.FillFeeCcy;

            // IsMaker stays null when the exec type matches neither known value.
            bool? isMaker = null;

            if (fill.ExecType == y.eo(-2069443672))
            {
                isMaker = true;
            }
            else if (fill.ExecType == y.eo(-2069443680))
            {
                isMaker = false;
            }

            trade.IsMaker = isMaker;
        }

        /// <summary>
        /// Trigger orders are always Stop with no limit price. Three side values map to each
        /// direction, and only Active and Done states are recognised, so a status that means Failed
        /// for plan orders throws here.
        /// </summary>
        private static void UpdateTriggerOrder(TriggerOrder trigger, Order order)
        {
            order.Id = trigger.OrderId;
            order.Time = trigger.Time.ToInt64().GetValueOrDefault().FromUnixTimestampMs();

            var side = trigger.Side;

            order.Direction = side == y.eo(-2069443872) || side == y.eo(-2069443856) || side == y.eo(-2069443681)
                ? OrderDirections.Buy
                : side == y.eo(-2069443902) || side == y.eo(-2069444307) || side == y.eo(-2069443613)
                    ? OrderDirections.Sell
                    : throw new ArgumentOutOfRangeException(trigger.Side);

            order.Type = OrderTypes.Stop;
            order.TriggerPrice = trigger.TriggerPrice.StrToDecimal();
            order.QuantityToFill = trigger.Size.StrToDecimal();

            var status = trigger.Status;

            order.State = status == y.eo(-2069443930) || status == y.eo(-2069444092) ? OrderStates.Active
                : status == y.eo(-2069443920) || status == y.eo(-2069443973) ? OrderStates.Done
                : throw new ArgumentOutOfRangeException(
                    y.eo(-2069444021) + trigger.Status + y.eo(-2069443922));

            order.Unfilled = order.QuantityToFill;
        }

        #endregion
    }
}
