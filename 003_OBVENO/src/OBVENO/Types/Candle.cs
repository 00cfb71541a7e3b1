/*
 * Accumulates trade ticks into one candle: open, high, low and close as integer prices, bid, ask
 * and between volume totals, running delta and open-interest extremes, and a map of PriceInfo
 * levels keyed by integer price. CalculateTick handles live ticks. AddPriceInfo merges a single
 * level, and AddCandle, InsertCandle, Copy and ScaleIt all pass their levels through it, so
 * UpdateMaxLevels keeps the max-volume, tick, bid, ask, delta and time level references current.
 * Mutating methods lock the price map's SyncRoot, and because Monitor locks are reentrant,
 * AddCandle and InsertCandle can call AddPriceInfo while already holding it. Integer prices become
 * decimal prices by multiplying by the tick size last passed to IndicatorCandle, and GetValueArea
 * grows outward from the max-volume level and caches its result.
 */
namespace OBVENO.Types;

using System;
using System.Collections.Generic;

using OBVENO.DataFeedsCore;
using OBVENO.Indicators;

using BRARIVIA.Core;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

public class Candle : ISupportedPriceInfo, IIntCandle
{
    /// <summary>
    /// Stays false until a constructor, tick or merged candle supplies a real begin time; while
    /// false, the next CalculateTick or AddCandle overwrites BeginTime.
    /// </summary>
    private bool isBeginTimeSet;
    /// <summary>
    /// Time of the previous print tick; the default value (year 1) means no tick has been seen yet,
    /// so no elapsed time is credited.
    /// </summary>
    private DateTime lastTickTime;
    /// <summary>
    /// GetValueArea results, reused while Volume and ValueAreaPercent still match the cached pair.
    /// </summary>
    private int cachedValueAreaHigh;
    private int cachedValueAreaLow;
    private decimal cachedValueAreaVolume;
    /// <summary>
    /// Matches the static default of 70 and the zero cached volume, so an empty candle's first
    /// GetValueArea call hits the cache and returns {0, 0}.
    /// </summary>
    private int cachedValueAreaPercent = 70;
    /// <summary>
    /// Multiplier from integer price keys to decimal prices; stays 1 until IndicatorCandle stores a
    /// tick size.
    /// </summary>
    private decimal tickSize = decimal.One;
    private decimal maxOI;
    private decimal minOI;
    private int open;
    private int close;
    private int high;
    private int low;
    /// <summary>
    /// Placeholder only; it is replaced by the first tick's time or a merged candle's BeginTime
    /// because isBeginTimeSet starts false here.
    /// </summary>
    private DateTime beginTime = DateTime.Now;
    private decimal bid;
    private decimal ask;
    private int ticks;
    private decimal betweens;
    private decimal maxDelta;
    private decimal minDelta;
    /// <summary>
    /// The max-level fields start as empty PriceInfo placeholders and are later pointed at the
    /// level objects stored in allPrices, so they show later changes to those levels.
    /// </summary>
    private PriceInfo maxVolLevel = new PriceInfo();
    private PriceInfo maxTickLevel = new PriceInfo();
    private PriceInfo maxBidLevel = new PriceInfo();
    private PriceInfo maxAskLevel = new PriceInfo();
    private PriceInfo maxPositiveDeltaLevel = new PriceInfo();
    private PriceInfo maxNegativeDeltaLevel = new PriceInfo();
    private PriceInfo maxTimeLevel = new PriceInfo();
    private DateTime lastTime = DateTime.Now;
    private SyncDictionary<int, PriceInfo> allPrices;
    private decimal oi;

    public Candle(int levelsCount = 0)
    {
        // levelsCount goes straight to the SyncDictionary constructor as the initial reservation;
        // 0 leaves sizing to the dictionary.
        this.SetAllPrices(new(levelsCount));
    }

    /// <param name="levelsCount">for small candle better use custom value for allocate memory reservation</param>
    public Candle(DateTime beginTime, int levelsCount = 0)
        : this(levelsCount)
    {
        // Marking the begin time as set stops the first tick from replacing the supplied time.
        this.isBeginTimeSet = true;
        this.BeginTime = beginTime;
        this.LastTime = beginTime;
    }


    /// <summary>
    /// Shared by every candle; changing it makes each candle's cached value area stale, because
    /// GetValueArea compares it with cachedValueAreaPercent.
    /// </summary>
    private static int valueAreaPercent = 70;

