/*
 * Collects market-depth updates for one security into a per-security book of price levels, and
 * hands the collected changes to subscribers in one batch on Disconnect. Level-one quotes skip the
 * book and go to their handlers at once. RaiseMarketDataUpdate is the entry point: it binds the
 * first security it sees until Connect clears it, then sets, replaces or removes levels, logging
 * each change in the book's history. Disconnect drains that history, so each logged change is
 * delivered once. The subscribe methods swap the handler delegates without locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

internal sealed class DepthBookManager : IMarketDataFeed
{
  /// <summary>
  /// Security bound for the current session; null until the first update after Connect, and a later
  /// update for a different security throws.
  /// </summary>
  private Security _security;
  private Action<Security, ICollection<MarketDepth>> _marketDepthHandlers;
  private Action<Security, MarketDataType, DateTime, decimal, decimal> _levelOneHandlers;
  /// <summary>
  /// One book per security; Connect does not clear it, so levels and undrained history outlive a
  /// session.
  /// </summary>
  private readonly Dictionary<Security, DepthBook> _books = new Dictionary<Security, DepthBook>();

  public void SubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler)
  {
    // Lock-free add: the compare-exchange retries whenever another thread replaced the delegate
    // between the read and the swap, and the value it returns becomes the new base.
    Action<Security, ICollection<MarketDepth>> current = _marketDepthHandlers;
    Action<Security, ICollection<MarketDepth>> original;
    do
    {
      original = current;
      var combined = (Action<Security, ICollection<MarketDepth>>)Delegate.Combine(original, handler);
      current = Interlocked.CompareExchange(ref _marketDepthHandlers, combined, original);
    }
    while (current != original);
  }

  public void UnsubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler)
  {
    // Same retry loop as subscribing, but built on Delegate.Remove; removing a handler that is not
    // present leaves the invocation list as it was.
    Action<Security, ICollection<MarketDepth>> current = _marketDepthHandlers;
    Action<Security, ICollection<MarketDepth>> original;
    do
    {
      original = current;
      var remaining = (Action<Security, ICollection<MarketDepth>>)Delegate.Remove(original, handler);
      current = Interlocked.CompareExchange(ref _marketDepthHandlers, remaining, original);
    }
    while (current != original);
  }

  public void SubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler)
  {
    Action<Security, MarketDataType, DateTime, decimal, decimal> current = _levelOneHandlers;
    Action<Security, MarketDataType, DateTime, decimal, decimal> original;
    do
    {
      original = current;
      var combined = (Action<Security, MarketDataType, DateTime, decimal, decimal>)Delegate.Combine(original, handler);
      current = Interlocked.CompareExchange(ref _levelOneHandlers, combined, original);
    }
    while (current != original);
  }

  public void UnsubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler)
  {
    Action<Security, MarketDataType, DateTime, decimal, decimal> current = _levelOneHandlers;
    Action<Security, MarketDataType, DateTime, decimal, decimal> original;
    do
    {
      original = current;
      var remaining = (Action<Security, MarketDataType, DateTime, decimal, decimal>)Delegate.Remove(original, handler);
      current = Interlocked.CompareExchange(ref _levelOneHandlers, remaining, original);
    }
    while (current != original);
  }

  public void Connect()
  {
    // Only unbinds the security; books and their history stay.
    _security = null;
  }

  public void Disconnect()
  {
    if (_security == null)
    {
      return;
    }
    // The drained history is cleared, so a second Disconnect with no new updates raises nothing.
    IList<MarketDepth> changes = _books[_security].DrainHistory();
    if (changes.Count != 0)
    {
      _marketDepthHandlers?.Invoke(_security, (ICollection<MarketDepth>)changes);
    }
  }

  public void RaiseMarketDataUpdate(Security security, DateTime time, int position, decimal price, decimal volume, MarketDataType type, bool? action, string ecn)
  {
    if (_security != null && _security != security)
    {
      throw new Exception(EmbeddedStrings.GetString(-690190454));
    }
    _security = security;

    DepthBook book = DictionaryExtensions.GetOrAdd<Security, DepthBook>(_books, security, _ => new DepthBook());

    // A non-null action adds or updates the level at price; null deletes it.
    if (action.HasValue)
    {
      // Position -1 marks a level-one quote, which does not touch the book.
      if (position != -1)
      {
        MarketDepth existing = book.GetLevel(price);
        // An existing level at this price with another type, such as a bid replaced by an ask, is
        // first logged with zero volume so subscribers drop it before the new entry.
        if (existing != null && existing.Type != type)
        {
          existing.Volume = decimal.Zero;
          book.AppendHistory(existing);
        }
        book.SetLevel(price, new MarketDepth
        {
          Security = security,
          Time = time,
          Price = price,
          Volume = volume,
          Type = type,
          ECN = ecn
        });
        return;
      }
      _levelOneHandlers?.Invoke(security, type, time, price, volume);
      return;
    }

    // A removed level is logged as a zero-volume entry; an unknown price leaves the book
    // unchanged.
    MarketDepth removed = book.GetLevel(price);
    if (removed != null)
    {
      removed.Volume = decimal.Zero;
      book.AppendHistory(removed);
    }
    book.RemoveLevel(price);
  }

  /// <summary>
  /// Price-keyed levels plus an ordered change log; SetLevel logs its entry itself, while
  /// zero-volume removals are logged by the caller.
  /// </summary>
  private sealed class DepthBook
  {
    private readonly Dictionary<decimal, MarketDepth> _levels = new Dictionary<decimal, MarketDepth>();
    private readonly List<MarketDepth> _history = new List<MarketDepth>();

    public MarketDepth GetLevel(decimal price)
    {
      return DictionaryExtensions.TryGetValue<decimal, MarketDepth>(_levels, price);
    }

    public void SetLevel(decimal price, MarketDepth depth)
    {
      _levels[price] = depth;
      AppendHistory(depth);
    }

    public void RemoveLevel(decimal price)
    {
      _levels.Remove(price);
    }

    public void AppendHistory(MarketDepth depth)
    {
      _history.Add(depth);
    }

    public IList<MarketDepth> DrainHistory()
    {
      // Copy before clearing, so the returned list is unaffected by later appends.
      List<MarketDepth> changes = _history.ToList();
      _history.Clear();
      return changes;
    }
  }
}
