/*
 * Handles four jobs for the connector: refreshing positions, tearing down the connection, parsing
 * and routing socket messages, and sending orders. It also maps Bybit position snapshots onto
 * position managers, records executions as trades and finds portfolios by account prefix. Work
 * that touches shared connector state first awaits SwitchToConnectorThreadAsync, so those steps
 * run on the connector thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.Bybit.Models;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Bybit;

public partial class BybitConnector : AsyncConnector<string, string>, ILiquidationFeed
{
    private async Task UpdatePositionsAsync()
    {
        // Makes the caller get control back before either request starts.
        await Task.Yield();
        var tasks = new List<Task<BybitPositionInfo[]>>
            { RequestPositionStatusAsync(), GetPositionsRawAsync() };
        // If either request fails, WhenAll throws and neither result is applied.
        await Task.WhenAll(tasks);
        await SwitchToConnectorThreadAsync();
        // Null or empty results are skipped; non-empty ones are applied in list order, position
        // status first, then raw positions.
        foreach (var task in tasks.Where(x => x.Result is not null && x.Result.Length > 0))
            UpdatePositions(task.Result);
    }

    private async void CloseConnectionsAsync(bool? reconnect = null)
    {
        // Makes repeat calls no-ops once teardown has begun.
        if (connectionStatus == BybitConnectionStatus.Offline)
            return;
        // With no explicit choice, reconnect only if the connection was Connecting or Working; for
        // example, a call made while Working leads to OnDisconnected(true).
        var needReconnect = reconnect ?? connectionStatus is BybitConnectionStatus.Connecting
            or BybitConnectionStatus.Working;
        // Set before the first await, so a second call made during the switch returns at the guard
        // above.
        connectionStatus = BybitConnectionStatus.Offline;
        await SwitchToConnectorThreadAsync();
        StopSockets();
        // Cached instrument, subscription, order book, risk-limit and symbol state is dropped so
        // the next connection starts empty.
        instrumentInfos.Clear();
        subscriptionCounter.Clear();
        domBuilder.Clear();
        riskLimits.Clear();
        activeSymbols.Clear();

        // A pending error is raised once and then cleared, so it is not reported again on a later
        // disconnect.
        if (lastError is not null)
        {
            RaiseError(lastError);
            lastError = null;
        }

        connectionCancellation?.Cancel();

        OnDisconnected(needReconnect);
    }

    private async void OnSocketMessage(ObvenoWebSocket socket, string message)
    {
        await SwitchToConnectorThreadAsync();

        LogSocketDebug(socket, "Message:{0}", message);

        object? parsed;
        try
        {
            // A null result or a parse exception is logged and the message is dropped; nothing
            // propagates out of this handler.
            parsed = JsonConvert.DeserializeObject<object>(message, jsonConverter);
            if (parsed == null)
            {
                LogSocketWarn(socket, "Can not deserialize message");
                return;
            }
        }
        catch (Exception ex)
        {
            LogSocketError(socket, "Deserialize message error", ex);
            return;
        }

        LogSocketDebug(socket, "Deserialized message:{0}", parsed);
        try
        {
            // Routing exceptions are also caught and logged.
            RouteSocketMessage(socket, parsed);
        }
        catch (Exception ex)
        {
            LogSocketError(socket, "Process message error", ex);
        }
    }

    private async Task SendOrderAsync(Order order)
    {
        try
        {
            // Stop orders go to the conditional-order call; all other orders go to the plain order
            // call.
            if (order.IsStopOrder())
                await PlaceConditionalOrderAsync(order.Security.Code, order.Id);
            else
                await PlaceOrderAsync(order.Security.Code, order.Id);
        }
        catch (BybitRestApiException ex)
        {
            this.LogError(ex.Message, ex);

            switch (ex.ErrorCode)
            {
                // These two codes are only logged; any other code is passed to ProcessOrderError
                // for the order.
                case 20001:
                case 130010:
                    break;
                default:
                    ProcessOrderError(order.ExtId, ex.Message);
                    break;
            }
        }
    }

    private bool UpdatePosition(ISecurityPositionManager position, BybitPositionInfo snapshot, BybitPositionInfo info, string marginMode)
    {
        BybitRiskInfo? risk = null;
        // Sell sizes become negative, so a Sell of 2 gives -2; a missing size stays null.
        decimal? size = info.Size * (info.Side == "Sell" ? -1 : 1);

        decimal? realisedPnL = info.RealisedPnl,
            unrealisedPnL = info.UnrealisedPnl;

        var commission = info.CumCommission;
        var averagePrice = info.EntryPrice;

        // Risk data and the parent link are set only for USDT instruments; others pass a null
        // risk.
        if (IsUsdtInstrument(snapshot.Symbol))
        {
            // Reuses the position's existing risk info when it is a BybitRiskInfo; otherwise a new
            // one is built. Risk stays null when leverage is missing.
            risk = info.Leverage != null
                ? position.Position.Risk as BybitRiskInfo ?? BuildRiskInfo()
                : null;
            var hasRiskLimit = TryGetRiskLimit(info, out var riskLimitRaw);
            var (minValue, maxValue) = hasRiskLimit
                ? GetLeverageRange(riskLimitRaw.MaxLeverage)
                : GetLeverageRange(null);
            if (risk != null)
            {
                // Updates a copy; for example, a position value of 1000 at leverage 10 gives an
                // initial margin of 100.
                risk = risk with
                {
                    Leverage = info.Leverage!.Value,
                    IsIsolated = info.IsIsolated ?? risk.IsIsolated,
                    LeverageRange = (minValue, maxValue),
                    LeverageSections = SectionsHelper.GetSections(
                        minValue,
                        maxValue,
                        leverageIncrement,
                        riskLimitRaw?.Section),
                    LiquidationPrice = info.LiqPrice,
                    Margin = info.PositionMargin,
                    MaintenanceMargin =
                        hasRiskLimit ? info.PositionValue * riskLimitRaw.MaintainMargin : null,
                    InitialMargin = (info.PositionValue / info.Leverage),
                    RiskLimit = riskLimitRaw
                };
            }

            // PnL is scaled by the entry price, so 0.02 at 30000 becomes 600; a null entry price
            // makes it null.
            var pnlAsPercent = marginMode != "BRARIVIA.Bybit";
            if (pnlAsPercent)
            {
                if (info.RealisedPnl.HasValue)
                    realisedPnL = realisedPnL * averagePrice;
                if (info.UnrealisedPnl.HasValue)
                    unrealisedPnL = unrealisedPnL * averagePrice;
            }

            position.Position.Parent = info;
        }

        return position.Update(size, averagePrice, unrealisedPnL, realisedPnL, commission, default, risk);
    }

    private void WriteTrade(Order order, BybitExecution execution)
    {
        var trade = new MyTrade(order)
        {
            IsMaker = execution.IsMaker
        };

        // A missing price or quantity throws, while a missing fee counts as zero.
        trade.Price = execution.Price ?? throw new ArgumentOutOfRangeException(nameof(execution.Price));
        trade.Time = execution.TradeTime;
        trade.Volume = execution.ExecQty ?? throw new ArgumentOutOfRangeException(nameof(execution.ExecQty));
        trade.Commission = execution.ExecFee ?? 0;

        order.LogInfo("New trade {0}", trade.ToString());
        order.PortfolioInstance.AddTrade(trade);
    }

    /// <summary>
    /// Matches by account ID prefix, so one mask can return several portfolios.
    /// </summary>
    private IEnumerable<Portfolio> FindPortfolios(string mask)
        => Portfolios.Where(p => p.AccountID.StartsWith(mask));
}
