/// <summary>
/// A stored table as the local database drives it (PersistentStore): Reset loads it, HasUnsavedChanges
/// writes it and tells whether the write succeeded, Unload drops what is in memory.
/// </summary>
internal interface ISettingsPage
{
	void Reset();

	bool HasUnsavedChanges();

	void Unload();
}
