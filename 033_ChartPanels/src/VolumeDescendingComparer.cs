/*
 * Sorts price levels by volume from largest to smallest by comparing y to x.
 */
using System.Collections.Generic;

internal sealed class VolumeDescendingComparer : IComparer<PriceLevelViewModel>
{
    public int Compare(PriceLevelViewModel x, PriceLevelViewModel y)
    {
        return y.Volume.CompareTo(x.Volume);
    }
}
