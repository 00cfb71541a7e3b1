/// <summary>
/// Reports whether a value is held, returns it as object, and resets it.
/// </summary>
internal interface IValueHolder
{
	bool HasValue();

	object GetValue();

	void Reset();
}
