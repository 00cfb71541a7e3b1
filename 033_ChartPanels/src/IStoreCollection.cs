/*
 * Disposable, enumerable collection contract with property and collection change notifications. It
 * adds empty-state and item-change handlers, an optional data control, an add-as-first flag and an
 * optional maximum count.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

public interface IStoreCollection : INotifyPropertyChanged, IDisposable, INotifyCollectionChanged, IEnumerable
{
	/// <summary>
	/// Handlers are nullable EventHandler values, so null may be passed to add or remove.
	/// </summary>
	void AddEmptyChangedHandler(EventHandler? handler);

	void RemoveEmptyChangedHandler(EventHandler? handler);

	void AddItemsChangedHandler(EventHandler? handler);

	void RemoveItemsChangedHandler(EventHandler? handler);

	bool Empty { get; }

	object? DataControl { get; set; }

	bool AddAsFirst { get; set; }

	int? MaxStoreCount { get; set; }

	void Clear();
}
