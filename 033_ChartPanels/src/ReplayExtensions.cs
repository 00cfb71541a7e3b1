/*
 * Builds an ascending table of replay speeds once, lazily and with thread-safe initialization,
 * then converts between speeds and their positions in it.
 */
using System;

internal static partial class ReplayExtensions
{
    private static readonly Lazy<double[]> _values = new Lazy<double[]>(CalcScaling, true);

    /// <summary>
    /// The receiver is ignored, so any object reports the same count, 13.
    /// </summary>
    public static int GetLookupCount(this object _) => _values.Value.Length;

    public static int IndexInLookup(this double d)
    {
        var ar = _values.Value;

        // Only exact matches return a position, e.g. 1 gives 3. Other values give the bitwise
        // complement of the insertion point, e.g. 3 gives -6.
        return Array.BinarySearch(ar, d);
    }

    /// <summary>
    /// The replay speeds in 1-2-5 steps across the range ReplayDataFeed clamps Speed to, 0.1 to 1000,
    /// ascending.
    /// </summary>
    private static double[] CalcScaling()
    {
        var values = new System.Collections.Generic.List<double>();
        for (var power = -1; power <= 3; power++)
        {
            foreach (var step in new[] { 1d, 2d, 5d })
            {
                var value = step * Math.Pow(10, power);
                // This drops 2000 and 5000, so the table ends at 1000.
                if (value <= 1000d)
                    values.Add(value);
            }
        }

        return values.ToArray();
    }

    public static double LookupValue(this int d)
    {
        // Out-of-range positions, including the negative results of IndexInLookup, return 0 rather
        // than throwing.
        if (d < 0 || d >= _values.Value.Length)
            return 0d;

        return _values.Value[d];
    }
}