    public static int ValueAreaPercent
    {
        get
        {
            return Candle.valueAreaPercent;
        }

        set
        {
            Candle.valueAreaPercent = value;
        }
    }

    public decimal MaxOI
    {
        get
        {
            return this.maxOI;
        }

        set
        {
            this.maxOI = value;
        }
    }

    public decimal MinOI
    {
        get
        {
            return minOI;
        }

        set
        {
            minOI = value;
        }
    }

    /// <summary>
    /// Цена открытия свечи
    /// </summary>
    public int Open
    {
        get
        {
            return this.open;
        }

        set
        {
            this.open = value;
        }
    }

    /// <summary>
    /// Цена закрытия свечи
    /// </summary>
    public int Close
    {
        get
        {
            return this.close;
        }

        set
        {
            this.close = value;
        }
    }

    /// <summary>
    /// Максимальная цена
    /// </summary>
    public int High
    {
        get
        {
            return high;
        }

        set
        {
            high = value;
        }
    }

    /// <summary>
    /// Минимальная цена
    /// </summary>
    public int Low
    {
        get
        {
            return low;
        }

        set
        {
            low = value;
        }
    }


    /// <summary>
    /// Время начала свечи
    /// </summary>
    public DateTime BeginTime
    {
        get
        {
            return this.beginTime;
        }

        set
        {
            this.beginTime = value;
        }
    }

    /// <summary>
    /// Суммарное количество контрактов, которые были отданы по рыночной цене (в биде)
    /// </summary>
    public decimal Bid
    {
        get
        {
            return this.bid;
        }

        set
        {
            this.bid = value;
        }
    }

    /// <summary>
    /// Суммарное количество контрактов, которые были взяты по рыночной цене (в аске)
    /// </summary>
    public decimal Ask
    {
        get
        {
            return this.ask;
        }

        set
        {
            this.ask = value;
        }
    }

    /// <summary>
    /// Количество тиков за свечу
    /// </summary>
    public int Ticks
    {
        get
        {
            return this.ticks;
        }

        set
        {
            this.ticks = value;
        }
    }

    /// <summary>
    /// Суммарный объем всех проторгованных сделок, не входивших в спрэд
    /// </summary>
    public decimal Betweens
    {
        get
        {
            return this.betweens;
        }

        set
        {
            this.betweens = value;
        }
    }

    /// <summary>
    /// Between volume counts toward the total but not toward Delta.
    /// </summary>
    public decimal Volume
    {
        get
        {
            return this.Ask + this.Bid + this.Betweens;
        }
    }

    /// <summary>
    /// Дельта свечи (Ask - Bid)
    /// </summary>
    public decimal Delta
    {
        get
        {
            return this.Ask - this.Bid;
        }
    }

    /// <summary>
    /// Максимальная Delta по объему на свече
    /// </summary>
    public decimal MaxDelta
    {
        get
        {
            return this.maxDelta;
        }

        set
        {
            this.maxDelta = value;
        }
    }

    /// <summary>
    /// Минимальная Delta по объему на свече
    /// </summary>
    public decimal MinDelta
    {
        get
        {
            return this.minDelta;
        }

        set
        {
            this.minDelta = value;
        }
    }

    /// <summary>
    /// Все объемы сделок свечи, сгруппированные по ценам
    /// </summary>
    public SyncDictionary<int, PriceInfo> AllPrices
    {
        get
        {
            return this.allPrices;
        }
    }

    private void SetAllPrices(SyncDictionary<int, PriceInfo> prices)
    {
        this.allPrices = prices;
    }

    /// <summary>
    /// Уровень цены на свече с максимальным объемом
    /// </summary>
    public PriceInfo MaxVolLevel
    {
        get
        {
            return this.maxVolLevel;
        }
    }

    private void SetMaxVolLevel(PriceInfo level)
    {
        this.maxVolLevel = level;
    }

    /// <summary>
    /// Уровень цены на свече с максимальным количеством тиков
    /// </summary>
    public PriceInfo MaxTickLevel
    {
        get
        {
            return this.maxTickLevel;
        }
    }

    private void SetMaxTickLevel(PriceInfo level)
    {
        this.maxTickLevel = level;
    }

    /// <summary>
    /// Уровень цены на свече с максимальным объемом в BID
    /// </summary>
    public PriceInfo MaxBidLevel
    {
        get
        {
            return this.maxBidLevel;
        }
    }

    private void SetMaxBidLevel(PriceInfo level)
    {
        this.maxBidLevel = level;
    }

