/*
 * Adds logging helpers to the connector that prefix each message with the socket's hash code, so
 * lines from different sockets can be told apart. It also has a rate-limit warning sent through
 * flood protection, a handler that passes fetched orders to ProcessOrders on the connector thread,
 * and a position update that fills in a missing maintenance margin from the risk limit.
 */
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Rebate;
using BRARIVIA.Bybit.Models;
using System;
using System.Threading.Tasks;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Bybit;

public partial class BybitConnector : AsyncConnector<string, string>, ILiquidationFeed, IRebateProvider
{
    private void LogSocketDebug(ObvenoWebSocket? ws, string message, params object[] args)
    {
        this.LogDebug($"{ws?.GetHashCode()} {message}", args);
    }

    private void LogSocketInfo(ObvenoWebSocket? ws, string message)
    {
        this.LogInfo($"{ws?.GetHashCode()} {message}");
    }

    private void LogSocketWarn(ObvenoWebSocket? ws, string message)
    {
        this.LogWarn($"{ws?.GetHashCode()} {message}");
    }

    private void LogSocketError(ObvenoWebSocket? ws, string message, Exception? e)
    {
        this.LogError($"{ws?.GetHashCode()} {message}", e);
    }

    private void LogRateLimitWarning(RateLimiter limiter, int waitMs)
    {
        this.LogWarnWithFloodProtection($"The number of requests exceeded. Waiting {waitMs}ms.");
    }

    private async void HandleOrdersAsync(Task<BybitOrder[]> task)
    {
        // Faulted, canceled, null or empty results are dropped. Exception and Status are checked
        // before Result is read.
        if (task.Exception != null || task.Status == TaskStatus.Canceled || (task.Result?.Length ?? 0) == 0)
        {
            return;
        }

        // ProcessOrders runs only after switching to the connector thread.
        await this.SwitchToConnectorThreadAsync();
        try
        {
            this.ProcessOrders(task.Result);
        }
        catch (Exception ex)
        {
            this.LogError("We received an error during pending order processing", ex);
        }
    }

    private bool UpdatePosition(bool isNew, ISecurityPositionManager manager)
    {
        // An existing risk is reused. Otherwise a fresh one is built.
        var risk = (BybitRiskInfo?)manager.Position.Risk ?? this.BuildRiskInfo();
        if (risk.MaintenanceMargin == null && manager.Position.Parent is BybitPositionInfo bybitPositionInfo &&
            this.TryGetRiskLimit(bybitPositionInfo, out var limit))
        {
            // With PositionValue 10000 and MaintainMargin 0.005, the margin is 50.
            risk =
                risk with
                {
                    MaintenanceMargin =
                        bybitPositionInfo.PositionValue * limit.MaintainMargin,
                    RiskLimit = limit
                };
        }

        return manager.Update(riskInfo: risk);
    }
}
