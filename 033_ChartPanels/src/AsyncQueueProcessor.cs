using System;
using System.Threading.Tasks;

/// <summary>
/// Runs a flush on the thread pool when asked (InstrumentFeed's queued data): one flush at a time,
/// asks made before a flush starts are served by it, and it repeats while allowFlush reports that
/// more is queued.
/// </summary>
internal sealed class AsyncQueueProcessor
{
    private readonly Action flush;
    private readonly Func<bool> allowFlush;
    private readonly object flushLock = new object();
    private readonly object syncRoot = new object();
    private bool scheduled;

    public AsyncQueueProcessor(Action flush, Func<bool> allowFlush)
    {
        this.flush = flush ?? throw new ArgumentNullException(nameof(flush));
        this.allowFlush = allowFlush ?? throw new ArgumentNullException(nameof(allowFlush));
    }

    public Task FlushAsync()
    {
        lock (this.syncRoot)
        {
            if (this.scheduled)
                return Task.CompletedTask;
            this.scheduled = true;
        }

        return Task.Run(this.Run);
    }

    private void Run()
    {
        lock (this.flushLock)
        {
            lock (this.syncRoot)
                this.scheduled = false;

            do
                this.flush();
            while (this.allowFlush());
        }
    }
}
