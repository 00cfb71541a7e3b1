/*
 * Periodically refreshes the connector's portfolio in a background loop. The loop waits
 * PortfolioRefresh minutes, calls UpdatePortfolioAsync, and stops once the shared token source is
 * cancelled.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;
using Utils.Common.Logging;

using System;
using System.Threading.Tasks;

namespace BRARIVIA.Bitget;
/// <summary>
/// Connector class
/// </summary>
public partial class BitgetConnector : AsyncConnector<string, string>
{
    private async Task PortfolioRefreshRoutine()
    {
        try
        {
            while (!_tokenSource.Token.IsCancellationRequested)
            {
                // The wait comes before the update, so with the default of 10 the first refresh
                // runs ten minutes after start.
                await Task.Delay(TimeSpan.FromMinutes(ApiSettings.PortfolioRefresh), _tokenSource.Token);

                await UpdatePortfolioAsync();
            }
        }
        catch (TaskCanceledException exception)
        {
            this.LogInfo(Strings.PortfolioRefreshStopped, exception.Message);
        }
        catch (Exception exception)
        {
            this.LogError(Strings.PortfolioRefreshFailed, exception.Message);

            // Other failures are logged and rethrown as cancellation, which ends the loop.
            throw new OperationCanceledException(exception.Message, exception);
        }
    }
}
