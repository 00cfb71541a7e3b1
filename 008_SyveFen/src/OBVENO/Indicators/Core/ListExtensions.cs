using System;
using System.Collections.Generic;

namespace OBVENO.Indicators
{
    public static class ListExtensions
    {
        public static void ForEach<T>(this IList<T> list, Action<T> action)
        {
            foreach (var item in list)
                action(item);
        }

        /// <summary>
        /// The object a reader locks while it enumerates the list (the list's own ICollection.SyncRoot).
        /// </summary>
        public static object SyncRoot<T>(this List<T> list) => ((System.Collections.ICollection)list).SyncRoot;
    }
}
