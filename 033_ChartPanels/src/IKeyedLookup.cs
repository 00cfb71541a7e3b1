/*
 * Maps keys T0 to class values T1 through TryGetValue or GetValue. T0 is contravariant, so a
 * lookup keyed by a base type can stand in for one keyed by a derived type.
 */
using Utils.Common.Logging;

internal interface IKeyedLookup<in T0, T1> : IItemCollection<T1>, IDataFeedBase, ILoggerSource where T1 : class
{
	bool TryGetValue(T0 p0, out T1 p1);

	T1 GetValue(T0 p0);
}
