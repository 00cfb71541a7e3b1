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
    }
}
