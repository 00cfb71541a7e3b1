using System;
using System.Threading.Tasks;

/// <summary>
/// An item registry loaded from files in the background, which tells when a load is done.
/// </summary>
internal interface IAsyncItemSource<TItem> : IItemSource<TItem>
{
    event Action Loaded;

    Task ReloadAsync();
}
