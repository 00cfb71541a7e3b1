using System;
using System.Collections.Generic;
using System.Linq;

using OBVENO.DataFeedsCore;

// ReSharper disable once CheckNamespace

namespace BRARIVIA.Core.Candles
{
    /// <summary>
    /// Класс, представляющий Volume-candle.
    /// </summary>
    public class VolumeCandle : Candle
    {
        /// <summary>
        /// Словарь данных с ценами и объемами.
        /// </summary>
        private readonly Dictionary<decimal, PriceInfo> _priceInfos;

        /// <summary>
        /// Минимальное значение дельты.
        /// </summary>
        private decimal _minDelta;

        /// <summary>
        /// Максимальное значение дельты.
        /// </summary>
        private decimal _maxDelta;

        /// <summary>
        /// Объем с макимальным значением.
        /// </summary>
        private PriceInfo _maxVolumeLevel;

        /// <summary>
        /// Максимальное количество трейдов.
        /// </summary>
        private PriceInfo _maxTickLevel;

        /// <summary>
        /// Значение объема на максимальном количестве бидов.
        /// </summary>
        private PriceInfo _maxBidLevel;

        /// <summary>
        /// Значение объема на максимальном количестве асков.
        /// </summary>
        private PriceInfo _maxAskLevel;

        /// <summary>
        /// Значение объема на максимальной положительной дельте.
        /// </summary>
        private PriceInfo _maxPositiveDeltaLevel;

        /// <summary>
        /// Значение объема на максимальной отрицательной дельте.
        /// </summary>
        private PriceInfo _maxNegativeDeltaLevel;

        /// <summary>
        /// Значение объема с основным временем на данном ценовом уровне.
        /// </summary>
        private PriceInfo _maxTimeLevel;

        /// <summary>
        /// <see cref="VolumeCandle"/>
        /// </summary>
        /// <param name="capacity">Первоначальное количество данных в свече, нужно для первоначального выделения памяти.</param>
        public VolumeCandle(int capacity = 0)
        {
            // Prices key the per-level map, so a candle never holds two entries for the same
            // price; the capacity only presizes the table and does not cap how many levels can be
            // added.
            _priceInfos = new Dictionary<decimal, PriceInfo>(capacity);
        }

        /// <summary>
        /// Информация о ценах и объемах в свече.
        /// </summary>
        public ICollection<PriceInfo> PriceInfos => _priceInfos.Values.ToArray();

        /// <summary>
        /// Минимальное значение дельты.
        /// </summary>
        public decimal MinDelta
        {
            get => _minDelta;
            set => _minDelta = value;
        }

        /// <summary>
        /// Максимальное значение дельты.
        /// </summary>
        public decimal MaxDelta
        {
            get => _maxDelta;
            set => _maxDelta = value;
        }

        /// <summary>
        /// Объем с макимальным значением.
        /// </summary>
        public PriceInfo MaxVolumeLevel
        {
            get => _maxVolumeLevel;
            set => _maxVolumeLevel = value;
        }

        /// <summary>
        /// Максимальное количество трейдов.
        /// </summary>
        public PriceInfo MaxTickLevel
        {
            get => _maxTickLevel;
            set => _maxTickLevel = value;
        }

        /// <summary>
        /// Бид-объем на максимальном количестве бидов.
        /// </summary>
        public PriceInfo MaxBidLevel
        {
            get => _maxBidLevel;
            set => _maxBidLevel = value;
        }

        /// <summary>
        /// Аск-объем на максимальном количестве асков.
        /// </summary>
        public PriceInfo MaxAskLevel
        {
            get => _maxAskLevel;
            set => _maxAskLevel = value;
        }

        /// <summary>
        /// Значение объема на максимальной положительной дельте.
        /// </summary>
        public PriceInfo MaxPositiveDeltaLevel
        {
            get => _maxPositiveDeltaLevel;
            set => _maxPositiveDeltaLevel = value;
        }

        /// <summary>
        /// Значение объема на максимальной отрицательной дельте.
        /// </summary>
        public PriceInfo MaxNegativeDeltaLevel
        {
            get => _maxNegativeDeltaLevel;
            set => _maxNegativeDeltaLevel = value;
        }

        /// <summary>
        /// Значение объема с основным временем на данном ценовом уровне.
        /// </summary>
        public PriceInfo MaxTimeLevel
        {
            get => _maxTimeLevel;
            set => _maxTimeLevel = value;
        }

        /// <summary>
        /// Добавление информации о ценах и объеме в свечу.
        /// </summary>
        /// <param name="priceInfo">Информация о цене и объеме.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public void AddPriceInfo(PriceInfo priceInfo)
        {
            if (priceInfo == null)
            {
                throw new ArgumentNullException(nameof(priceInfo));
            }

            // Dictionary.Add throws ArgumentException when a level for this price already exists,
            // so callers must update the existing PriceInfo found through TryGetPriceInfo instead
            // of adding it again.
            _priceInfos.Add(priceInfo.Price, priceInfo);
        }

        /// <summary>
        /// Попытаться получить информацию по цене объема из свечи.
        /// </summary>
        /// <param name="price">Цена объема.</param>
        /// <returns>При наличии возвращается информация, null - если нет.</returns>
        public PriceInfo TryGetPriceInfo(decimal price)
        {
            // A missing price yields null rather than an exception, so callers can probe any price
            // without checking first.
            return _priceInfos.TryGetValue(price, out var prices) ? prices : null;
        }

        /// <summary>
        /// Полная очистка данных.
        /// </summary>
        public void Clear()
        {
            // Removing the levels alone would leave the Max*Level fields pointing at PriceInfo
            // objects no longer in the map, so every cached extreme is reset to null along with
            // them.
            _priceInfos.Clear();

            MinDelta = 0;
            MaxDelta = 0;
            MaxVolumeLevel = null;
            MaxTickLevel = null;
            MaxBidLevel = null;
            MaxAskLevel = null;
            MaxPositiveDeltaLevel = null;
            MaxNegativeDeltaLevel = null;
            MaxTimeLevel = null;

            // Open and close times fall back to DateTime.MinValue, and prices, volumes and open
            // interest to zero, so a cleared candle can be refilled as if it were new.
            OpenTime = DateTime.MinValue;
            CloseTime = DateTime.MinValue;

            OpenPrice = 0;
            HighPrice = 0;
            LowPrice = 0;
            ClosePrice = 0;

            BidVolume = 0;
            AskVolume = 0;
            BetweenVolume = 0;

            Ticks = 0;

            // The chained assignment sets all three open interest values to zero in one statement.
            OpenInterest =
            MinOpenInterest =
            MaxOpenInterest = 0;
        }

        /// <summary>
        /// Строковое представление объекта.
        /// </summary>
        /// <returns>Строка, представляющая объект.</returns>
        public override string ToString() =>
            $"{base.ToString()} PriceInfos: {_priceInfos.Count}";
    }
}
