// Stand-in for DevExpress.Mvvm.Native helpers (DevExpress MVVM framework): string serialization through a stream,
// a few LINQ extensions and an observable collection built from a sequence.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace DevExpress.Mvvm.Native
{
    public static class SerializationHelper
    {
        public static string SerializeToString(Action<Stream> serializeMethod)
        {
            using var stream = new MemoryStream();
            serializeMethod(stream);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static void DeserializeFromString(string state, Action<Stream> deserializeMethod)
        {
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(state ?? string.Empty));
            deserializeMethod(stream);
        }
    }

    public static class LinqExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
                action(item);
        }

        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (T item in source)
            {
                if (predicate(item))
                    return index;
                index++;
            }
            return -1;
        }
    }

    public class DXObservableCollection<T> : ObservableCollection<T>
    {
        public DXObservableCollection()
        {
        }

        public DXObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }

        public int BinarySearch(T item) => BinarySearch(item, Comparer<T>.Default);

        // Same contract as List<T>.BinarySearch: the index of a match, else the complement of the
        // index where the item would be inserted.
        public int BinarySearch(T item, IComparer<T> comparer)
        {
            comparer ??= Comparer<T>.Default;
            int lo = 0, hi = Count - 1;
            while (lo <= hi)
            {
                int mid = lo + ((hi - lo) >> 1);
                int c = comparer.Compare(this[mid], item);
                if (c == 0)
                    return mid;
                if (c < 0)
                    lo = mid + 1;
                else
                    hi = mid - 1;
            }
            return ~lo;
        }
    }
}
