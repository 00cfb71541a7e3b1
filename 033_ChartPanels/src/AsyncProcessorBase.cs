/*
 * Passes a batch of chart markers to a derived processor and returns a task that the processor
 * completes through the supplied completion source. Exceptions thrown synchronously by ProcessCore
 * are logged and fault the returned task. A null batch throws at once.
 */
#nullable enable
using Utils.Common.Collections;
using Utils.Common.Logging;

public abstract class AsyncProcessorBase : BaseLoggerSource, IEnableableLogger
{
    private bool _isEnabled;

    #region public properties

    public bool IsEnabled 
    { 
        get => _isEnabled;
        set => _isEnabled = value;
    }

    #endregion

    #region Implementation of IEnableableLogger

    public Task WriteAsync(IEnumerable<ChartMarker> orders)
    {
        if (orders is null)
            throw new ArgumentNullException(nameof(orders));

        // ProcessCore receives this converted batch, not the caller's original sequence.
        var buffer = orders.CastToArray();

        var completionSource = new TaskCompletionSource<object>();
        try
        {
            ProcessCore(buffer, completionSource);
        }
        catch(Exception ex)
        {
            this.LogError(nameof(IEnableableLogger), ex, true);
            completionSource.SetException(ex);
        }

        return completionSource.Task;
    }

    protected abstract void ProcessCore(
        IEnumerable<ChartMarker> orders,
        TaskCompletionSource<object> Callback);
    #endregion
}
