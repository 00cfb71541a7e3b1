using System.Collections.Generic;
using Utils.Common.Logging;

/// <summary>
/// A stored collection of one kind of item (securities, portfolios, exchanges, orders …), as
/// PersistentStore keeps it: the items in the order they came, and adding and removing one.
/// </summary>
internal interface IItemCollection<T> : IDataFeedBase, ILoggerSource
{
	ICollection<T> Items { get; }

	bool IsEmpty { get; }

	void AddItem(T value);

	bool RemoveItem(T item);
}