    /// <summary>
    /// Уровень цены на свече с максимальным объемом в ASK
    /// </summary>
    public PriceInfo MaxAskLevel
    {
        get
        {
            return this.maxAskLevel;
        }
    }

    private void SetMaxAskLevel(PriceInfo level)
    {
        this.maxAskLevel = level;
    }

    public PriceInfo MaxPositiveDeltaLevel
    {
        get
        {
            return this.maxPositiveDeltaLevel;
        }
    }

    private void SetMaxPositiveDeltaLevel(PriceInfo level)
    {
        this.maxPositiveDeltaLevel = level;
    }

    public PriceInfo MaxNegativeDeltaLevel
    {
        get
        {
            return this.maxNegativeDeltaLevel;
        }
    }

    private void SetMaxNegativeDeltaLevel(PriceInfo level)
    {
        this.maxNegativeDeltaLevel = level;
    }

    /// <summary>
    /// Уровень цены на свече с наибольшим временем до достижения
    /// </summary>
    public PriceInfo MaxTimeLevel
    {
        get
        {
            return this.maxTimeLevel;
        }
    }

    private void SetMaxTimeLevel(PriceInfo level)
    {
        this.maxTimeLevel = level;
    }

    public DateTime LastTime
    {
        get
        {
            return this.lastTime;
        }

        set
        {
            this.lastTime = value;
        }
    }

    public decimal OI
    {
        get
        {
            return this.oi;
        }

        set
        {
            this.oi = value;
        }
    }

    /// <summary>
    /// Возвращает <see cref="IndicatorCandle"/> для использования в индикаторах
    /// </summary>
    public IndicatorCandle IndicatorCandle(decimal ticksize)
    {
        // Side effect: the tick size is kept and used later by ToPriceVolumeInfo and
        // GetPriceVolumeInfo, so the last value passed wins for this candle.
        this.tickSize = ticksize;
        return new(this, this, ticksize);
    }

    /// <summary>
    /// Возвращает полную копию <see cref="Candle"/>
    /// </summary>
    public Candle Copy()
    {
        // The copy starts with tick size 1 and an empty value-area cache; Bid, Ask, Betweens and
        // Ticks are not assigned here but rebuilt by AddPriceInfo with calculateCandleParameters
        // true.
        var newCan = new Candle();
        newCan.BeginTime = this.BeginTime;
        newCan.LastTime = this.LastTime;
        newCan.Open = this.Open;
        newCan.Close = this.Close;
        newCan.High = this.High;
        newCan.Low = this.Low;
        newCan.MaxDelta = this.MaxDelta;
        newCan.MinDelta = this.MinDelta;
        newCan.OI = this.OI;
        newCan.MinOI = this.MinOI;
        newCan.MaxOI = this.MaxOI;

        newCan.isBeginTimeSet = this.isBeginTimeSet;
        // Probes every integer price from High down to Low, so cost grows with the price range,
        // not with the number of stored levels; prices with no level return null and are skipped.
        for (var index = this.High; index >= this.Low; index--)
        {
            var priceInfo = this[index];
            if (priceInfo != null)
            {
                var priceInfoCopy = priceInfo.GetCopy();
                newCan.AddPriceInfo(priceInfoCopy, true);
            }
        }

        return newCan;
    }

    /// <summary>
    /// Возвращает новую свечу, уровни цен которой масштабированы на указанный коэффициент
    /// </summary>
    public Candle ScaleIt(int scale, bool scaleByLowerValue, bool multiplyByScale = false)
    {
        // Open, Close, High and Low are scaled, while delta and OI extremes are copied unchanged;
        // totals come from the re-added levels.
        var newCan = new Candle();
        newCan.BeginTime = this.BeginTime;
        newCan.LastTime = this.LastTime;
        newCan.Open = this.ScalePrice(this.Open, scale, scaleByLowerValue, multiplyByScale);
        newCan.Close = this.ScalePrice(this.Close, scale, scaleByLowerValue, multiplyByScale);
        newCan.High = this.ScalePrice(this.High, scale, scaleByLowerValue, multiplyByScale);
        newCan.Low = this.ScalePrice(this.Low, scale, scaleByLowerValue, multiplyByScale);

        newCan.MaxDelta = this.MaxDelta;
        newCan.MinDelta = this.MinDelta;
        newCan.OI = this.OI;
        newCan.MinOI = this.MinOI;
        newCan.MaxOI = this.MaxOI;

        newCan.isBeginTimeSet = this.isBeginTimeSet;
        // Several source prices can scale to the same value; AddPriceInfo then sums them into one
        // level instead of adding a duplicate key.
        for (var index = this.High; index >= this.Low; index--)
        {
            var priceInfo = this[index];
            if (priceInfo != null)
            {
                var priceInfoCopy = priceInfo.GetCopy();
                // The price is rewritten on the copy, leaving the source level untouched.
                priceInfoCopy.Price = this.ScalePrice(priceInfo.Price, scale, scaleByLowerValue, multiplyByScale);
                newCan.AddPriceInfo(priceInfoCopy, true);
            }
        }

        return newCan;
    }


