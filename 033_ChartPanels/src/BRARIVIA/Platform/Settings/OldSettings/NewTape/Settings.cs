/*
 * Defines two settings objects for a tape view that are edited through a property grid. One holds
 * volume and level-one filter thresholds. The other holds four parallel alert slots, each with a
 * mode, a volume range, a highlight colour, a sound switch and a sound file. Every property is a
 * plain pass-through to its backing field, and the localized category and display-name keys decide
 * how the grid groups and labels rows. Both classes offer GetCopy, which returns a separate
 * shallow copy that can be edited apart from the source.
 */
using System.ComponentModel;
using System.Windows.Media;
using BRARIVIA.Localization;
using Utils.Common.Localization;

namespace BRARIVIA.Platform.Settings.OldSettings.NewTape
{
    /// <summary>
    /// Thresholds fall into three category groups: cumulative trades, separated trades and level
    /// one. Every decimal starts at zero, and only the tick flag starts true.
    /// </summary>
    [DisplayName(@"Filters")]
    public class SmartTapeFiltersSettings
    {
        /// <summary>
        /// Defaults to true. Browsable(false) keeps this row out of the property grid, so it can
        /// only be changed from code.
        /// </summary>
        private bool _showCumTicks = true;

        [Browsable(false)]
        [LocalizedCategory(typeof(Strings), "TapeMode")]
        [LocalizedDisplayName(typeof(Strings), "ShowCumTicks")]
        public bool ShowCumulativeTicks
        {
            get => _showCumTicks;
            set => _showCumTicks = value;
        }

        /// <summary>
        /// The cumulative and separated pairs reuse the MinVolume and MaxVol display names, so only
        /// their category keys tell them apart in the grid.
        /// </summary>
        private decimal _minFilter;

        [LocalizedCategory(typeof(Strings), "CumulativeTradesFiltersCategory")]
        [LocalizedDisplayName(typeof(Strings), "MinVolume")]
        public decimal MinFilter
        {
            get => _minFilter;
            set => _minFilter = value;
        }

        /// <summary>
        /// Min and max are stored independently, and nothing here checks that the minimum does not
        /// exceed the maximum.
        /// </summary>
        private decimal _maxFilter;

        [LocalizedCategory(typeof(Strings), "CumulativeTradesFiltersCategory")]
        [LocalizedDisplayName(typeof(Strings), "MaxVol")]
        public decimal MaxFilter
        {
            get => _maxFilter;
            set => _maxFilter = value;
        }

        /// <summary>
        /// Only the separated-trade limits carry the CumTicksModeWarning description key; the other
        /// thresholds have none.
        /// </summary>
        private decimal _minPrintFilter;

        [LocalizedCategory(typeof(Strings), "SeparatedTradesFiltersCategory")]
        [LocalizedDisplayName(typeof(Strings), "MinVolume")]
        [LocalizedDescription(typeof(Strings), "CumTicksModeWarning")]
        public decimal MinPrintFilter
        {
            get => _minPrintFilter;
            set => _minPrintFilter = value;
        }

        private decimal _maxPrintFilter;

        [LocalizedCategory(typeof(Strings), "SeparatedTradesFiltersCategory")]
        [LocalizedDisplayName(typeof(Strings), "MaxVol")]
        [LocalizedDescription(typeof(Strings), "CumTicksModeWarning")]
        public decimal MaxPrintFilter
        {
            get => _maxPrintFilter;
            set => _maxPrintFilter = value;
        }

        /// <summary>
        /// MinAsk and MinBid form the level-one group and, like the other thresholds, start at
        /// zero.
        /// </summary>
        private decimal _minAsk;

        [LocalizedCategory(typeof(Strings), "Level1Category")]
        [LocalizedDisplayName(typeof(Strings), "MinAsk")]
        public decimal MinAsk
        {
            get => _minAsk;
            set => _minAsk = value;
        }

        private decimal _minBid;

        [LocalizedCategory(typeof(Strings), "Level1Category")]
        [LocalizedDisplayName(typeof(Strings), "MinBid")]
        public decimal MinBid
        {
            get => _minBid;
            set => _minBid = value;
        }

        /// <summary>
        /// MemberwiseClone copies every field. All of them are bool or decimal, so the copy shares
        /// no state with the source, and edits to one never show in the other.
        /// </summary>
        public SmartTapeFiltersSettings GetCopy()
            => (SmartTapeFiltersSettings)MemberwiseClone();
    }

