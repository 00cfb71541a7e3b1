/// <summary>
/// The enumerator an IIterable hands out over its values.
/// </summary>
internal interface IValueSource<T>
{
}