    /// <summary>
    /// Performs recalculation of candle values of a tick
    /// </summary>
    public void CalculateTick(Tick t)
    {
        // All per-tick updates run under the price map's lock so the totals, levels and max-level
        // references change together.
        lock (this.AllPrices.SyncRoot)
        {
            // Only print ticks count; other ticks leave the candle unchanged.
            if (!t.IsPrint)
            {
                return;
            }

            try
            {
                // The first print tick fixes BeginTime unless a constructor or merge already set
                // it.
                if (!this.isBeginTimeSet)
                {
                    this.isBeginTimeSet = true;
                    this.BeginTime = t.Time;
                }

                var delta = 0.0d;
                // Elapsed time since the previous tick is credited to the level of the current
                // tick; if the subtraction throws, delta stays 0 and no time is added.
                if (this.lastTickTime.Year != 1)
                {
                    try
                    {
                        var sp = (t.Time - this.lastTickTime);
                        delta = sp.TotalMilliseconds;
                    }
                    catch
                    {
                    }
                }

                this.lastTickTime = t.Time;

                // Zero means unset for Open and Low, so the first tick sets both; a High of 0 is
                // raised by any positive price.
                if (this.Open == 0)
                {
                    this.Open = t.Price;
                }

                if (t.Price > this.High)
                {
                    this.High = t.Price;
                }

                if (t.Price < this.Low || this.Low == 0)
                {
                    this.Low = t.Price;
                }

                this.Close = t.Price;

                var bidVol = 0m;
                var askVol = 0m;
                var betweenVol = 0m;
                // Buy prints add to Ask, Sell prints add to Bid, and Between prints add only to
                // Betweens, so they never move Delta.
                if (t.Direction == TradeDirection.Between)
                {
                    betweenVol = t.Volume;
                }

                if (t.Direction == TradeDirection.Buy)
                {
                    askVol = t.Volume;
                }
                else if (t.Direction == TradeDirection.Sell)
                {
                    bidVol = t.Volume;
                }

                this.Bid += bidVol;
                this.Ask += askVol;

                // Running delta after this tick, with zero meaning unset for both extremes.
                // Example: buy 5 gives delta 5, so MaxDelta and MinDelta both become 5; then sell
                // 8 gives -3, which lowers MinDelta to -3.
                var delta2 = this.Ask - this.Bid;
                if (delta2 > this.MaxDelta || this.MaxDelta == decimal.Zero)
                {
                    this.MaxDelta = delta2;
                }

                if (delta2 < this.MinDelta || this.MinDelta == decimal.Zero)
                {
                    this.MinDelta = delta2;
                }

                // Betweens is added after the delta check because it does not affect Ask minus
                // Bid.
                this.Betweens += betweenVol;
                this.Ticks++;

                // A new level is created with this tick's volumes and one tick; an existing level
                // is added to. Either way UpdateMaxLevels then re-ranks that one level.
                var priceInfo = this[t.Price];
                if (priceInfo == null)
                {
                    priceInfo = new()
                                {
                                    Price = t.Price,
                                    Between = betweenVol,
                                    Bid = bidVol,
                                    Ask = askVol,
                                    Ticks = 1
                                };
                    this.AllPrices.Add(t.Price, priceInfo);
                    this.UpdateMaxLevels(priceInfo);
                }
                else
                {
                    priceInfo.Ticks++;
                    priceInfo.Ask += askVol;
                    priceInfo.Bid += bidVol;
                    priceInfo.Between += betweenVol;
                    this.UpdateMaxLevels(priceInfo);
                }

                // Only a positive gap adds time; the level's Time is then compared with the
                // current max-time level.
                if (delta > 0)
                {
                    priceInfo.Milliseconds += delta;
                    if (priceInfo.Time > this.MaxTimeLevel.Time)
                    {
                        this.SetMaxTimeLevel(priceInfo);
                    }
                }

                this.LastTime = t.Time;

                // OI follows the latest tick; MinOI uses zero as unset, so the first tick's OI
                // becomes the minimum.
                this.OI = t.OI;
                if (this.OI > this.MaxOI)
                {
                    this.MaxOI = this.OI;
                }

                if (this.OI < this.MinOI || this.MinOI == decimal.Zero)
                {
                    this.MinOI = this.OI;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged at debug level and the rest of the update is skipped,
                // leaving the fields changed so far in place.
                LoggerHelper.LogDebug(this, ex.Message);
            }
        }
    }

    /// <summary>
    /// Merges one level into the candle. High and Low may widen, but Open and Close are never
    /// touched. The stored level is always a new or existing object of this candle, never pinf
    /// itself, so callers can keep changing pinf.
    /// </summary>
    public void AddPriceInfo(PriceInfo pinf, bool calculateCandleParameters)
    {
        lock (this.AllPrices.SyncRoot)
        {
            if (pinf.Price > this.High)
            {
                this.High = pinf.Price;
            }

            if (pinf.Price < this.Low || this.Low == 0)
            {
                this.Low = pinf.Price;
            }

            var bid = pinf.Bid;
            var ask = pinf.Ask;
            var between = pinf.Between;
            // False is used when the totals were already copied, as in InsertCandle, so they are
            // not counted twice.
            if (calculateCandleParameters)
            {
                this.Bid += bid;
                this.Ask += ask;
                this.Betweens += between;
                this.Ticks += pinf.Ticks;
            }

            var priceInfo = this[pinf.Price];
            if (priceInfo == null)
            {
                // The new level copies Price, Between, Bid, Ask, Ticks and Time from pinf.
                priceInfo = new()
                            {
                                Price = pinf.Price,
                                Between = between,
                                Bid = bid,
                                Ask = ask,
                                Ticks = pinf.Ticks,
                                Time = pinf.Time
                            };
                this.AllPrices.Add(pinf.Price, priceInfo);
                this.UpdateMaxLevels(priceInfo);
                return;
            }

            // An existing level sums every field, including Time.
            priceInfo.Ticks += pinf.Ticks;
            priceInfo.Ask += ask;
            priceInfo.Bid += bid;
            priceInfo.Time += pinf.Time;
            priceInfo.Between += between;
            this.UpdateMaxLevels(priceInfo);
        }
    }

    /// <summary>
    /// Re-ranks only the given level against each current max. The &gt;= comparisons give ties to
    /// the level updated most recently, and a zero tick, bid, ask or delta value in the current max
    /// counts as unset.
    /// </summary>
    private void UpdateMaxLevels(PriceInfo level)
    {
        if (level.Time >= this.MaxTimeLevel.Time)
        {
            this.SetMaxTimeLevel(level);
        }

        if (level.Vol >= this.MaxVolLevel.Vol)
        {
            this.SetMaxVolLevel(level);
        }

        if (this.MaxTickLevel.Ticks == 0 || level.Ticks >= this.MaxTickLevel.Ticks)
        {
            this.SetMaxTickLevel(level);
        }

        if (this.MaxBidLevel.Bid == decimal.Zero || level.Bid >= this.MaxBidLevel.Bid)
        {
            this.SetMaxBidLevel(level);
        }

        if (this.MaxAskLevel.Ask == decimal.Zero || level.Ask >= this.MaxAskLevel.Ask)
        {
            this.SetMaxAskLevel(level);
        }

        var maxPosDelta = this.MaxPositiveDeltaLevel.Delta;
        var maxNegDelta = this.MaxNegativeDeltaLevel.Delta;
        var delta = level.Delta;
        // Example: the first level has delta +4, and both maxima are zero, so it becomes both the
        // positive and the negative delta level; a later level with delta -2 fails -2 >= 4 but
        // passes -2 <= 4 and takes the negative slot.
        if (maxPosDelta == decimal.Zero || delta >= maxPosDelta)
        {
            this.SetMaxPositiveDeltaLevel(level);
        }

        if (maxNegDelta == decimal.Zero || delta <= maxNegDelta)
        {
            this.SetMaxNegativeDeltaLevel(level);
        }
    }

    /// <summary>
    /// Объединение свечей, добавление уровней цен и объемов <paramref name="candle"/> в свечу
    /// </summary>
    /// <param name="candle">Свеча для объединения</param>
    /// <param name="minprice">Min уровень цен <paramref name="candle"/>, который нужно учитывать. Остальные игнорить</param>
    /// <param name="maxprice">Max уровень цен <paramref name="candle"/>, который нужно учитывать. Остальные игнорить</param>
    public void AddCandle(Candle candle, int minprice, int maxprice)
    {
        // Merges only the levels of candle whose prices fall inside [minprice, maxprice],
        // inclusive; the candle totals grow by just those levels.
        lock (this.AllPrices.SyncRoot)
        {
            if (!this.isBeginTimeSet)
            {
                this.isBeginTimeSet = true;
                this.BeginTime = candle.BeginTime;
            }

            // AddPriceInfo takes the same lock again, which is allowed because Monitor locks are
            // reentrant.
            foreach (var val in candle.AllPrices.Values)
            {
                if (val.Price <= maxprice && val.Price >= minprice)
                {
                    this.AddPriceInfo(val, true);
                }
            }

            if (candle.LastTime > this.LastTime)
            {
                this.LastTime = candle.LastTime;
            }

            // OI is taken from the merged candle, and LastTime only moves forward.
            this.OI = candle.OI;
            if (candle.MaxOI > this.MaxOI)
            {
                this.MaxOI = candle.MaxOI;
            }

            // There is no zero-as-unset check here, so a MinOI of 0 on this candle stays 0 unless
            // the merged candle's MinOI is negative.
            if (candle.MinOI < this.MinOI)
            {
                this.MinOI = candle.MinOI;
            }
        }
    }

    /// <summary>
    /// Объединяет свечи, добавляя объемы и уровни цен <paramref name="candle"/> в свечу
    /// </summary>
    /// <param name="candle">Свеча, которую нужно объединить</param>
    public void AddCandle(Candle candle)
    {
        // Same as the ranged overload but with no price filter; levels are read from the source
        // map's Cache.
        lock (this.AllPrices.SyncRoot)
        {
            if (!this.isBeginTimeSet)
            {
                this.isBeginTimeSet = true;
                this.BeginTime = candle.BeginTime;
            }

            foreach (var val in candle.AllPrices.Cache)
            {
                {
                    this.AddPriceInfo(val, true);
                }
            }

            if (candle.LastTime > this.LastTime)
            {
                this.LastTime = candle.LastTime;
            }

            this.OI = candle.OI;
            if (candle.MaxOI > this.MaxOI)
            {
                this.MaxOI = candle.MaxOI;
            }

            if (candle.MinOI < this.MinOI)
            {
                this.MinOI = candle.MinOI;
            }
        }
    }

    /// <summary>
    /// Ввставляет свечу, заменяя все значения и уровни цен значениями <paramref name="candle"/>
    /// </summary>
    /// <param name="candle">New values for candle</param>
    public void InsertCandle(Candle candle)
    {
        // Replaces every scalar, then clears and re-adds the levels.
        lock (this.AllPrices.SyncRoot)
        {
            this.isBeginTimeSet = candle.isBeginTimeSet;
            this.BeginTime = candle.BeginTime;
            this.LastTime = candle.LastTime;
            this.Open = candle.Open;
            this.Close = candle.Close;
            this.MaxDelta = candle.MaxDelta;
            this.MinDelta = candle.MinDelta;
            this.OI = candle.OI;
            this.MaxOI = candle.MaxOI;
            this.MinOI = candle.MinOI;
            this.High = candle.High;
            this.Low = candle.Low;
            this.Bid = candle.Bid;
            this.Ask = candle.Ask;
            this.Ticks = candle.Ticks;
            this.Betweens = candle.Betweens;
            // Clearing also resets the max-level references, because they would otherwise point at
            // levels no longer in the map.
            this.ClearPrices();
            foreach (var priceInfo in candle.AllPrices.Cache)
            {
                // Totals were copied above, so the levels are added with calculateCandleParameters
                // false; High and Low were copied first, and re-adding can only widen them.
                this.AddPriceInfo(priceInfo, false);
            }
        }
    }

    /// <summary>Removes all price levels, and the max levels that pointed at them.</summary>
    public void ClearPrices()
    {
        // High, Low, totals and OI are not reset here; only the level map and the max-level
        // references are.
        this.AllPrices.Clear();
        this.SetMaxVolLevel(new PriceInfo());
        this.SetMaxTickLevel(new PriceInfo());
        this.SetMaxBidLevel(new PriceInfo());
        this.SetMaxAskLevel(new PriceInfo());
        this.SetMaxPositiveDeltaLevel(new PriceInfo());
        this.SetMaxNegativeDeltaLevel(new PriceInfo());
        this.SetMaxTimeLevel(new PriceInfo());
    }

    /// <summary>
    /// Вычисляет уровни цен для Value area исходя из объемов
    /// </summary>
    /// <returns>Массив, [0] = верхний уровень цен, [1] = нижний уровень цен</returns>
    public int[] GetValueArea()
    {
        // The cache is keyed on total Volume and the shared percent, so any tick that adds volume
        // or a change to ValueAreaPercent forces a recompute.
        if (Volume == cachedValueAreaVolume && ValueAreaPercent == cachedValueAreaPercent)
        {
            return new[]
                   {
                       cachedValueAreaHigh, cachedValueAreaLow
                   };
        }

        int up = 0, down = 0;
        if (High != 0 && Low != 0)
        {
            // Target volume is the percent of total volume. Example: Volume 100 at 70% gives
            // sumVol 70.
            var per = ValueAreaPercent / 100.0m;
            var essPrice = MaxVolLevel.Price;
            // The area starts as the single max-volume price; if that level alone exceeds sumVol
            // the loop never runs and both bounds equal that price.
            down = up = essPrice;
            var vol = MaxVolLevel.Vol;
            var sumVol = (Volume * per);
            while (vol <= sumVol)
            {
                // Both edges of the candle are reached, so there is nothing left to add.
                if (up >= High && down <= Low)
                {
                    break;
                }

                decimal upVol = 0, lowVol = 0;
                var upLevel = up;
                var downLevel = down;
                int index;
                // Looks at up to three levels past the current upper bound, stopping at High; the
                // loop below does the same under the lower bound, stopping at Low.
                for (index = 0; index <= 2; index++)
                {
                    if (High < upLevel + 1)
                    {
                        break;
                    }

                    upLevel++;
                    var upp = this[upLevel];
                    if (upp != null)
                    {
                        upVol += upp.Vol;
                    }
                }

                for (index = 0; index <= 2; index++)
                {
                    if (Low > downLevel - 1)
                    {
                        break;
                    }

                    downLevel--;
                    var downp = this[downLevel];
                    if (downp != null)
                    {
                        lowVol += downp.Vol;
                    }
                }

                // With no volume on either side, both bounds jump across the empty block (clamped
                // to High and Low) so the search cannot stall.
                if (upVol == lowVol && upVol == decimal.Zero)
                {
                    up = Math.Min(upLevel, High);
                    down = Math.Max(downLevel, Low);
                }
                else if (upVol >= lowVol)
                {
                    up = upLevel;
                    vol += upVol;
                }
                else
                {
                    down = downLevel;
                    vol += lowVol;
                }

                if (vol >= sumVol)
                {
                    break;
                }
            }
        }

        // The result is cached together with the volume and percent it was computed for.
        this.cachedValueAreaHigh = up;
        this.cachedValueAreaLow = down;
        this.cachedValueAreaPercent = ValueAreaPercent;
        this.cachedValueAreaVolume = Volume;
        return new[]
               {
                   up, down
               };
    }


    /// <summary>
    /// <see cref="IEnumerable{PriceInfo}"/> with volumes info grouped by <see cref="PriceInfo.Price"/>
    /// </summary>
    public IEnumerable<PriceVolumeInfo> GetAllPriceLevels()
    {
        // Each level becomes a new PriceVolumeInfo, so the returned list is independent of later
        // changes to the candle.
        var arr = AllPrices;
        var lst = new List<PriceVolumeInfo>();

        foreach (var kp in arr)
        {
            lst.Add(this.ToPriceVolumeInfo(kp.Value, null));
        }

        return lst;
    }


    public IEnumerable<PriceVolumeInfo> GetAllPriceLevels(PriceVolumeInfo cacheItem)
    {
        // This is an iterator method, so the null check and exception run only when enumeration
        // starts, not at the call.
        if (cacheItem == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(849366846));
        }

        var arr = AllPrices;

        foreach (var kp in arr)
        {
            // The same cacheItem object is filled and yielded for every level, so a consumer must
            // copy its values before moving to the next element.
            cacheItem = this.ToPriceVolumeInfo(kp.Value, cacheItem);
            yield return cacheItem;
        }
    }

