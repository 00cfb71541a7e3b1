/*
 * Keeps a bounded, newest-first log buffer by subscribing itself to a logger at construction. Each
 * entry arrives through the listener Add under a lock and goes to the front. Once the count passes
 * the capacity, the oldest entry is pushed out. Enumeration returns a cached array snapshot that
 * is rebuilt only after an Add clears it, so readers never walk the linked list while it changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using Utils.Common.Collections;
using Utils.Common.Logging;

[PublicAPI]
internal sealed class LoggerBuffer : ILoggerListener, IMutableEnumerable<LoggerItem>
{
    private readonly LinkedList<LoggerItem> _items = new();
    private readonly object _sync = new();
    private LoggerItem[]? _itemsArray;
    private readonly int _capacity;

    [SuppressMessage("ReSharper", "IntroduceOptionalParameters.Global")]
    public LoggerBuffer(Logger logger, int count = 20000)
    {
        if (logger == null)
        {
            throw new ArgumentNullException(nameof(logger));
        }

        logger.AddListener(this);
        _capacity = count;
    }

    public int GetCapacity()
    {
        return _capacity;
    }

    void ILoggerListener.Add(LoggerItem item)
    {
        lock (_sync)
        {
            _items.AddFirst(item);
            if (_items.Count > GetCapacity())
            {
                _items.RemoveLast();
            }
            _itemsArray = null;
        }

        // Raised after the lock is released, so handlers never run while holding it.
        Added?.Invoke(item);
    }

    public event Action<LoggerItem>? Added;
    public event Action<LoggerItem>? Changed;
    public event Action<LoggerItem>? Removed;
    public event Action? Cleared;

    public IEnumerator<LoggerItem> GetEnumerator()
    {
        lock (_sync)
        {
            _itemsArray ??= _items.ToArray();
            return _itemsArray.AsEnumerable().GetEnumerator();
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
