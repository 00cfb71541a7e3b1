/// <summary>
/// Supplies a value source over T items in place of a standard enumerator.
/// </summary>
internal interface IIterable<T> : IValueHolderProvider
{
	IValueSource<T> GetEnumerator();
}
