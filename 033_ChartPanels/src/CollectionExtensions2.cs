/*
 * Extension methods that edit an IList in place: merging in items that are not yet present,
 * removing a run of items at one position, and cutting a list down to a given length.
 */
using System;
using System.Collections.Generic;

static class CollectionExtensions2
{
    public static void AddDistinct<TItem>(this IList<TItem> destination, IEnumerable<TItem> source)
    {
        if (destination == null)
            throw new ArgumentNullException(nameof(destination));

        if (source == null)
            throw new ArgumentNullException(nameof(source));

        // Duplicates inside source are skipped too, because each added item is in destination by
        // the next check: [1,2] plus [2,3,3] gives [1,2,3].
        foreach (var item in source)
        {
            if (destination.Contains(item))
                continue;

            destination.Add(item);
        }
    }

    public static void RemoveRangeAt<TItem>(this IList<TItem> destination, int index, int count)
    {
        if (destination == null)
            throw new ArgumentNullException(nameof(destination));

        // Removing at the same index each time takes the next item; once the list is no longer
        // longer than index, the remaining passes do nothing.
        for (var i = 0; i < count; i++)
        {
            if (destination.Count <= index)
                continue;

            destination.RemoveAt(index);
        }
    }

    public static void TruncateFrom<TItem>(this IList<TItem> destination, int index)
    {
        if (destination == null)
            throw new ArgumentNullException(nameof(destination));

        // Removes from index to the end; an index at or past Count leaves the list unchanged.
        while (index < destination.Count)
        {
            destination.RemoveAt(index);
        }
    }
}
