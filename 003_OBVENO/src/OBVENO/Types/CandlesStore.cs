/*
 * Keeps an ordered list of candles behind one lock and offers read views of it. Every mutation
 * runs under SyncRoot and then calls RefreshStatistics. That call refreshes the cached count, the
 * emptiness flag and the last candle, and it drops the cached array. Those three values are plain
 * field reads, and ToArray rebuilds its snapshot only after a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVENO.Types
{
    public class CandlesStore
    {
        private readonly List<Candle> _candles = new List<Candle>();

        private readonly object _sync = new object();

        /// <summary>
        /// This snapshot is shared by every ToArray caller until the next mutation sets it to null.
        /// </summary>
        private Candle[] _cachedArray;

        private bool hasCandles;

        private int candlesCount;
        private Candle lastCandle;

        public object SyncRoot => _sync;
        public bool HasCandles
        {
            get => hasCandles;
            private set => hasCandles = value;
        }

        public int Count
        {
            get => candlesCount;
            private set => candlesCount = value;
        }

        public Candle LastCandle
        {
            get => lastCandle;
            private set => lastCandle = value;
        }

        public TimeSpan TotalTime
        {
            get
            {
                TimeSpan result = default;

                lock (SyncRoot)
                {
                    // Sums each candle's LastTime minus BeginTime, so an empty store gives
                    // TimeSpan.Zero.
                    result =_candles.Aggregate(result,  (i, t) => 
                        i + (t.LastTime - t.BeginTime));
                }

                return result;
            }
        }

        public List<string> Export(Func<int, string> priceConverter)
        {
            lock (SyncRoot)
            {
                // Produces one line per candle: the begin time in the full date/time pattern, then
                // open, high, low and close, each turned into text by priceConverter.
                return _candles.Select(i => $"{i.BeginTime:F},{priceConverter(i.Open)},{priceConverter(i.High)},{priceConverter(i.Low)},{priceConverter(i.Close)}").ToList();
            }
        }

        public Candle[] ToArray()
        {
            lock (SyncRoot)
            {
                // Builds the array once and returns the same instance until Add, AddRange,
                // RemoveAt, RemoveLastCandle or Clear resets the cache.
                return _cachedArray ??= _candles.ToArray();
            }
        }

        public void Add(Candle candle)
        {
            lock (SyncRoot)
            {
                _candles.Add(candle);
                RefreshStatistics();
            }
        }

        public void AddRange(List<Candle> candles)
        {
            lock (SyncRoot)
            {
                _candles.AddRange(candles);
                RefreshStatistics();
            }
        }

        public void RemoveAt(int i)
        {
            lock (SyncRoot)
            {
                // Throws ArgumentOutOfRangeException for a bad index, whereas RemoveLastCandle
                // does nothing on an empty store.
                _candles.RemoveAt(i);
                RefreshStatistics();
            }
        }

        public void RemoveLastCandle()
        {
            lock (SyncRoot)
            {
                if (_candles.Count == 0)
                {
                    return;
                }

                _candles.RemoveAt(_candles.Count - 1);
                RefreshStatistics();
            }
        }

        public void Clear()
        {
            lock (SyncRoot)
            {
                _candles.Clear();
                RefreshStatistics();
            }
        }

        private void RefreshStatistics()
        {
            Count = _candles.Count;
            HasCandles = Count > 0;
            // Holds default(Candle) when the list is empty.
            LastCandle = _candles.LastOrDefault();
            _cachedArray = null;
        }

        public Candle this[int i]
        {
            get
            {
                lock (SyncRoot)
                {
                    return _candles[i];
                }
            }
        }
    }
}
