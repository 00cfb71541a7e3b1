/*
 * Queues REST commands from any thread and sends them in batches from a background loop started by
 * the constructor. At each flush interval the loop takes the whole queue under its lock. For each
 * command it waits on the rate-limit manager, picks the BinanceRestClient registered for the
 * command's ApiTypes and sends the command. Results go to the response handlers, empty results go
 * to the rejected-command handlers, and async commands get their task completed or failed.
 * Handlers are swapped in without locks, so they can be added while the loop runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using BRARIVIA.Binance;
using BRARIVIA.Binance.Rest.Common;
using BRARIVIA.Binance.Rest.Model.TradingRules;
using BRARIVIA.Binance.SystemMessages;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

internal sealed class CommandDispatcher : BaseLoggerSource, IDisposable
{
    #region Fields

    private readonly SyncDictionary<ApiTypes, BinanceRestClient> _processors =
        new SyncDictionary<ApiTypes, BinanceRestClient>();

    /// <summary>
    /// Pending commands paired with their API type; being a set, a pair equal to one already
    /// waiting is not added again. Touched only under _requestQueueSyncRoot.
    /// </summary>
    private readonly HashSet<Tuple<ApiTypes, BaseCommand>> _requestQueue =
        new HashSet<Tuple<ApiTypes, BaseCommand>>();

    private readonly SyncRoot _requestQueueSyncRoot = new SyncRoot();

    private readonly CancellationTokenSource _runCancellationTokenSource;
    private readonly RateLimitManager _exchangeRestClient;
    /// <summary>
    /// Read again at every loop turn, so SetFlushInterval applies from the next wait on.
    /// </summary>
    private TimeSpan _sendCommandsInterval = TimeSpan.FromMilliseconds(250);
    /// <summary>
    /// Volatile so the send loop, on another thread, sees the flag Dispose sets.
    /// </summary>
    private volatile Boolean _disposed;

    private Action<BaseResponse> _onRest;
    
    private Action<String, BaseCommand> _onSystemError;

    #endregion

    #region Constructor

    public CommandDispatcher([NotNull] RateLimitManager exchangeRestClient)
    {
        if (exchangeRestClient == null)
            throw new ArgumentNullException(nameof(exchangeRestClient));

        this._exchangeRestClient = exchangeRestClient;

        _exchangeRestClient.Throttled += _exchangeRestClient_OnLimitReached;

        LoggerName = nameof(CommandDispatcher);

        _runCancellationTokenSource = new CancellationTokenSource();

        // The loop starts at once; a command whose type has no registered client when its batch
        // runs is logged and skipped.
        Task.Run(Run);
    }

    #endregion

    #region Methods

    public TimeSpan GetFlushInterval()
    {
        return _sendCommandsInterval;
    }

    public void SetFlushInterval(TimeSpan interval)
    {
        _sendCommandsInterval = interval;
    }

    /// <summary>
    /// Compare-and-swap loop that combines the handler into the value last seen and retries if
    /// another thread changed _onRest meanwhile, so concurrent adds and removes lose no handler.
    /// The other three handler methods work the same way.
    /// </summary>
    public void AddResponseHandler(Action<BaseResponse> action)
    {
        var current = _onRest;
        Action<BaseResponse> original;

        do
        {
            original = current;
            var combined = (Action<BaseResponse>)Delegate.Combine(original, action);
            current = Interlocked.CompareExchange(ref _onRest, combined, original);
        }
        while (current != original);
    }

    public void RemoveResponseHandler(Action<BaseResponse> action)
    {
        var current = _onRest;
        Action<BaseResponse> original;

        do
        {
            original = current;
            var combined = (Action<BaseResponse>)Delegate.Remove(original, action);
            current = Interlocked.CompareExchange(ref _onRest, combined, original);
        }
        while (current != original);
    }

    public void AddCommandRejectedHandler(Action<String, BaseCommand> action)
    {
        var current = _onSystemError;
        Action<String, BaseCommand> original;

        do
        {
            original = current;
            var combined = (Action<String, BaseCommand>)Delegate.Combine(original, action);
            current = Interlocked.CompareExchange(ref _onSystemError, combined, original);
        }
        while (current != original);
    }

    public void RemoveCommandRejectedHandler(Action<String, BaseCommand> action)
    {
        var current = _onSystemError;
        Action<String, BaseCommand> original;

        do
        {
            original = current;
            var combined = (Action<String, BaseCommand>)Delegate.Remove(original, action);
            current = Interlocked.CompareExchange(ref _onSystemError, combined, original);
        }
        while (current != original);
    }

    public void RegisterProcessor(ApiTypes timeInForce, BinanceRestClient processor)
    {
        var p = processor;

        if (p == null)
            throw new ArgumentNullException(nameof(processor));

        processor.ParentLoggerSource = this;
        _processors.Add(timeInForce, processor);
    }

    /// <summary>
    /// Runs setup before queueing, so the loop never picks up a half-filled command.
    /// </summary>
    public TCommand CreateCommand<TCommand>(ApiTypes type, Action<TCommand> setup) where TCommand : BaseCommand, new()
    {
        var result = new TCommand();

        setup?.Invoke(result);

        EnqueueCommand(type, result);

        return result;
    }

    public void EnqueueCommand(ApiTypes type, BaseCommand command)
    {
        if (command == null)
            throw new ArgumentNullException(nameof(command));

        lock (_requestQueueSyncRoot)
        {
            _requestQueue.Add(new Tuple<ApiTypes, BaseCommand>(type, command));
        }
    }

    private async Task Run()
    {
        while (!_runCancellationTokenSource.Token.IsCancellationRequested)
        {
            await Task.Delay(GetFlushInterval(), _runCancellationTokenSource.Token);

            Tuple<ApiTypes, BaseCommand>[] copy;

            lock (_requestQueueSyncRoot)
            {
                if (_requestQueue.Count == 0)
                    continue;

                // Takes and empties the queue in one step under the lock; commands enqueued while
                // this batch is sending wait for the next turn.
                copy = _requestQueue.CopyAndClear().CastToArray<Tuple<ApiTypes, BaseCommand>>();
            }

            try
            {
                RunRestCommands(copy);
            }
            catch (Exception ex)
            {
                this.LogError("Error on run order commands", ex, true);
            }
        }
    }

    private async void RunRestCommands(IEnumerable<Tuple<ApiTypes, BaseCommand>> commands)
    {
        foreach (var (type, command) in commands)
        {
            // Checked before each command, so Dispose also stops the rest of a batch already
            // taken.
            if (_disposed)
                break;

            try
            {
                await _exchangeRestClient.ThrottleAsync(type, command).ConfigureAwait(false);

                var p = _processors.TryGetValue(type);

                if (p == null)
                {
                    this.LogError("Can't find ApiRequestsPipelineProcessor for {0}", type);

                    continue;
                }

                var result = await p.SendCommand(command, type);

                // Every non-null result, an ErrorResponse included, reaches the response handlers;
                // null reaches the rejected-command handlers with a fixed message.
                if (result != null)
                    _onRest?.Invoke(result);
                else
                    _onSystemError?.Invoke("Result is empty on ExecuteCommandAsync", command);

                // An ErrorResponse fails the task with a BinanceApiException; any other result,
                // null included, completes it.
                if (command is AsyncBaseCommand ac)
                {
                    if (result is ErrorResponse errorResponse)
                        ac.FailTask(new BinanceApiException(errorResponse));
                    else
                        ac.CompleteTask(result);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error on run run order REST command {command}", ex, true);

                // The error is logged and handed to the async command's task, then the loop goes
                // on to the next command.
                if (command is AsyncBaseCommand ac)
                    ac.FailTask(ex);
            }
        }
    }

    /// <summary>
    /// Cancels the loop's wait, then sets the stop flag and drops queued commands under the same
    /// lock that enqueueing uses.
    /// </summary>
    public void Dispose()
    {
        _runCancellationTokenSource.Cancel();

        lock (_requestQueueSyncRoot)
        {
            _disposed = true;

            _requestQueue.Clear();
        }
    }

    /// <summary>
    /// Flood protection keeps repeated throttling from swamping the log.
    /// </summary>
    private void _exchangeRestClient_OnLimitReached(RateLimit rateLimit, Int32 count)
    {
        this.LogWarnWithFloodProtection(
            $"Data limit reached {rateLimit.Interval} {rateLimit.RateLimitType} {rateLimit.Limit} {count}");
    }
    #endregion
}
