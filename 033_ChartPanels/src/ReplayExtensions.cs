using System;

internal static partial class ReplayExtensions
{
    private static readonly Lazy<double[]> _values = new Lazy<double[]>(CalcScaling, true);

    public static int GetLookupCount(this object _) => _values.Value.Length;

    public static int IndexInLookup(this double d)
    {
        var ar = _values.Value;

        // The table must be sorted ascending for the binary search; a value not found gives a
        // negative result, the complement of its insertion point.
        return Array.BinarySearch(ar, d);
    }

    public static double LookupValue(this int d)
    {
        // An index outside the table yields 0 instead of throwing.
        if (d < 0 || d >= _values.Value.Length)
            return 0d;

        return _values.Value[d];
    }
}