    private PriceVolumeInfo ToPriceVolumeInfo(PriceInfo level, PriceVolumeInfo info)
    {
        if (info == null)
        {
            info = new();
        }

        info.Ask = level.Ask;
        info.Bid = level.Bid;
        info.Between = level.Between;
        // The level's Time is truncated to int.
        info.Time = (int)level.Time;
        info.Ticks = level.Ticks;
        info.Volume = level.Vol;
        // Converts the integer key to a decimal price. Example: key 4215 with tick size 0.25 gives
        // 1053.75.
        info.Price = (decimal)level.Price * this.tickSize;
        return info;
    }


    /// <summary>
    /// Возвращает <see cref="PriceVolumeInfo"/> на соответствующем <paramref name="price"/> уровне цен
    /// </summary>
    /// <param name="price">Уровень цены, относительно которого нужно вернуть данные</param>
    public PriceVolumeInfo GetPriceVolumeInfo(decimal price)
    {
        // The decimal price is divided by tick size and truncated toward zero. Example: 1053.75 /
        // 0.25 gives key 4215, and 1053.8 also maps to 4215; returns null when no level exists
        // there.
        var cashLevel = this[(int)(price / this.tickSize)];
        return cashLevel == null ? null : this.ToPriceVolumeInfo(cashLevel, null);
    }

