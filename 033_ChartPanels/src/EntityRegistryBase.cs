/*
 * Keeps a synchronized registry of described items, one per key, and tells subscribers when an
 * item is added, changed or removed. Derived classes fill it by implementing InitializeAsync,
 * which RefreshAsync runs, and by calling Register, Unregister and NotifyUpdated. Each of those
 * can skip callbacks when notify is false. Handler lists are swapped with compare-and-exchange, so
 * subscribing from several threads at once loses no handler. GetItems hides items whose source
 * label fails the account feature check, while FindItem returns any stored item by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BRARIVIA.Core.Server;
using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

internal abstract class EntityRegistryBase<TItem> : BaseLoggerSource, IItemSource<TItem> where TItem : IDescribedItem
{
  /// <summary>
  /// Key is derived from the item's Type, so a second item of the same type replaces the first
  /// rather than adding an entry.
  /// </summary>
  private readonly SyncDictionary<string, TItem> items = new SyncDictionary<string, TItem>();
  private readonly IAccountInfoProvider accountInfoProvider;
  private Action<TItem> itemAdded;
  private Action<TItem> itemChanged;
  private Action<TItem> itemRemoved;

  protected EntityRegistryBase(IAccountInfoProvider accountInfoProvider)
  {
    if (accountInfoProvider == null)
      throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805383710));
    this.accountInfoProvider = accountInfoProvider;
  }

  public IEnumerable<TItem> GetItems()
  {
    // ToArray copies the filtered items, so the caller's sequence does not change when items are
    // registered or removed later.
    return this.items.Cache.Where<TItem>(new Func<TItem, bool>(this.IsAvailable)).ToArray<TItem>();
  }

  public void AddItemAdded(Action<TItem> handler)
  {
    // Builds the new delegate from the value just read; CompareExchange stores it only if the
    // field still holds that value, otherwise the loop retries with the newer list. The other five
    // Add/Remove methods use the same pattern.
    Action<TItem> comparand = this.itemAdded;
    Action<TItem> action;
    do
    {
      action = comparand;
      Action<TItem> value = (Action<TItem>) Delegate.Combine((Delegate) action, (Delegate) handler);
      comparand = Interlocked.CompareExchange<Action<TItem>>(ref this.itemAdded, value, action);
    }
    while (comparand != action);
  }

  public void RemoveItemAdded(Action<TItem> handler)
  {
    Action<TItem> comparand = this.itemAdded;
    Action<TItem> action;
    do
    {
      action = comparand;
      // Delegate.Remove drops the last matching occurrence of handler; removing a handler that was
      // never added leaves the list as it was.
      Action<TItem> source = (Action<TItem>) Delegate.Remove((Delegate) action, (Delegate) handler);
      comparand = Interlocked.CompareExchange<Action<TItem>>(ref this.itemAdded, source, action);
    }
    while (comparand != action);
  }

  public void AddItemChanged(Action<TItem> handler)
  {
    Action<TItem> comparand = this.itemChanged;
    Action<TItem> action;
    do
    {
      action = comparand;
      Action<TItem> value = (Action<TItem>) Delegate.Combine((Delegate) action, (Delegate) handler);
      comparand = Interlocked.CompareExchange<Action<TItem>>(ref this.itemChanged, value, action);
    }
    while (comparand != action);
  }

  public void RemoveItemChanged(Action<TItem> handler)
  {
    Action<TItem> comparand = this.itemChanged;
    Action<TItem> action;
    do
    {
      action = comparand;
      Action<TItem> source = (Action<TItem>) Delegate.Remove((Delegate) action, (Delegate) handler);
      comparand = Interlocked.CompareExchange<Action<TItem>>(ref this.itemChanged, source, action);
    }
    while (comparand != action);
  }

  public void AddItemRemoved(Action<TItem> handler)
  {
    Action<TItem> comparand = this.itemRemoved;
    Action<TItem> action;
    do
    {
      action = comparand;
      Action<TItem> value = (Action<TItem>) Delegate.Combine((Delegate) action, (Delegate) handler);
      comparand = Interlocked.CompareExchange<Action<TItem>>(ref this.itemRemoved, value, action);
    }
    while (comparand != action);
  }

  public void RemoveItemRemoved(Action<TItem> handler)
  {
    Action<TItem> comparand = this.itemRemoved;
    Action<TItem> action;
    do
    {
      action = comparand;
      Action<TItem> source = (Action<TItem>) Delegate.Remove((Delegate) action, (Delegate) handler);
      comparand = Interlocked.CompareExchange<Action<TItem>>(ref this.itemRemoved, source, action);
    }
    while (comparand != action);
  }

  public Task RefreshAsync()
  {
    Task task;
    try
    {
      // An exception thrown before InitializeAsync returns its task is logged and turned into a
      // faulted task, so callers see every failure the same way, by awaiting.
      task = this.InitializeAsync();
    }
    catch (Exception ex)
    {
      LoggerHelper.LogError((ILoggerSource) this, EmbeddedStringLoader.Lookup(1805383909), ex, true);
      task = Task.FromException(ex);
    }
    return task;
  }

  public TItem FindItem(string key)
  {
    if (key == null)
      throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805383933));
    // Unlike GetItems, this lookup does not apply the IsAvailable feature check.
    return this.items.TryGetValue(key);
  }

  protected void Register(TItem item, bool notify)
  {
    string key = EntityRegistryBase<TItem>.GetKey(item);
    // New key adds the item and raises itemAdded; an existing key overwrites the stored item and
    // raises itemChanged instead. Handlers run on the calling thread after the dictionary is
    // updated.
    if (!this.items.ContainsKey(key))
    {
      this.items.Add(key, item);
      if (notify)
        this.itemAdded?.Invoke(item);
    }
    else
    {
      this.items[key] = item;
      if (notify)
        this.itemChanged?.Invoke(item);
    }
  }

  protected void Unregister(TItem item, bool notify)
  {
    string key = EntityRegistryBase<TItem>.GetKey(item);
    // Removal is by key, so it drops whatever item of this type is stored; itemRemoved still fires
    // with the passed item.
    this.items.Remove(key);
    if (!notify)
      return;
    this.itemRemoved?.Invoke(item);
  }

  /// <summary>
  /// Raises itemChanged without touching the dictionary, for an item that was changed in place.
  /// </summary>
  protected void NotifyUpdated(TItem item, bool notify)
  {
    if (!notify)
      return;
    this.itemChanged?.Invoke(item);
  }

  private static string GetKey(TItem item)
  {
    return item.Type.AssemblyQualifiedName.GetTypeNameWithNamespace();
  }

  private bool IsAvailable(TItem item)
  {
    // Items without a source label are always listed; labelled items only when CheckFeature
    // accepts that label.
    if (item.GetSourceLabel() != null)
      return this.accountInfoProvider.CheckFeature(item.GetSourceLabel());
    return true;
  }

  protected abstract Task InitializeAsync();
}
