/*
 * Shared base for candle creators. It keeps a contract with its cached exchange, a bounded list of
 * VolumeCandle objects, the current LastCandle, and four events. Derived creators build candles
 * with CreateCandle, fill price levels with UpdatePriceInfo, ask the exchange about session, week
 * and month boundaries, and report progress through the Raise methods. Add trims the oldest
 * candles so the list holds at most MaxCandles after each add. Clear and ProcessEndOfSession both
 * null LastCandle, so the next input starts a fresh candle.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles.Creators
{
    public abstract class CandleCreator : ICandleCreator
    {
        private readonly Contract _contract;
        private readonly Exchange _exchange;
        private readonly List<VolumeCandle> _candles = new List<VolumeCandle>();

        protected CandleCreator(Contract contract)
        {
            // A null contract throws; the exchange is read from the contract's instrument once
            // here and cached.
            if (contract == null)
                throw new ArgumentNullException(StringTable.bsp(-1817427099));

            _exchange = contract.Instrument.Exchange;
            _contract = contract;
            // The default keeps only the newest candle in the list.
            MaxCandles = 1;
        }

        public Contract Contract => _contract;

        public Exchange Exchange => _exchange;

        public int MaxCandles { get; set; }

        public ScaleSettings ScaleSettings { get; set; }

        public decimal TickSize => Contract.TickSize;

        public IReadOnlyList<VolumeCandle> Candles => _candles;

        public VolumeCandle LastCandle { get; set; }

        public event Action<VolumeCandle> CandleCreated;

        public event Action<VolumeCandle> CandleChanged;

        public event Action<VolumeCandle> CandleFinished;

        public event Action<VolumeCandle> CandleRemoved;

        /// <summary>
        /// Appends the candle, then drops the oldest entries beyond MaxCandles.
        /// </summary>
        public void Add(VolumeCandle candle)
        {
            if (candle == null)
                throw new ArgumentNullException(StringTable.bsp(-1817427080));

            _candles.Add(candle);
            TrimCandles();
        }

        /// <summary>
        /// Items are not null-checked one by one, and trimming runs once after the whole sequence
        /// is appended.
        /// </summary>
        public void Add(IEnumerable<VolumeCandle> candles)
        {
            if (candles == null)
                throw new ArgumentNullException(StringTable.bsp(-1817427121));

            foreach (var candle in candles)
                _candles.Add(candle);

            TrimCandles();
        }

        /// <summary>
        /// Neither removal method raises CandleRemoved or changes LastCandle.
        /// </summary>
        public void RemoveCandles(int index, int count)
        {
            _candles.RemoveRange(index, count);
        }

        public void RemoveCandle(int index)
        {
            _candles.RemoveAt(index);
        }

        /// <summary>
        /// OnClear runs last, after LastCandle and the list are emptied, so a derived class can
        /// reset its own state too.
        /// </summary>
        public void Clear()
        {
            LastCandle = null;
            _candles.Clear();
            OnClear();
        }

        /// <summary>
        /// Example: MaxCandles 3 with 5 candles removes indexes 0 and 1 and keeps the newest three.
        /// </summary>
        private void TrimCandles()
        {
            if (_candles.Count > MaxCandles)
                _candles.RemoveRange(0, _candles.Count - MaxCandles);
        }

        protected virtual void OnClear()
        {
        }

        /// <summary>
        /// Creates a zero-width candle: all four prices equal price, and open and close time equal
        /// time.
        /// </summary>
        protected virtual VolumeCandle CreateCandle(DateTime time, decimal price)
        {
            var candle = new VolumeCandle();
            candle.OpenTime = time;
            candle.CloseTime = time;
            candle.OpenPrice = price;
            candle.HighPrice = price;
            candle.LowPrice = price;
            candle.ClosePrice = price;
            return candle;
        }

        /// <summary>
        /// Finds or adds the level at price, then adds every counter of source into it, so repeated
        /// calls accumulate. With updatePriceInfoLevels the candle's maximum markers are compared
        /// against this one level only.
        /// </summary>
        protected void UpdatePriceInfo(VolumeCandle candle, decimal price, PriceInfo source, bool updatePriceInfoLevels)
        {
            var priceInfo = candle.TryGetPriceInfo(price);
            if (priceInfo == null)
            {
                priceInfo = new PriceInfo { Price = price };
                candle.AddPriceInfo(priceInfo);
            }

            priceInfo.BidVolume += source.BidVolume;
            priceInfo.AskVolume += source.AskVolume;
            priceInfo.BetweenVolume += source.BetweenVolume;
            priceInfo.Ticks += source.Ticks;
            priceInfo.TimeMs += source.TimeMs;

            if (updatePriceInfoLevels)
                UpdatePriceInfoLevels(candle, priceInfo);
        }

        /// <summary>
        /// Runs the per-level comparison over every level in PriceInfos order, without first
        /// resetting the existing markers.
        /// </summary>
        protected static void UpdatePriceInfoLevels(VolumeCandle candle)
        {
            foreach (var priceInfo in candle.PriceInfos)
                UpdatePriceInfoLevels(candle, priceInfo);
        }

        /// <summary>
        /// Ties: MaxTimeLevel moves only on a strictly larger Time, so the first level seen keeps
        /// it. The other maxima use &gt;= and pass to the later level. MaxNegativeDeltaLevel tracks
        /// the smallest Delta through &lt;=.
        /// </summary>
        protected static void UpdatePriceInfoLevels(VolumeCandle candle, PriceInfo priceInfo)
        {
            if (candle.MaxTimeLevel == null || priceInfo.Time > candle.MaxTimeLevel.Time)
                candle.MaxTimeLevel = priceInfo;

            if (candle.MaxVolumeLevel == null || priceInfo.Volume >= candle.MaxVolumeLevel.Volume)
                candle.MaxVolumeLevel = priceInfo;

            if (candle.MaxTickLevel == null || priceInfo.Ticks >= candle.MaxTickLevel.Ticks)
                candle.MaxTickLevel = priceInfo;

            if (candle.MaxBidLevel == null || priceInfo.BidVolume >= candle.MaxBidLevel.BidVolume)
                candle.MaxBidLevel = priceInfo;

            if (candle.MaxAskLevel == null || priceInfo.AskVolume >= candle.MaxAskLevel.AskVolume)
                candle.MaxAskLevel = priceInfo;

            if (candle.MaxPositiveDeltaLevel == null || priceInfo.Delta >= candle.MaxPositiveDeltaLevel.Delta)
                candle.MaxPositiveDeltaLevel = priceInfo;

            if (candle.MaxNegativeDeltaLevel == null || priceInfo.Delta <= candle.MaxNegativeDeltaLevel.Delta)
                candle.MaxNegativeDeltaLevel = priceInfo;
        }

        protected bool IsNewSession(DateTime prevTime, DateTime newTime)
        {
            return Exchange.IsNewSession(prevTime, newTime);
        }

        protected bool IsNewWeek(DateTime prevTime, DateTime newTime)
        {
            return Exchange.IsNewWeek(prevTime, newTime);
        }

        protected bool IsNewMonth(DateTime prevTime, DateTime newTime)
        {
            return Exchange.IsNewMonth(prevTime, newTime);
        }

        public void ProcessEndOfSession()
        {
            // LastCandle is cleared before CandleFinished fires, so handlers see no current candle
            // and the next input opens a new one. The finished candle stays in Candles.
            var candle = LastCandle;
            if (candle == null)
                return;

            LastCandle = null;
            RaiseCandleFinished(candle);
        }

        /// <summary>
        /// Each Raise method does nothing when no handler is subscribed.
        /// </summary>
        protected void RaiseCandleCreated(VolumeCandle candle)
        {
            CandleCreated?.Invoke(candle);
        }

        protected void RaiseCandleChanged(VolumeCandle candle)
        {
            CandleChanged?.Invoke(candle);
        }

        protected void RaiseCandleFinished(VolumeCandle candle)
        {
            CandleFinished?.Invoke(candle);
        }

        protected void RaiseCandleRemoved(VolumeCandle candle)
        {
            CandleRemoved?.Invoke(candle);
        }
    }
}
