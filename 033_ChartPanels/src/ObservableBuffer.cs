/*
 * A list wrapper that tracks its item count, reports each new count to registered handlers, and
 * works out how many items should be shown. In following mode the visible count trails the end of
 * the list. After SetSkipCount with a nonzero offset, it freezes at the count taken at that
 * moment. Mutations that touch the list end by setting Count, which invokes the handlers with the
 * new value.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal sealed class ObservableBuffer<T>
{
    private readonly List<T> items = new List<T>();
    private bool isFollowing = true;
    private int count;
    private int fixedCount;
    private int skipCount;
    private Action<int> countChanged;

    /// <summary>
    /// Lock-free add: it retries the compare-exchange until no other thread replaced the delegate
    /// between the read and the swap.
    /// </summary>
    public void AddCountChanged(Action<int> handler)
    {
        Action<int> current = countChanged;
        Action<int> expected;
        do
        {
            expected = current;
            Action<int> updated = (Action<int>)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref countChanged, updated, expected);
        }
        while (current != expected);
    }

    public void RemoveCountChanged(Action<int> handler)
    {
        Action<int> current = countChanged;
        Action<int> expected;
        do
        {
            expected = current;
            Action<int> updated = (Action<int>)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref countChanged, updated, expected);
        }
        while (current != expected);
    }

    public int Count
    {
        get
        {
            return count;
        }
        private set
        {
            count = value;
            countChanged?.Invoke(count);
        }
    }

    /// <summary>
    /// With 100 items and skipCount 10 while following, 90 are visible. Frozen at fixedCount 90, a
    /// list shrunk to 50 caps the result at 50, and negatives clamp to 0.
    /// </summary>
    public int GetVisibleCount()
    {
        int visibleCount;
        if (isFollowing)
        {
            visibleCount = Count - skipCount;
        }
        else
        {
            visibleCount = Math.Min(fixedCount, Count);
        }
        int cappedCount = Math.Min(visibleCount, Count);
        return Math.Max(0, cappedCount);
    }

    public void Clear()
    {
        items.Clear();
        Count = 0;
    }

    public void Add(T item)
    {
        items.Add(item);
        UpdateCount();
    }

    public void AddRange(IEnumerable<T> newItems)
    {
        items.AddRange(newItems);
        UpdateCount();
    }

    public void RemoveWhere(HashSet<T> skip)
    {
        items.RemoveAll((T i) => skip.Contains(i));
        UpdateCount();
    }

    public void RemoveAt(int index)
    {
        items.RemoveAt(index);
        UpdateCount();
    }

    public void RemoveRange(int index, int count)
    {
        items.RemoveRange(index, count);
        UpdateCount();
    }

    /// <summary>
    /// Drops the oldest count items only when the list holds more than twice count; count 500
    /// leaves 1000 items alone but cuts 1001 down to 501.
    /// </summary>
    public void TrimTo(int count)
    {
        if (items.Count <= count * 2)
        {
            return;
        }
        items.RemoveRange(0, count);
        UpdateCount();
    }

    /// <summary>
    /// A zero offset returns to following the end. Any other offset stores Count minus offset as
    /// fixedCount, so later additions do not move the visible count.
    /// </summary>
    public void SetSkipCount(int offset)
    {
        skipCount = offset;
        if (offset == 0)
        {
            isFollowing = true;
            return;
        }
        fixedCount = Count - skipCount;
        isFollowing = false;
    }

    public T this[int index]
    {
        get
        {
            return items[index];
        }
    }

    private void UpdateCount()
    {
        Count = items.Count;
    }
}
