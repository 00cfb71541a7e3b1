/*
 * Sorts notifications newest first; a null on either side compares as equal.
 */
using System.Collections.Generic;

internal sealed class TimeDescendingComparer : IComparer<Notification>
{
    public int Compare(Notification x, Notification y)
    {
        if (x == null || y == null)
            return 0;

        return y.Time.CompareTo(x.Time);
    }
}