    /// <summary>
    /// <see cref="PriceVolumeInfo"/>, на котором расположен <see cref="MaxVolLevel"/>
    /// </summary>
    public PriceVolumeInfo MaxVolumePriceInfo
    {
        get
        {
            var price = this.ToPriceVolumeInfo(this.MaxVolLevel, null);
            return price;
        }
    }

    /// <summary>
    /// <see cref="PriceVolumeInfo"/>, на котором расположен <see cref="MaxTickLevel"/>
    /// </summary>
    public PriceVolumeInfo MaxTickPriceInfo
    {
        get
        {
            var price = this.ToPriceVolumeInfo(this.MaxTickLevel, null);
            return price;
        }
    }

    /// <summary>
    /// <see cref="PriceVolumeInfo"/>, на котором расположен <see cref="MaxAskLevel"/>
    /// </summary>
    public PriceVolumeInfo MaxAskPriceInfo
    {
        get
        {
            var price = this.ToPriceVolumeInfo(this.MaxAskLevel, null);
            return price;
        }
    }

    /// <summary>
    /// <see cref="PriceVolumeInfo"/>, на котором расположен <see cref="MaxBidLevel"/>
    /// </summary>
    public PriceVolumeInfo MaxBidPriceInfo
    {
        get
        {
            var price = this.ToPriceVolumeInfo(this.MaxBidLevel, null);
            return price;
        }
    }

