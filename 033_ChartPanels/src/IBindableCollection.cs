/*
 * Read-only, change-notifying, disposable collection of TItem objects paired with a mutable
 * TSource sequence exposed through Source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Utils.Common.Collections;

public interface IBindableCollection<TItem, TSource> : IStoreCollection, INotifyPropertyChanged, IDisposable, INotifyCollectionChanged, IEnumerable, IReadOnlyCollection<TItem>, IEnumerable<TItem>
{
	IMutableEnumerable<TSource> Source { get; }
}
