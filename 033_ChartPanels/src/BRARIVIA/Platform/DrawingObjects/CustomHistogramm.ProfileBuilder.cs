using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using static SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Core.Models;
using Utils.Common.Collections;
using DrawingColor = System.Drawing.Color;
using MediaColor = System.Windows.Media.Color;

namespace BRARIVIA.Platform.DrawingObjects;

public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement, IExternalChartElement, ICustomTypeDescriptor
{
    #region Nested types

    [Serializable]
    private sealed class PredicateCache
    {
        public static Func<ProfileLevel, bool> PrimaryTpoFilter;
        public static Func<PropertyDescriptor, bool> PropertyFilter;
        public static Func<PropertyDescriptor, bool> SecondaryPropertyFilter;
        public static Func<ProfileLevel, bool> BoundaryFilterA;
        public static Func<ProfileLevel, bool> BoundaryFilterB;
        public static Func<ProfileLevel, bool> BoundaryFilterC;
        public static Func<ProfileLevel, bool> BoundaryFilterD;
        public static Func<ProfileLevel, bool> BoundaryFilterE;
        public static Func<KeyValuePair<int, ProfileBuilder.ProfileLevel>, int> LevelKeySelector;
        public static Func<PriceInfo, int> PriceSelector;
        public static Predicate<ProfileLevel> SinglePrintPredicate;
        public static readonly PredicateCache Instance = new PredicateCache();

        internal bool MatchesBoundaryCheck(ProfileLevel level)
            => level.GetHighlighted() && level.GetSelected() && !level.GetFlagged();

        internal bool IsPropertyVisible(PropertyDescriptor descriptor)
        {
            var name = descriptor.Name;
            return name == EmbeddedStringLoader.Lookup(1805325296)
                || name == EmbeddedStringLoader.Lookup(1805325254)
                || name == EmbeddedStringLoader.Lookup(1805325269)
                || name == EmbeddedStringLoader.Lookup(1805325239)
                || name == EmbeddedStringLoader.Lookup(1805325196)
                || name == EmbeddedStringLoader.Lookup(1805323368)
                || name == EmbeddedStringLoader.Lookup(1805323328)
                || name == EmbeddedStringLoader.Lookup(1805323353)
                || name == EmbeddedStringLoader.Lookup(1805323320);
        }

        internal bool IsSecondaryPropertyVisible(PropertyDescriptor descriptor)
        {
            var name = descriptor.Name;
            return name == EmbeddedStringLoader.Lookup(1805323273)
                || name == EmbeddedStringLoader.Lookup(1805323295)
                || name == EmbeddedStringLoader.Lookup(1805323505)
                || name == EmbeddedStringLoader.Lookup(1805323461)
                || name == EmbeddedStringLoader.Lookup(1805323487)
                || name == EmbeddedStringLoader.Lookup(1805323441);
        }

        internal bool MatchesLowerRange(ProfileLevel level)
            => level.GetSelected() && !level.GetHighlighted();

        internal bool MatchesUpperRange(ProfileLevel level)
            => level.GetSelected() && !level.GetHighlighted();

        internal bool MatchesMidRange(ProfileLevel level)
            => level.GetSelected() && !level.GetHighlighted();

        internal bool MatchesOuterRange(ProfileLevel level)
            => level.GetSelected() && !level.GetHighlighted();

        internal bool IsSinglePrintType(ProfileLevel level)
            => level.GetLevelType() == ProfileLevel.Types.SinglePrint;

        internal int GetLevelKey(KeyValuePair<int, ProfileBuilder.ProfileLevel> pair)
            => pair.Key;

        internal int GetPriceValue(PriceInfo info)
            => info.Price;

        internal bool IsSinglePrintFlag(ProfileLevel level)
            => level.GetLevelType() == ProfileLevel.Types.SinglePrint;
    }

    private sealed class StringFilterHandler
    {
        public CustomHistogramm Owner;
        public FilterString Filter;

        internal void ApplyStringFilter(string name)
        {
            Owner.labelPrefix = Filter.Value ?? string.Empty;
            Owner.SetRedrawRequired(true);
            Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323684));
        }
    }

    private sealed class ColorFilterHandler
    {
        public CustomHistogramm Owner;
        public FilterColor ColorFilter2;

        internal void ApplyColorFilter(string name)
        {
            Owner.initialBalanceColor = ColorFilter2.Value.To();
            Owner.SetRedrawRequired(true);
            Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805324231));
        }
    }

    private sealed class BorderColorFilterHandler
    {
        public CustomHistogramm Owner;
        public FilterColor ColorFilter3;

        internal void ApplyBorderColorFilter(string name)
        {
            Owner.extendColor = ColorFilter3.Value.To();
            Owner.SetRedrawRequired(true);
            Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805324011));
        }
    }

    private sealed partial class ProfileBuilder
    {
        #region Fields

        private int poc = 2;
        private int levelStep = 1;
        private ValueAreaVisualModes valueAreaMode;
        private readonly int digits = Candle.ValueAreaPercent;
        private int maxTpoCount;
        private int minLevel;
        private int maxLevel;
        private int maxVolume;
        private int openValue;
        private int high;
        private int lastLevel;
        private int close;
        private int minPrice;
        private int cumulativeCount;
        private int tickCount;
        private TPOColorModes colorMode;
        private DateTime candleTime;
        private string profileName = EmbeddedStringLoader.Lookup(1805322451);
        private int levelCount = 1;
        private int periodMinutes = 30;
        private int scaleValue = 1;
        private DrawingColor backColor = DrawingColor.Gray;
        private int lineWidth;

        public readonly object SyncRoot = new();
        public readonly Dictionary<int, ProfileLevel> Levels = new();

        public ColorsList Colors2 = new()
        {
            MediaColor.FromRgb(255, 1, 0),
            MediaColor.FromRgb(254, 22, 0),
            MediaColor.FromRgb(254, 43, 0),
            MediaColor.FromRgb(254, 65, 1),
            MediaColor.FromRgb(254, 85, 0),
            MediaColor.FromRgb(254, 106, 0),
            MediaColor.FromRgb(254, 126, 0),
            MediaColor.FromRgb(254, 148, 0),
            MediaColor.FromRgb(254, 169, 0),
            MediaColor.FromRgb(253, 190, 0),
            MediaColor.FromRgb(252, 205, 1),
            MediaColor.FromRgb(247, 209, 0),
            MediaColor.FromRgb(244, 215, 1),
            MediaColor.FromRgb(239, 221, 0),
            MediaColor.FromRgb(238, 226, 0),
            MediaColor.FromRgb(233, 231, 0),
            MediaColor.FromRgb(223, 238, 1),
            MediaColor.FromRgb(224, 242, 0),
            MediaColor.FromRgb(255, 247, 0),
            MediaColor.FromRgb(217, 252, 0),
            MediaColor.FromRgb(208, 254, 5),
            MediaColor.FromRgb(196, 254, 11),
            MediaColor.FromRgb(185, 254, 16),
            MediaColor.FromRgb(173, 254, 25),
            MediaColor.FromRgb(162, 254, 31),
            MediaColor.FromRgb(150, 254, 35),
            MediaColor.FromRgb(140, 254, 44),
            MediaColor.FromRgb(129, 254, 49),
            MediaColor.FromRgb(117, 253, 55),
            MediaColor.FromRgb(105, 254, 64),
            MediaColor.FromRgb(94, 250, 78),
            MediaColor.FromRgb(83, 246, 91),
            MediaColor.FromRgb(72, 244, 108),
            MediaColor.FromRgb(59, 241, 122),
            MediaColor.FromRgb(49, 238, 135),
            MediaColor.FromRgb(38, 234, 150),
            MediaColor.FromRgb(26, 231, 164),
            MediaColor.FromRgb(16, 228, 178),
            MediaColor.FromRgb(4, 225, 192)
        };

        private Exchange exchange;
        private ProfileBlock currentBlock = new(string.Empty, DrawingColor.AliceBlue, 1);
        private int blockIndex = -1;
        private int colorIndex = -1;
        private int lastBlockIndex = -1;
        private DateTime lastBarTime;
        private string blockName = string.Empty;
        private DrawingColor blockColor = DrawingColor.DarkSalmon;
        private bool isFirstBlock = true;
        private readonly HashSet<int> processedLevels = new();
        private int lastPriceLevel;
        private bool needsOpenMarker = true;

        #endregion

        #region Properties


        #endregion

        public ProfileBuilder(Exchange exchange)
        {
            this.exchange = exchange;
        }

        /// <summary>
        /// Adds one price range to the profile while holding SyncRoot. It first lets
        /// CheckNewSession open a new period if needed, then walks every price from low to high in
        /// steps of Scale and gives each price at most one ProfileBlock per period. After that it
        /// widens the tracked extremes and, on a final update that added a block, recomputes the
        /// value area.
        /// </summary>
        public void AddPriceRange(DateTime collecting, int high, int low, int open, int close, bool applyScale, bool isFinalUpdate)
        {
            lock (SyncRoot)
            {
                SetCandleTime(collecting);
                // This has to run before the loop, because it clears processedLevels for a new
                // period; otherwise the new period's prices would count as repeats and get no
                // block.
                CheckNewSession(collecting);

                // AddPrice passes false here because it has already scaled its price and the
                // previous price, so values are never scaled twice.
                if (applyScale)
                {
                    low = ScalePrice(low, false);
                    high = ScalePrice(high, false);
                    open = ScalePrice(open, false);
                    close = ScalePrice(close, false);
                }

                var isNewLevel = false;

                // The extremes below change only while the period counter from GetPocVolume lies
                // in the range starting at GetVah() and below GetPoc() + GetVah(). For example,
                // with GetVah 3 and GetPoc 2, only periods 3 and 4 update them.
                if (GetPocVolume() >= GetVah()
                    && GetPocVolume() < GetPoc() + GetVah())
                {
                    SetMaxPrice(Math.Max(GetMaxPrice(), high));

                    // A zero value is treated as unset, so the first low is always taken.
                    if (low < GetTickCount() || GetTickCount() == 0)
                    {
                        SetTickCount(low);
                    }
                }

                // Scale must be positive for this loop to end. If high is below low, the loop adds
                // nothing.
                for (var price = low; price <= high; price += Scale)
                {
                    // HashSet.Add returns false for a price already filled in this period; such a
                    // price only re-points the current block when it is the close.
                    if (processedLevels.Add(price))
                    {
                        var levelItem = Levels.GetOrAdd(price, _ => new ProfileLevel());
                        // isFirstBlock is reset only by Reset, not by a new period, so the special
                        // open block appears once per profile, at the first level that matches
                        // open.
                        if (isFirstBlock && price == open)
                        {
                            Open = open;
                            isFirstBlock = false;
                            var priceInfo = new ProfileBlock(EmbeddedStringLoader.Lookup(1805322377), GetColor(), GetPocVolume())
                            {
                                IsOpen = true
                            };
                            if (price == close)
                            {
                                SetCurrentBlock(priceInfo, price);
                            }
                            levelItem.AddBar(priceInfo);
                        }
                        else
                        {
                            var priceInfo = new ProfileBlock(blockName, blockColor, GetPocVolume());
                            // needsOpenMarker is restored by CheckNewSession, so in each later
                            // period the first block at the open price is marked selected.
                            if (needsOpenMarker && price == open)
                            {
                                needsOpenMarker = false;
                                priceInfo.SetSelected(true);
                            }
                            levelItem.AddBar(priceInfo);
                            if (price == close)
                            {
                                SetCurrentBlock(priceInfo, price);
                            }
                        }

                        isNewLevel = true;

                        // The value read with GetMinPrice works as a running block count: every
                        // new block adds one, and ComputeValueArea later takes a percentage of it.
                        var count = GetMinPrice();
                        SetMinPrice(count + 1);
                        var levelCounter = levelItem.Count;

                        // The lowest price that holds more than one block is kept through
                        // SetRowHeight, where 0 means unset.
                        if (levelCounter > 1)
                        {
                            if (GetRowHeight() == 0 || price < GetRowHeight())
                            {
                                SetRowHeight(price);
                            }
                        }

                        // GetLevelCount ends up as the largest number of blocks at any single
                        // price; ComputeValueArea starts its total from it.
                        SetLevelCount(Math.Max(GetLevelCount(), levelCounter));
                    }
                    else if (price == close)
                    {
                        // A repeated price that equals the close makes the newest block at that
                        // level current again.
                        if (Levels.TryGetValue(price, out var item))
                        {
                            var info = item.GetLastBar();
                            if (info != null)
                            {
                                SetCurrentBlock(info, price);
                            }
                        }
                    }
                }

                // GetLow keeps the largest high seen and GetClose keeps the smallest low, with 0
                // meaning unset. For ranges 100–105 and then 98–103, they end as 105 and 98, and
                // ComputeValueArea uses them as its upper and lower search bounds.
                if (high > GetLow())
                {
                    SetLow(high);
                }

                if (low < GetClose() || GetClose() == 0)
                {
                    SetClose(low);
                }

                // The value area is recomputed only when a final update actually added a block.
                if (isNewLevel && isFinalUpdate)
                {
                    ComputeValueArea();
                }
            }
        }

        /// <summary>
        /// Adds one tick. Monitor locks are re-entrant, so calling AddPriceRange while already
        /// holding SyncRoot does not block. A price already filled in this period only moves the
        /// current block. Otherwise the gap from the previous tick is filled as one range whose
        /// open is the previous price and whose close is the new one.
        /// </summary>
        public void AddPrice(DateTime dateTime, int price)
        {
            lock (SyncRoot)
            {
                CheckNewSession(dateTime);
                price = ScalePrice(price, false);

                if (processedLevels.Contains(price))
                {
                    var lastBar = Levels.GetOrAdd(price, DelegateCache.Instance.CreateAltLevel).GetLastBar();

                    if (lastBar != null)
                    {
                        SetCurrentBlock(lastBar, price);
                    }
                }
                else if (lastPriceLevel > 0 && price > lastPriceLevel)
                {
                    // For example, with a previous price of 100, a new price of 103 and Scale 1,
                    // prices 100 to 103 are walked. Price 100 is already filled and gets no new
                    // block, 101 to 103 get blocks, and 103 becomes the current block.
                    AddPriceRange(dateTime, price, lastPriceLevel, lastPriceLevel, price, false, true);
                }
                else if (lastPriceLevel > 0 && price < lastPriceLevel)
                {
                    AddPriceRange(dateTime, lastPriceLevel, price, lastPriceLevel, price, false, true);
                }
                else
                {
                    // With no previous tick, which includes right after a new period reset
                    // lastPriceLevel to 0, the price is added as a single level.
                    AddPriceRange(dateTime, price, price, price, price, false, true);
                }

                // The price is recorded even when it was a repeat, so the next gap is measured
                // from here.
                lastPriceLevel = price;
            }
        }

        /// <summary>
        /// Returns all accumulated profile state to its starting values while keeping the exchange,
        /// the palette and the period settings. The next call therefore starts a new first period
        /// and produces a new open block.
        /// </summary>
        public void Reset()
        {
            lock (SyncRoot)
            {
                lastBlockIndex = -1;
                needsOpenMarker = true;
                Levels.Clear();
                SetMinPrice(0);
                processedLevels.Clear();
                lastPriceLevel = 0;
                SetMaxPrice(0);
                SetTickCount(0);
                SetRowHeight(0);
                lastBarTime = default;
                SetLevelCount(1);
                blockIndex = -1;
                colorIndex = -1;
                SetPocVolume(0);
                isFirstBlock = true;
                currentBlock = new ProfileBlock(string.Empty, DrawingColor.AliceBlue, 1);
                SetCandleTime(default);
                SetHigh(0);
                Open = 0;
                SetClose(0);
                SetLow(0);
            }
        }

        /// <summary>
        /// Finds the point of control and, unless the mode is Simple, widens a band around it until
        /// it holds the required share of blocks. The finished band is stored as its top and bottom
        /// prices.
        /// </summary>
        public void ComputeValueArea()
        {
            lock (SyncRoot)
            {
                var valueAreaByVolumes = Levels.Where(MatchesLevelCount).Select(CreatePriceVolume).ToList();

                if (valueAreaByVolumes.Count > 1)
                {
                    // The anchor is the integer midpoint of the smallest low and the largest high;
                    // for 98 and 105 it is 101.
                    var comparer = new PriceLevelComparer
                    {
                        anchorPrice = (GetClose() + GetLow()) / 2
                    };

                    // The smallest distance becomes the threshold, and RemoveAll then drops the
                    // candidates that IsBeyondThreshold rejects. The remaining list is sorted by
                    // price and its first entry is used.
                    comparer.threshold = valueAreaByVolumes.Min(comparer.GetPriceDistance);

                    valueAreaByVolumes.RemoveAll(comparer.IsBeyondThreshold);
                    valueAreaByVolumes = valueAreaByVolumes.OrderBy(DelegateCache.Instance.SelectPrice).ToList();
                }

                if (!valueAreaByVolumes.Any())
                    return;

                SetValueAreaVolume(valueAreaByVolumes[0].Price);

                if (GetValueAreaMode() == ValueAreaVisualModes.Simple)
                    return;

                // The total starts from the largest block count at any single price.
                var accumulated = GetLevelCount();
                // The target is a percentage of the block count, with the multiply done before the
                // divide so integer division loses less. For example, 200 blocks at 70 gives 140.
                var valueAreaVolumes = GetMinPrice() * GetDigits() / 100;

                var topLine = GetValueAreaVolume();
                var bottomLine = GetValueAreaVolume();

                while (accumulated < valueAreaVolumes)
                {
                    var hasTop = false;
                    var top = topLine;
                    var topVolume = 0;

                    // The scan climbs in Scale steps, skipping prices that have no level, and
                    // stops at the first level it finds or once it passes the upper bound.
                    while ((top += Scale) <= GetLow())
                    {
                        if (Levels.TryGetValue(top, out var topLevel))
                        {
                            topVolume = topLevel.Count;
                            hasTop = true;
                            break;
                        }
                    }

                    var hasBottom = false;
                    var bottom = bottomLine;
                    var bottomVolume = 0;

                    // The same scan runs downward toward the lower bound.
                    while ((bottom -= Scale) >= GetClose())
                    {
                        if (Levels.TryGetValue(bottom, out var bottomLevel))
                        {
                            bottomVolume = bottomLevel.Count;
                            hasBottom = true;
                            break;
                        }
                    }

                    // A side that finds nothing has already scanned past its bound, so this
                    // condition means neither side found a level. Breaking here stops the outer
                    // loop from spinning with no progress when the target cannot be reached.
                    if (top > GetLow() && bottom < GetClose()) break;

                    if (hasTop && !hasBottom)
                    {
                        accumulated += topVolume;
                        topLine = top;
                    }
                    else if (!hasTop && hasBottom)
                    {
                        accumulated += bottomVolume;
                        bottomLine = bottom;
                    }
                    else if (hasTop && hasBottom)
                    {
                        // On equal counts both sides are taken; otherwise only the larger side
                        // moves. For example, a top count of 5 against a bottom count of 3 adds 5
                        // and moves only topLine.
                        if (topVolume == bottomVolume)
                        {
                            accumulated += topVolume + bottomVolume;
                            bottomLine = bottom;
                            topLine = top;
                        }
                        else if (topVolume > bottomVolume)
                        {
                            accumulated += topVolume;
                            topLine = top;
                        }
                        else
                        {
                            accumulated += bottomVolume;
                            bottomLine = bottom;
                        }
                    }
                }

                // The band's upper price goes to SetTotalVolume and its lower price to
                // SetMaxVolume.
                SetTotalVolume(topLine);
                SetMaxVolume(bottomLine);
            }
        }

        /// <summary>
        /// Replaces the exchange without taking SyncRoot.
        /// </summary>
        public void SetExchange(Exchange exchange)
        {
            this.exchange = exchange;
        }

        /// <summary>
        /// On a new period, only the per-period bookkeeping is cleared; Levels is kept, so the
        /// profile builds up across periods.
        /// </summary>
        private void CheckNewSession(DateTime collecting)
        {
            if (TryStartNewPeriod(collecting))
            {
                processedLevels.Clear();
                lastPriceLevel = 0;
                needsOpenMarker = true;
            }
        }

        /// <summary>
        /// A time after lastBarTime starts a new period, and earlier or out-of-order times stay in
        /// the current one. For example, if RoundToCandleOpen returns 10:00 and the period is 30
        /// minutes, lastBarTime becomes 10:29:59.999.
        /// </summary>
        private bool TryStartNewPeriod(DateTime collecting)
        {
            if (collecting > lastBarTime)
            {
                var triggerDateToDaily = RoundToCandleOpen(collecting);
                var time = triggerDateToDaily.AddMinutes(GetPeriodMinutes());
                lastBarTime = time.AddMilliseconds(-1);

                // The block name cycles through the characters of GetSourceName(), which needs at
                // least one character or the indexing throws. With 26 characters, the 27th period
                // uses index 0 again.
                blockIndex++;
                // GetPocVolume works as a period counter that rises by one on each new period;
                // SetCurrentBlock compares it with lastBlockIndex.
                var rp = GetPocVolume();
                SetPocVolume(rp + 1);

                // Outside EachDifferent mode the colour advances only once, on the first period, and
                // then stays fixed. It wraps to 0 after the last entry of Colors2.
                if (GetColorMode() == TPOColorModes.EachDifferent || colorIndex < 0)
                {
                    colorIndex++;
                    if (colorIndex >= Colors2.Count)
                        colorIndex = 0;
                }

                if (blockIndex >= GetSourceName().Length)
                    blockIndex = 0;

                blockName = GetSourceName()[blockIndex].ToString();
                blockColor = Colors2[colorIndex].To();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Hands the current-block marks over to info and records its price through SetHigh.
        /// Visibility always moves to the new block. Highlighting is removed from the previous
        /// block only when both belong to the same period, so the last current block of each
        /// earlier period keeps its highlight.
        /// </summary>
        private void SetCurrentBlock(ProfileBlock info, int price)
        {
            if (GetPocVolume() == lastBlockIndex)
                currentBlock.SetHighlighted(false);

            lastBlockIndex = GetPocVolume();
            info.SetHighlighted(true);
            currentBlock.SetVisible(false);
            info.SetVisible(true);
            SetHigh(price);
            currentBlock = info;
        }
    }

    #endregion
}