    /// <summary>
    /// Deprecated. Use MaxVolumePriceInfo instead.
    /// <see cref="PriceVolumeInfo"/>, на котором расположен <see cref="MaxVolLevel"/>
    /// </summary>
    [Obsolete]
    public PriceVolumeInfo MaxTimePriceInfo
    {
        get
        {
            var price = this.ToPriceVolumeInfo(this.MaxVolLevel, null);
            return price;
        }
    }

    /// <summary>
    /// <see cref="PriceVolumeInfo"/>, на котором расположен <see cref="MaxPositiveDeltaLevel"/>
    /// </summary>
    public PriceVolumeInfo MaxPositiveDeltaPriceInfo
    {
        get
        {
            var price = this.ToPriceVolumeInfo(this.MaxPositiveDeltaLevel, null);
            return price;
        }
    }

    /// <summary>
    /// <see cref="PriceVolumeInfo"/>, на котором расположен <see cref="MaxNegativeDeltaLevel"/>
    /// </summary>
    public PriceVolumeInfo MaxNegativeDeltaPriceInfo
    {
        get
        {
            var price = this.ToPriceVolumeInfo(this.MaxNegativeDeltaLevel, null);
            return price;
        }
    }

    private int ScalePrice(int price, int scale, bool scaleByLowerValue, bool multiplyByScale)
    {
        // A scale of 0 is treated as 1 before calling PriceExtensions.Scale.
        var actualScale = scale == 0 ? 1 : scale;
        return PriceExtensions.Scale(price, actualScale, scaleByLowerValue, multiplyByScale);
    }

    /// <summary>
    /// Возвращает уровень цен (<see cref="PriceInfo"/>)
    /// по цене
    /// </summary>
    public PriceInfo this[int price]
    {
        get
        {
            // Callers across the class treat a null result as no level at that integer price.
            return this.AllPrices.TryGetValue(price);
        }
    }
}
