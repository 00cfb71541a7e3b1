/*
 * Throttles callers with a queue of call times, each rounded with RoundToTicks to a multiple of
 * one second.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Utils.Common;

sealed class RateLimiter
{
    private readonly int _maxRequests;
    private readonly TimeSpan _delay;

    private readonly Queue<DateTime> _requests = new Queue<DateTime>();

    public RateLimiter()
    {
        _maxRequests = 6;
        _delay = TimeSpan.FromSeconds(1.0);
    }

    private int GetMaxRequests()
    {
        return _maxRequests;
    }

    private TimeSpan GetDelay()
    {
        return _delay;
    }

    public void Throttle()
    {
        var dateTime = DateTime.Now.RoundToTicks(10000000L);
        _requests.Enqueue(dateTime);
        if (_requests.Count <= GetMaxRequests())
            return;
        // Drops entries older than the current rounded time. The loop always stops at the entry
        // just enqueued, so Peek never sees an empty queue. For example, seven calls in one second
        // keep all seven entries, which is at least six, so the seventh call sleeps one second.
        for (var oldestRequest = _requests.Peek(); oldestRequest < dateTime; oldestRequest = _requests.Peek())
            _requests.Dequeue();
        if (_requests.Count < GetMaxRequests())
            return;
        Thread.Sleep(GetDelay());
    }
}
