using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Lets at most a given count of requests go out per interval: WaitForTurn() waits until the next one may go. A count of
/// zero or less lets every request go at once.
/// </summary>
internal sealed class ThrottleState {
    private readonly Queue<DateTime> _sent = new Queue<DateTime>();
    private int _count;
    private TimeSpan _interval;

    public int GetCount() => this._count;

    public void SetCount(int value) => this._count = value;

    public TimeSpan GetInterval() => this._interval;

    public void SetInterval(TimeSpan value) => this._interval = value;

    public void WaitForTurn() {
        if (this._count <= 0)
            return;

        var now = DateTime.UtcNow;
        while (this._sent.Count > 0 && now - this._sent.Peek() >= this._interval)
            this._sent.Dequeue();

        if (this._sent.Count >= this._count) {
            var wait = this._sent.Peek() + this._interval - now;
            if (wait > TimeSpan.Zero)
                Thread.Sleep(wait);
            this._sent.Dequeue();
        }
        this._sent.Enqueue(DateTime.UtcNow);
    }
}
