/// <summary>
/// Adds and removes keyed items; Contains reports whether a key is held.
/// </summary>
internal interface IItemCollectionHandler
{
	void Reset();

	void AddItem(ValueKey p0);

	bool Contains(ValueKey p0);
}
