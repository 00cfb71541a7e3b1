/*
 * Settings for an indicator: buy and sell colors, visual type, side-definition flag, two
 * transparencies, size bounds and a time-of-day window. Every setter exposed with Display
 * attributes, and AlternativeSideDefinition, calls CreateEvent after storing its value. StD and
 * the filter do not call it. Colors are stored as System.Drawing values and exposed to the
 * property grid as WPF colors through To(). The indicator is offered only where the last
 * availability flag is true and is drawn over the price panel.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using SyveFen.Indicators.other;
using OBVENO.Indicators;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using Color = System.Drawing.Color;
using Colors = System.Windows.Media.Colors;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class AgressiveTradesSettings : IndicatorSettings
    {
        #region Fields

        /// <summary>
        /// _stD starts at 1 from the constructor; its setter only caps it above.
        /// </summary>
        private int _stD;
        private int _filter;

        /// <summary>
        /// Public drawing colors; the buycolor and sellcolor properties wrap them as WPF colors.
        /// </summary>
        public Color BuyColor = Color.Green;
        public Color SellColor = Color.Red;
        private ObjectType _visualType = ObjectType.Point;
        private bool _alternativeSideDefinition = true;

        private int _visualObjectsTransparency = 70;
        private int _transparency = 20;
        private int _minSize = 5;
        private int _maxSize = 40;
        #endregion

        public AgressiveTradesSettings()
        {
            // Spread charts are excluded regardless of the availability checks below.
            this.IsSupportedSpreadCharts = false;
            StD = 1;
        }

        public override bool IsAvailableForChartBox(bool isSpreadInstrument, bool isRussianInstrument,
                                                    bool isSupportedMarketVoice, bool isSuportedJivas)
        {
            // Without the last flag the indicator is never available; otherwise the base rules
            // decide.
            if (!isSuportedJivas)
                return false;

            return base.IsAvailableForChartBox(isSpreadInstrument, isRussianInstrument,
                                               isSupportedMarketVoice, isSuportedJivas);
        }

        public override Panel GetPanel(Chartingg.IChartCore chartBox)
        {
            // Always overlays the price panel instead of a separate one.
            return new Panel { OverlayOnPrice = true };
        }
                
        /// <summary>
        /// Capped at 3 with no lower bound: 5 becomes 3, 0 and -2 are stored as given. No
        /// CreateEvent.
        /// </summary>
        public int StD
        {
            get => _stD;
            set => _stD = Math.Min(3, value);
        }

        /// <summary>
        /// Read-only here; SetFilter writes the field without calling CreateEvent.
        /// </summary>
        public int Filter
        {
            get => _filter;
        }

        public void SetFilter(int filter)
        {
           this._filter = filter;
        }
        
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Buys), GroupName = nameof(BRARIVIA.Localization.Strings.Colors))]
        public System.Windows.Media.Color buycolor
        {
            get => BuyColor.To();
            set
            {
                BuyColor = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Sells), GroupName = nameof(BRARIVIA.Localization.Strings.Colors))]
        public System.Windows.Media.Color sellcolor
        {
            get => SellColor.To();
            set
            {
                SellColor = value.To();
                CreateEvent();
            }
        }
       
        public bool AlternativeSideDefinition
        {
            get => _alternativeSideDefinition;
            set
            {
                _alternativeSideDefinition = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.VisualObjectsTransparency), GroupName = nameof(BRARIVIA.Localization.Strings.Visualization))]
        public int VisualObjectsTransparency
        {
            get => _visualObjectsTransparency;
            set
            {
                // Clamped to 0..100: -10 becomes 0, 150 becomes 100, 70 stays.
                _visualObjectsTransparency = Math.Min(Math.Max(0, value), 100);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ClusterSelectionTransparency), GroupName = nameof(BRARIVIA.Localization.Strings.Visualization))]
        public int Transparency
        {
            get => _transparency;
            set
            {
                // Same 0..100 clamp as VisualObjectsTransparency.
                _transparency = Math.Min(Math.Max(0, value), 100);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinimumSize), GroupName = nameof(BRARIVIA.Localization.Strings.Visualization))]
        public int MinSize
        {
            get => _minSize;
            set
            {
                // Not clamped and not checked against MaxSize.
                _minSize = value;
                CreateEvent();
            }
        }
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinimumSize), GroupName = nameof(BRARIVIA.Localization.Strings.Visualization))]
        public int MaxSize
        {
            get => _maxSize;
            set
            {
                // Not clamped and not checked against MinSize.
                _maxSize = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.VisualMode), GroupName = nameof(BRARIVIA.Localization.Strings.Visualization))]
        public ObjectType VisualType
        {
            get => _visualType;
            set
            {
                _visualType = value;
                CreateEvent();
            }
        }

        public override string ToString()
        {
            // Returns the localized Strings.Common text rather than a type name.
            return Strings.Common;
        }
        /// <summary>
        /// Defaults span the whole day, 00:00:00 to 23:59:59; the setters do not check that
        /// TimeFrom precedes TimeTo.
        /// </summary>
        private TimeSpan _timeFrom = new TimeSpan(0, 0, 0);
        private TimeSpan _timeto = new TimeSpan(23, 59, 59);

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TimeFrom), GroupName = nameof(Strings.TimeFiltration), Order = 20)]
        public TimeSpan TimeFrom
        {
            get => _timeFrom;
            set
            {
                _timeFrom = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TimeTo), GroupName = nameof(Strings.TimeFiltration), Order = 30)]
        public TimeSpan TimeTo
        {
            get => _timeto;
            set
            {
                _timeto = value;
                CreateEvent();
            }
        }
    }
}