    /// <summary>
    /// Four slots repeat the same six fields. Slot N's properties end in N (slot 1 has no suffix)
    /// and use category TapeFilterNCategory, so a new slot needs six fields and six properties with
    /// matching names and category.
    /// </summary>
    [DisplayName(@"Alerts")]
    public class TapeAlertSettings
    {
        private TapeAlertType _AFilterType;
        private decimal _MinFilter;
        private decimal _MaxFilter;
        /// <summary>
        /// WPF's Color.FromArgb takes alpha first, so all four default colours are fully opaque.
        /// For example, slot 1 is red 44, green 44, blue 96, and each slot starts with its own
        /// colour.
        /// </summary>
        private Color _cumTradesColor = Color.FromArgb(255, 44, 44, 96);
        private bool _XEnableSoundCumTrades;
        /// <summary>
        /// All four sound file fields read the same EmbeddedStringLoader key, so every slot starts
        /// with an identical sound file string.
        /// </summary>
        private string _soundfile = EmbeddedStringLoader.Lookup(1805322496);


        /// <summary>
        /// Slot 2 fields, the same shape as slot 1 with a different default colour.
        /// </summary>
        private TapeAlertType _AFilterType2;
        private decimal _MinFilter2;
        private decimal _MaxFilter2;
        private Color _cumTradesColor2 = Color.FromArgb(255, 80, 88, 45);
        private bool _XEnableSoundCumTrades2;
        private string _soundfile2 = EmbeddedStringLoader.Lookup(1805322496);

        /// <summary>
        /// Slot 3 fields.
        /// </summary>
        private TapeAlertType _AFilterType3;
        private decimal _MinFilter3;
        private decimal _MaxFilter3;
        private Color _cumTradesColor3 = Color.FromArgb(255, 108, 60, 90);
        private bool _XEnableSoundCumTrades3;
        private string _soundfile3 = EmbeddedStringLoader.Lookup(1805322496);

        /// <summary>
        /// Slot 4 fields.
        /// </summary>
        private TapeAlertType _AFilterType4;
        private decimal _MinFilter4;
        private decimal _MaxFilter4;
        private Color _cumTradesColor4 = Color.FromArgb(255, 57, 99, 90);
        private bool _XEnableSoundCumTrades4;
        private string _soundfile4 = EmbeddedStringLoader.Lookup(1805322496);

