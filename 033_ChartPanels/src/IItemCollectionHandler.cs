/// <summary>
/// Adds and removes keyed items; RemoveItem reports whether it removed anything.
/// </summary>
internal interface IItemCollectionHandler
{
	void Reset();

	void AddItem(ValueKey p0);

	bool RemoveItem(ValueKey p0);
}
