/// <summary>
/// Returns an IValueHolder.
/// </summary>
internal interface IValueHolderProvider
{
	IValueHolder GetValueHolder();
}