        /// <summary>
        /// Slot 1 properties carry no numeric suffix, unlike slots 2 to 4, so any code that builds
        /// property names from a slot number must treat slot 1 separately.
        /// </summary>
        [LocalizedCategory(typeof(Strings), "TapeFilter1Category")]
        [LocalizedDisplayName(typeof(Strings), "FiltrationMode")]
        public TapeAlertType AFilterType
        {
            get => _AFilterType;
            set => _AFilterType = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter1Category")]
        [LocalizedDisplayName(typeof(Strings), "MinVolume")]
        public decimal MinFilter
        {
            get => _MinFilter;
            set => _MinFilter = value;
        }

        /// <summary>
        /// As with the filter thresholds, no check keeps MinFilter at or below MaxFilter; both
        /// start at zero.
        /// </summary>
        [LocalizedCategory(typeof(Strings), "TapeFilter1Category")]
        [LocalizedDisplayName(typeof(Strings), "MaxVol")]
        public decimal MaxFilter
        {
            get => _MaxFilter;
            set => _MaxFilter = value;
        }

        /// <summary>
        /// Color here is the WPF struct, so get and set pass copies and a caller cannot change the
        /// stored colour in place.
        /// </summary>
        [LocalizedCategory(typeof(Strings), "TapeFilter1Category")]
        [LocalizedDisplayName(typeof(Strings), "SelectionBackGroundColor")]
        public Color CumTradesColor
        {
            get => _cumTradesColor;
            set => _cumTradesColor = value;
        }

        /// <summary>
        /// The sound switch and the file path are independent, so the path keeps its value while
        /// the switch is off.
        /// </summary>
        [LocalizedCategory(typeof(Strings), "TapeFilter1Category")]
        [LocalizedDisplayName(typeof(Strings), "EnableSoundAlert")]
        public bool XEnableSoundCumTrades
        {
            get => _XEnableSoundCumTrades;
            set => _XEnableSoundCumTrades = value;
        }

        /// <summary>
        /// Backed by _soundfile; the Z prefix on the property name does not appear on its field.
        /// </summary>
        [LocalizedCategory(typeof(Strings), "TapeFilter1Category")]
        [LocalizedDisplayName(typeof(Strings), "SoundFile")]
        public string ZSoundFile
        {
            get => _soundfile;
            set => _soundfile = value;
        }

        /// <summary>
        /// Slot 2 properties mirror slot 1 with suffix 2 and category TapeFilter2Category.
        /// </summary>
        [LocalizedCategory(typeof(Strings), "TapeFilter2Category")]
        [LocalizedDisplayName(typeof(Strings), "FiltrationMode")]
        public TapeAlertType AFilterType2
        {
            get => _AFilterType2;
            set => _AFilterType2 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter2Category")]
        [LocalizedDisplayName(typeof(Strings), "MinVolume")]
        public decimal MinFilter2
        {
            get => _MinFilter2;
            set => _MinFilter2 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter2Category")]
        [LocalizedDisplayName(typeof(Strings), "MaxVol")]
        public decimal MaxFilter2
        {
            get => _MaxFilter2;
            set => _MaxFilter2 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter2Category")]
        [LocalizedDisplayName(typeof(Strings), "SelectionBackGroundColor")]
        public Color CumTradesColor2
        {
            get => _cumTradesColor2;
            set => _cumTradesColor2 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter2Category")]
        [LocalizedDisplayName(typeof(Strings), "EnableSoundAlert")]
        public bool XEnableSoundCumTrades2
        {
            get => _XEnableSoundCumTrades2;
            set => _XEnableSoundCumTrades2 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter2Category")]
        [LocalizedDisplayName(typeof(Strings), "SoundFile")]
        public string ZSoundFile2
        {
            get => _soundfile2;
            set => _soundfile2 = value;
        }

        /// <summary>
        /// Slot 3 properties mirror slot 1 with suffix 3 and category TapeFilter3Category.
        /// </summary>
        [LocalizedCategory(typeof(Strings), "TapeFilter3Category")]
        [LocalizedDisplayName(typeof(Strings), "FiltrationMode")]
        public TapeAlertType AFilterType3
        {
            get => _AFilterType3;
            set => _AFilterType3 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter3Category")]
        [LocalizedDisplayName(typeof(Strings), "MinVolume")]
        public decimal MinFilter3
        {
            get => _MinFilter3;
            set => _MinFilter3 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter3Category")]
        [LocalizedDisplayName(typeof(Strings), "MaxVol")]
        public decimal MaxFilter3
        {
            get => _MaxFilter3;
            set => _MaxFilter3 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter3Category")]
        [LocalizedDisplayName(typeof(Strings), "SelectionBackGroundColor")]
        public Color CumTradesColor3
        {
            get => _cumTradesColor3;
            set => _cumTradesColor3 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter3Category")]
        [LocalizedDisplayName(typeof(Strings), "EnableSoundAlert")]
        public bool XEnableSoundCumTrades3
        {
            get => _XEnableSoundCumTrades3;
            set => _XEnableSoundCumTrades3 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter3Category")]
        [LocalizedDisplayName(typeof(Strings), "SoundFile")]
        public string ZSoundFile3
        {
            get => _soundfile3;
            set => _soundfile3 = value;
        }

        /// <summary>
        /// Slot 4 properties mirror slot 1 with suffix 4 and category TapeFilter4Category.
        /// </summary>
        [LocalizedCategory(typeof(Strings), "TapeFilter4Category")]
        [LocalizedDisplayName(typeof(Strings), "FiltrationMode")]
        public TapeAlertType AFilterType4
        {
            get => _AFilterType4;
            set => _AFilterType4 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter4Category")]
        [LocalizedDisplayName(typeof(Strings), "MinVolume")]
        public decimal MinFilter4
        {
            get => _MinFilter4;
            set => _MinFilter4 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter4Category")]
        [LocalizedDisplayName(typeof(Strings), "MaxVol")]
        public decimal MaxFilter4
        {
            get => _MaxFilter4;
            set => _MaxFilter4 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter4Category")]
        [LocalizedDisplayName(typeof(Strings), "SelectionBackGroundColor")]
        public Color CumTradesColor4
        {
            get => _cumTradesColor4;
            set => _cumTradesColor4 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter4Category")]
        [LocalizedDisplayName(typeof(Strings), "EnableSoundAlert")]
        public bool XEnableSoundCumTrades4
        {
            get => _XEnableSoundCumTrades4;
            set => _XEnableSoundCumTrades4 = value;
        }

        [LocalizedCategory(typeof(Strings), "TapeFilter4Category")]
        [LocalizedDisplayName(typeof(Strings), "SoundFile")]
        public string ZSoundFile4
        {
            get => _soundfile4;
            set => _soundfile4 = value;
        }

        /// <summary>
        /// MemberwiseClone copies all 24 fields at once. Decimals, bools and Color structs are
        /// duplicated, and the sound path strings are shared but immutable, so reassigning a path
        /// on the copy leaves the source unchanged.
        /// </summary>
        public TapeAlertSettings GetCopy()
            => (TapeAlertSettings)MemberwiseClone();
    }
}
