/// <summary>
/// Exposes a read-only int array of shared group indexes.
/// </summary>
internal interface IGroupIndexHolder
{
	int[] SharedGroupIndexes { get; }
}
