/*
 * Holds the nested helper types of CustomHistogramm that carry profile state between building,
 * settings and drawing. ProfileBuilder exposes its fields through get/set pairs and keeps, per
 * price, a level that collects bars under a lock; PriceNode and PriceLevelComparer turn those
 * levels into price/volume pairs and measure them against an anchor price. Most setting handlers
 * share one pattern: copy a filter value into an owner field, flag a redraw, then raise a property
 * change. LabelRenderer and ChartContext are filled in by the caller before use and read owner
 * fields when drawing labels or testing prices against a visible range.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using static SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using PriceInfo = OBVENO.Types.PriceInfo;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

namespace BRARIVIA.Platform.DrawingObjects;

public sealed partial class CustomHistogramm
{
    #region ProfileBuilder

    private sealed partial class ProfileBuilder
    {
        /// <summary>
        /// Converts the period length in minutes to a TimeSpan and lets CandleExtensions place the
        /// time at the open of its candle on this builder's exchange.
        /// </summary>
        private DateTime RoundToCandleOpen(DateTime d) => CandleExtensions.GetCandleOpenTime(exchange, d, TimeSpan.FromMinutes(GetPeriodMinutes()));

        private int ScalePrice(int d, bool isUp)
        {
            // The direction flag and the builder's Scale go straight to PriceExtensions.Scale,
            // together with a fixed true argument.
            return PriceExtensions.Scale(d, Scale, isUp, true);
        }

        public int GetPoc() => poc;

        public void SetPoc(int value) => poc = value;

        /// <summary>
        /// GetVah and SetVah both use the levelStep field, so anything else that writes levelStep
        /// changes what GetVah returns.
        /// </summary>
        public int GetVah() => levelStep;

        public void SetVah(int value) => levelStep = value;

        public ValueAreaVisualModes GetValueAreaMode() => valueAreaMode;

        public void SetValueAreaMode(ValueAreaVisualModes value) => valueAreaMode = value;

        public int GetDigits() => digits;

        /// <summary>
        /// As with several accessors here, the name differs from the backing field: POC volume is
        /// kept in maxTpoCount, value-area volume in minLevel, total volume in maxLevel, low in
        /// lastLevel, max price in cumulativeCount and row height in lineWidth.
        /// </summary>
        public int GetPocVolume() => maxTpoCount;

        public void SetPocVolume(int value) => maxTpoCount = value;

        public int GetValueAreaVolume() => minLevel;

        public void SetValueAreaVolume(int value) => minLevel = value;

        public int GetTotalVolume() => maxLevel;

        public void SetTotalVolume(int value) => maxLevel = value;

        public int GetMaxVolume() => maxVolume;

        public void SetMaxVolume(int value) => maxVolume = value;

        public int Open
        {
            get => openValue;
            set => openValue = value;
        }

        public int GetHigh() => high;

        public void SetHigh(int value) => high = value;

        public int GetLow() => lastLevel;

        public void SetLow(int value) => lastLevel = value;

        public int GetClose() => close;

        public void SetClose(int value) => close = value;

        public int GetMinPrice() => minPrice;

        public void SetMinPrice(int value) => minPrice = value;

        public int GetMaxPrice() => cumulativeCount;

        public void SetMaxPrice(int value) => cumulativeCount = value;

        public int GetTickCount() => tickCount;

        public void SetTickCount(int value) => tickCount = value;

        public TPOColorModes GetColorMode() => colorMode;

        public void SetColorMode(TPOColorModes value) => colorMode = value;

        public DateTime GetCandleTime() => candleTime;

        /// <summary>
        /// Private, so only the builder itself can change the candle time; outside code can only
        /// read it.
        /// </summary>
        private void SetCandleTime(DateTime value) => candleTime = value;

        public string GetSourceName() => profileName;

        public void SetSourceName(string value) => profileName = value;

        public int GetLevelCount() => levelCount;

        public void SetLevelCount(int value) => levelCount = value;

        public int GetPeriodMinutes() => periodMinutes;

        public void SetPeriodMinutes(int value) => periodMinutes = value;

        public int Scale
        {
            get => scaleValue;
            set => scaleValue = value;
        }

        public Color GetColor() => backColor;

        public void SetColor(Color value) => backColor = value;

        public int GetRowHeight() => lineWidth;

        /// <summary>
        /// Private for the same reason: other code reads the row height but cannot set it.
        /// </summary>
        private void SetRowHeight(int value) => lineWidth = value;

        /// <summary>
        /// True when a level's bar count equals the builder's levelCount; with levelCount 3, a
        /// level holding 3 bars matches and one holding 2 does not.
        /// </summary>
        private bool MatchesLevelCount(KeyValuePair<int, ProfileLevel> pair)
        {
            return pair.Value.Count == GetLevelCount();
        }

        /// <summary>
        /// Volume comes from the builder-wide GetLevelCount() and not from the pair's own Count, so
        /// every node built by one builder carries the same volume.
        /// </summary>
        private PriceNode CreatePriceVolume(KeyValuePair<int, ProfileLevel> pair)
        {
            return new PriceNode
            {
                Price = pair.Key,
                Volume = GetLevelCount(),
            };
        }

        /// <summary>
        /// Measures nodes against anchorPrice. With anchor 100 and threshold 5, a node at 107 has
        /// distance 7 and is beyond; a node at 105 has distance 5 and is not, because the test is
        /// strictly greater.
        /// </summary>
        internal sealed class PriceLevelComparer
        {
            public int anchorPrice;

            public int threshold;

            internal int GetPriceDistance(PriceNode node) => Math.Abs(node.Price - anchorPrice);

            internal bool IsBeyondThreshold(PriceNode node) => Math.Abs(node.Price - anchorPrice) > threshold;
        }

        /// <summary>
        /// One bucket per price in the builder: it keeps the bars that touched that price, how many
        /// were added and which came last.
        /// </summary>
        internal sealed class ProfileLevel
        {
            private int count;

            private ProfileBlock lastBar;

            private bool isVisible;

            private bool isHighlighted;

            private CustomHistogramm.ProfileLevel stats;

            private readonly List<ProfileBlock> bars = new();

            /// <summary>
            /// Public so code that walks the list from GetBars can lock the same object that AddBar
            /// uses; GetBars returns the field itself, so unlocked readers can see the list while
            /// it is being changed.
            /// </summary>
            public object SyncRoot = new();

            public int Count
            {
                get => count;
                private set => count = value;
            }

            public ProfileBlock GetLastBar() => lastBar;

            public void SetLastBar(ProfileBlock value) => lastBar = value;

            public List<ProfileBlock> GetBars() => bars;

            public bool GetVisible() => isVisible;

            public void SetVisible(bool value) => isVisible = value;

            public bool GetHighlighted() => isHighlighted;

            public void SetHighlighted(bool value) => isHighlighted = value;

            public CustomHistogramm.ProfileLevel GetStats() => stats;

            public void SetStats(CustomHistogramm.ProfileLevel value) => stats = value;

            /// <summary>
            /// Count has a private setter and changes only here, so it counts AddBar calls; the
            /// list, count and last bar are updated under one lock so a locked reader sees all
            /// three agree.
            /// </summary>
            public void AddBar(ProfileBlock bar)
            {
                var lockTaken = false;
                try
                {
                    // The ref lockTaken overload lets the finally block release the monitor only
                    // if it was actually acquired.
                    Monitor.Enter(SyncRoot, ref lockTaken);

                    GetBars().Add(bar);
                    Count++;
                    SetLastBar(bar);
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(SyncRoot);
                }
            }
        }

        /// <summary>
        /// The instance methods match the signatures of the static delegate fields. Both factory
        /// methods ignore the key and return a new empty level.
        /// </summary>
        internal sealed class DelegateCache
        {
            public static Func<int, ProfileLevel> LevelFactory;

            public static Func<int, ProfileLevel> AltLevelFactory;

            public static Func<PriceNode, int> PriceSelector;

            public static readonly DelegateCache Instance = new();

            internal ProfileLevel CreateLevel(int key) => new ProfileLevel();

            internal ProfileLevel CreateAltLevel(int key) => new ProfileLevel();

            internal int SelectPrice(PriceNode node) => node.Price;
        }

        /// <summary>
        /// A price paired with a volume, plus a flag that marks the node as the point of control.
        /// </summary>
        internal sealed class PriceNode
        {
            private int price;

            private int volume;

            private bool isPoc;

            public int Price
            {
                get => price;
                set => price = value;
            }

            public int Volume
            {
                get => volume;
                set => volume = value;
            }

            public bool IsPoc() => isPoc;

            public void SetIsPoc(bool value) => isPoc = value;
        }
    }

    #endregion

    #region Setting handlers

    /// <summary>
    /// Copies the filter's bool into isInitialized, marks the owner for redraw and raises a
    /// property change with a looked-up name; the other handlers follow this pattern, except
    /// CandleIntSettingHandler.
    /// </summary>
    private sealed class BoolSettingHandler
    {
        public CustomHistogramm owner;

        public FilterBool filter;

        internal void ApplyValue(string propertyName)
        {
            owner.isInitialized = filter.Value;
            owner.SetRedrawRequired(true);
            owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323570));
        }
    }

    private sealed class TextSettingHandler
    {
        public CustomHistogramm owner;

        public FilterString filter;

        internal void ApplyValue(string propertyName)
        {
            // A null filter value is stored as an empty string, which LabelRenderer treats as
            // blank and so draws no low-side label.
            owner.extendLowText = filter.Value ?? string.Empty;
            owner.SetRedrawRequired(true);
            owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323965));
        }
    }

    private sealed class BorderColorUpdater
    {
        public CustomHistogramm owner;

        public FilterColor filter;

        internal void ApplyValue(string propertyName)
        {
            // The filter color goes through To() before it is stored in the System.Drawing.Color
            // field.
            owner.borderColor = filter.Value.To();
            owner.SetRedrawRequired(true);
            owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805324191));
        }
    }

    #endregion

    #region LabelRenderer

    /// <summary>
    /// The caller fills in the positions and the render context before calling DrawLabels. A Y
    /// value of 0 means there is no label, so a label at pixel row 0 is never drawn.
    /// </summary>
    private sealed class LabelRenderer
    {
        public CustomHistogramm owner;

        public int pocLabelY;

        public RenderContext renderContext;

        public int labelX;

        public int vahLabelY;

        public int vahLabelX;

        public int valLabelY;

        public int valLabelX;

        internal void DrawLabels()
        {
            // The POC label needs ShowTPOPoc on, level 3 not selected and a position set. Its text
            // must also not be blank, and the fill color must not be fully transparent, since an
            // alpha of 0 would draw nothing.
            if (owner.ShowTPOPoc && !owner.GetLevel3().GetSelected() && pocLabelY != 0)
            {
                if (!string.IsNullOrWhiteSpace(owner.pocText) && owner.areaFillColor.A != 0)
                    renderContext.DrawString(owner.pocText, owner.GetChartParameters().Settings.Axisfont, owner.areaFillColor, labelX, pocLabelY);
            }

            // Both value-area labels share these conditions: the mode is not Hide, level 4 is not
            // selected and the accent color has nonzero alpha. Each one then also needs its own
            // non-blank text and nonzero Y.
            if (owner.ValueAreaVisualMode != ValueAreaVisualModes.Hide && !owner.GetLevel4().GetSelected() && owner.accentColor.A != 0)
            {
                if (!string.IsNullOrWhiteSpace(owner.extendHighText) && vahLabelY != 0)
                    renderContext.DrawString(owner.extendHighText, owner.GetChartParameters().Settings.Axisfont, owner.accentColor, vahLabelX, vahLabelY);

                if (!string.IsNullOrWhiteSpace(owner.extendLowText) && valLabelY != 0)
                    renderContext.DrawString(owner.extendLowText, owner.GetChartParameters().Settings.Axisfont, owner.accentColor, valLabelX, valLabelY);
            }
        }
    }

    #endregion

    #region LevelLabel

    /// <summary>
    /// Plain data holder for a label's bounds, text, format, font and color.
    /// </summary>
    private sealed class LevelLabel
    {
        private Rectangle bounds;

        private string content;

        private RenderStringFormat stringFormat;

        private RenderFont font;

        private Color labelColor;

        public Rectangle Rectangle
        {
            get => bounds;
            set => bounds = value;
        }

        public string Text
        {
            get => content;
            set => content = value;
        }

        public RenderStringFormat GetStringFormat() => stringFormat;

        public void SetStringFormat(RenderStringFormat value) => stringFormat = value;

        public RenderFont Font
        {
            get => font;
            set => font = value;
        }

        public Color Color
        {
            get => labelColor;
            set => labelColor = value;
        }
    }

    #endregion

    #region Color setting handlers

    private sealed class SecondColorSettingHandler
    {
        public CustomHistogramm owner;

        public FilterColor filter;

        internal void ApplyValue(string propertyName)
        {
            owner.singlePrintColor = filter.Value.To();
            owner.SetRedrawRequired(true);
            owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805324158));
        }
    }

    private sealed class ThirdColorSettingHandler
    {
        public CustomHistogramm owner;

        public FilterColor filter;

        internal void ApplyValue(string propertyName)
        {
            owner.highlightFillColor = filter.Value.To();
            owner.SetRedrawRequired(true);
            owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323722));
        }
    }

    #endregion

    #region ProfileLevel

    /// <summary>
    /// Marks one key level of the histogram, either by type or as a single print at a given price;
    /// the type and price are readonly and fixed at construction.
    /// </summary>
    private sealed class ProfileLevel
    {
        public enum Types
        {
            ProfilePoc,
            ProfileVAH,
            ProfileVAL,
            TPOPOC,
            TPOVAH,
            TPOVAL,
            SinglePrint
        }

        private bool isHighlighted;
        private int volume;
        private bool isSelected;
        private bool isFlagged;
        private readonly Types levelType;
        private readonly int price;
        private int profileVolume;

        /// <summary>
        /// Levels built from a type keep Price at 0.
        /// </summary>
        public ProfileLevel(Types type)
        {
            levelType = type;
        }

        /// <summary>
        /// A price always creates a SinglePrint level, so new ProfileLevel(12345) is a single print
        /// at 12345.
        /// </summary>
        public ProfileLevel(int price)
        {
            levelType = Types.SinglePrint;
            this.price = price;
        }

        public bool GetHighlighted() => isHighlighted;

        public void SetHighlighted(bool value) => isHighlighted = value;

        public int GetVolume() => volume;

        public void SetVolume(int value) => volume = value;

        public bool GetSelected() => isSelected;

        public void SetSelected(bool value) => isSelected = value;

        public bool GetFlagged() => isFlagged;

        public void SetFlagged(bool value) => isFlagged = value;

        public Types GetLevelType() => levelType;

        /// <summary>
        /// The volume and TPO points of control, the lines that run on to a finishing bar.
        /// </summary>
        public bool IsPocType() => levelType is Types.ProfilePoc or Types.TPOPOC;

        public int Price => price;

        public int GetProfileVolume() => profileVolume;

        public void SetProfileVolume(int value) => profileVolume = value;
    }

    #endregion

    #region Int setting handlers

    private sealed class BorderWidthUpdater
    {
        public CustomHistogramm owner;

        public FilterInt filter;

        internal void ApplyValue(string propertyName)
        {
            // The int filter value is stored in drawOrder.
            owner.drawOrder = filter.Value;
            owner.SetRedrawRequired(true);
            owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805322354));
        }
    }

    private sealed class CandleIntSettingHandler
    {
        public CustomHistogramm owner;

        public FilterInt filter;

        internal void ApplyValue(string propertyName)
        {
            // The value is written as the TPO profile's POC only when a profile exists.
            // UpdateCandle and the property change run either way, and no redraw flag is set
            // directly.
            if (owner.tpoProfile != null)
                owner.tpoProfile.SetPoc(filter.Value);

            owner.UpdateCandle();
            owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805324263));
        }
    }

    private sealed class FourthColorSettingHandler
    {
        public CustomHistogramm owner;

        public FilterColor filter;

        internal void ApplyValue(string propertyName)
        {
            // Stores the default accent color, which is separate from the accentColor field that
            // LabelRenderer draws with.
            owner.defaultAccentColor = filter.Value.To();
            owner.SetRedrawRequired(true);
            owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323678));
        }
    }

    #endregion

    #region ChartContext

    private sealed class ChartContext
    {
        public int minPrice;

        public int maxPrice;

        public CustomHistogramm owner;

        public Rectangle bounds;

        public decimal rowWidth;

        public RenderContext renderContext;

        public RenderFont renderFont;

        /// <summary>
        /// Both bounds are inclusive: with min 100 and max 200, prices 100 and 200 are in range and
        /// 201 is not. If minPrice is above maxPrice, no price is in range.
        /// </summary>
        internal bool IsInRange(PriceInfo info)
        {
            return info.Price >= minPrice && info.Price <= maxPrice;
        }
    }

    #endregion

    #region FilterUpdater

    private sealed partial class FilterUpdater
    {
        /// <summary>
        /// Only the fields are declared here; both are public and set by the code that creates the
        /// updater.
        /// </summary>
        public CustomHistogramm Histogram;

        public FilterInt Filter;
    }

    #endregion
}
