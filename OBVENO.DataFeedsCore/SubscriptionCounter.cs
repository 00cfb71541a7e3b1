using System;
using System.Collections.Generic;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// Counts the subscribers of each kind of market data per key, so that the server is asked
    /// only for the first subscriber and released only after the last one.
    /// </summary>
    public class SubscriptionCounter<T>
    {
        private readonly Dictionary<T, Dictionary<SubscriptionType, int>> _counts = new Dictionary<T, Dictionary<SubscriptionType, int>>();

        /// <summary>Counts a subscriber of the types; returns the types that had none before.</summary>
        public SubscriptionType Add(T key, SubscriptionType types)
        {
            var added = SubscriptionType.None;

            lock (_counts)
            {
                if (!_counts.TryGetValue(key, out var counts))
                    _counts[key] = counts = new Dictionary<SubscriptionType, int>();

                foreach (var type in Split(types))
                {
                    counts.TryGetValue(type, out var count);
                    counts[type] = count + 1;

                    if (count == 0)
                        added |= type;
                }
            }

            return added;
        }

        /// <summary>Takes a subscriber of the types away; returns the types that have none left.</summary>
        public SubscriptionType Remove(T key, SubscriptionType types)
        {
            var removed = SubscriptionType.None;

            lock (_counts)
            {
                if (!_counts.TryGetValue(key, out var counts))
                    return removed;

                foreach (var type in Split(types))
                {
                    if (!counts.TryGetValue(type, out var count))
                        continue;

                    if (count > 1)
                    {
                        counts[type] = count - 1;
                        continue;
                    }

                    counts.Remove(type);
                    removed |= type;
                }

                if (counts.Count == 0)
                    _counts.Remove(key);
            }

            return removed;
        }

        /// <summary>The types the key has subscribers of.</summary>
        public SubscriptionType Get(T key)
        {
            var result = SubscriptionType.None;

            lock (_counts)
            {
                if (_counts.TryGetValue(key, out var counts))
                {
                    foreach (var type in counts.Keys)
                        result |= type;
                }
            }

            return result;
        }

        public void Clear()
        {
            lock (_counts)
                _counts.Clear();
        }

        private static IEnumerable<SubscriptionType> Split(SubscriptionType types)
        {
            for (var bit = 1; bit != 0 && bit <= (int)types; bit <<= 1)
            {
                if (((int)types & bit) != 0)
                    yield return (SubscriptionType)bit;
            }
        }
    }
}
