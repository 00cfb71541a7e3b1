using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Lets through at most a given number of requests in any window of the given length; a request
/// over the limit waits for the oldest one in the window to leave it. In the global namespace, as
/// the copies in 001 and 028 stand, so that every caller reaches it whatever it imports.
/// </summary>
public class RateLimiter
{
    private readonly object _sync = new object();
    private readonly Queue<DateTime> _used = new Queue<DateTime>();
    private readonly TimeSpan _interval;
    private int _limit;

    /// <param name="maxBursts">Requests allowed per window; below one, one request per longer window.</param>
    /// <param name="time">Length of the window; one second where not given.</param>
    public RateLimiter(decimal maxBursts, TimeSpan? time = null)
    {
        var interval = time ?? TimeSpan.FromSeconds(1);

        if (maxBursts > 0 && maxBursts < 1)
        {
            interval = TimeSpan.FromTicks((long)(interval.Ticks / maxBursts));
            maxBursts = 1;
        }

        _interval = interval;
        _limit = Math.Max(1, (int)maxBursts);
    }

    /// <summary>A request has to wait: the limiter and the wait in milliseconds.</summary>
    public event Action<RateLimiter, int> Throttle;

    /// <summary>A request is waiting for the window.</summary>
    public bool IsThrottling { get; private set; }

    /// <summary>Changes the number of requests allowed per window.</summary>
    public void SetLimit(int limit)
    {
        lock (_sync)
            _limit = Math.Max(1, limit);
    }

    /// <summary>
    /// Takes a place in the window if there is one; else gives the error to stop with.
    /// </summary>
    public bool TryDo(out Exception limitException)
    {
        lock (_sync)
        {
            var now = DateTime.UtcNow;
            Release(now);

            if (_used.Count < _limit)
            {
                _used.Enqueue(now);
                limitException = null;
                return true;
            }

            limitException = new InvalidOperationException($"Request rate limit of {_limit} per {_interval} is reached.");
            return false;
        }
    }

    /// <summary>Waits until <paramref name="count"/> requests fit in the window and takes their places.</summary>
    public async Task WaitAsync(int count = 1, CancellationToken? cancellationToken = null)
    {
        var token = cancellationToken ?? CancellationToken.None;

        while (true)
        {
            TimeSpan delay;

            lock (_sync)
            {
                var now = DateTime.UtcNow;
                Release(now);

                // A request heavier than the whole limit goes when the window is empty.
                if (_used.Count == 0 || _used.Count + count <= _limit)
                {
                    for (var i = 0; i < count; i++)
                        _used.Enqueue(now);

                    IsThrottling = false;
                    return;
                }

                delay = _used.Peek() + _interval - now;
                IsThrottling = true;
            }

            // Whole milliseconds: a shorter wait would not wait at all.
            delay = TimeSpan.FromMilliseconds(Math.Max(1, Math.Ceiling(delay.TotalMilliseconds)));

            Throttle?.Invoke(this, (int)delay.TotalMilliseconds);
            await Task.Delay(delay, token).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Counts requests the server says were made: <paramref name="count"/> of them, or with -1
    /// as many as fill the window.
    /// </summary>
    public void FillQueue(int count = -1)
    {
        lock (_sync)
        {
            var now = DateTime.UtcNow;
            Release(now);

            var add = count < 0 ? _limit - _used.Count : count;
            for (var i = 0; i < add; i++)
                _used.Enqueue(now);
        }
    }

    private void Release(DateTime now)
    {
        while (_used.Count > 0 && _used.Peek() + _interval <= now)
            _used.Dequeue();
    }
}
