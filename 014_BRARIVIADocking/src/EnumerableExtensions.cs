namespace BRARIVIA.Docking
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Whether all the items equal the first; no items count as equal.
        /// </summary>
        public static bool AllEqual<T>(this IEnumerable<T> items)
        {
            using var enumerator = items.GetEnumerator();
            if (!enumerator.MoveNext())
                return true;

            var first = enumerator.Current;
            while (enumerator.MoveNext())
            {
                if (!Equals(first, enumerator.Current))
                    return false;
            }

            return true;
        }
    }
}
