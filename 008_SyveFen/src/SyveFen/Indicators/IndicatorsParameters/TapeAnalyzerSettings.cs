/*
 * Holds the options of a block-trade tape analyzer: colour, sizing and shape settings, plus
 * volume, tick, trade-count, time and direction filters. The Color, FixedSizes and Size setters
 * call the inherited CreateEvent after storing, while the visual-mode and filter setters only
 * store their value. Several filters clamp on write: MinVol and TimeFilter to at least 0, and
 * TickCount and MinTradesCount to at least 1.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using OBVENO.Indicators;
using BRARIVIA.Attributes;
using Color = System.Windows.Media.Color;
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;
using SyveFen.Chartingg;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class TapeAnalyzerSettings : IndicatorSettings
    {
        /// <summary>
        /// Trade side chosen through TradeType; the field defaults to All.
        /// </summary>
        public enum Direction
        {
            Buy,
            Sell,
            All
        }

        public TapeAnalyzerSettings() { }




        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Colors")]
        public Color Color
        {
            // The colour lives in the public color field as System.Drawing.Color and is converted
            // with To() on each get and set.
            get => color.To();
            set
            {
                color = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "FixedSizes", GroupName = "Visualization")]
        public bool FixedSizes
        {
            get => _fixedSizes;
            set
            {
                _fixedSizes = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Size", GroupName = "Visualization")]
        public int Size
        {
            get => size;
            set
            {
                size = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "VisualMode", GroupName = "Visualization")]
        public ObjectType VisualType
        {
            get => visualType;
            set { visualType = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "AutoFilter", GroupName = "Filters")]
        public bool AutoFilter
        {
            get => autoFilter;
            set { autoFilter = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "MinVolume", GroupName = "Filters")]
        public int MinVol
        {
            get => minVol;
            // Negative input becomes 0; for example, -10 is stored as 0. The default is 0 because
            // minVol has no initializer.
            set { minVol = Math.Max(value, 0); }
        }

        [Display(ResourceType = typeof(Strings), Name = "TicksCount", GroupName = "Filters")]
        public int TickCount
        {
            get => tickCount;
            // Zero or negative input becomes 1, and the field also starts at 1.
            set { tickCount = Math.Max(value, 1); }
        }

        [Display(ResourceType = typeof(Strings), Name = "MinimumTradesCount", GroupName = "Filters")]
        public int MinTradesCount
        {
            get => minTradesCount;
            // Input below 1 becomes 1, and the default is 50.
            set { minTradesCount = Math.Max(value, 1); }
        }

        [Display(ResourceType = typeof(Strings), Name = "TimeFilter", GroupName = "Filters")]
        public int TimeFilter
        {
            get => timeFilter;
            // Negative input becomes 0, and the default is 1.
            set { timeFilter = Math.Max(value, 0); }
        }

        [Display(ResourceType = typeof(Strings), Name = "TradeType", GroupName = "Filters")]
        public Direction TradeType
        {
            get => tradeType;
            set { tradeType = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "MaximumVolume", GroupName = "Filters")]
        public int MaxVol
        {
            get => maxVol;
            // This setter has no clamp, unlike the neighbouring filters, so zero or negative
            // maximums are stored as given. The default is 10.
            set { maxVol = value; }
        }

        #region Fields

        /// <summary>
        /// This field is public, so code can change the colour directly without passing through the
        /// Color setter and CreateEvent.
        /// </summary>
        public System.Drawing.Color color = System.Drawing.Color.Magenta;
        private bool _fixedSizes = false;
        private int size = 10;
        private ObjectType visualType = ObjectType.Circle;
        private bool autoFilter;
        private int minVol;
        private int maxVol = 10;
        private int tickCount = 1;
        private int minTradesCount = 50;
        private int timeFilter = 1;
        private Direction tradeType = Direction.All;

        #endregion

        public override string ToString()
        {
            return "Block Trade Analyzer Settings";
        }
    }
}
