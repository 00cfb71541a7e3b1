using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// A registry of loadable items, keyed by their type, that tells when items come, change or go.
/// </summary>
internal interface IItemSource<TItem>
{
    IEnumerable<TItem> GetItems();

    TItem FindItem(string key);

    Task RefreshAsync();

    void AddItemAdded(Action<TItem> handler);

    void RemoveItemAdded(Action<TItem> handler);

    void AddItemChanged(Action<TItem> handler);

    void RemoveItemChanged(Action<TItem> handler);

    void AddItemRemoved(Action<TItem> handler);

    void RemoveItemRemoved(Action<TItem> handler);
}
