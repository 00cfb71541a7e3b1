using System.Windows.Media;
using BRARIVIA.Attributes;
using BRARIVIA.Rendering.Settings;
using JetBrains.Annotations;
using BRARIVIA.Attributes.Editors;

namespace BRARIVIA.Platform.Settings.SmartDOM
{
    [PublicAPI]
    public class TradingSettings
    {
        public TradingSettings()
        {
            ShowOrders = true;
            DigitsAfterComma = 2;
            CenterLineColor = System.Windows.Media.Colors.Black;
            CenterLineWidth = 2;
            ShowCenterLine = true;
            ScaleSettings = new();
        }

        public bool ShowOrders { get; set; }

        public bool SimpleOrderEntry { get; set; }

        public bool OneClickMode { get; set; }

        public bool CloseOutstandingOrders { get; set;}

        public int StopLimitSlippage { get; set; }

        public bool IsStopLimit { get; set; }

        /// <summary>
        /// The constructor does not set RowHeight, the auto-center values or StopLimitSlippage, so
        /// they start at 0.
        /// </summary>
        public int RowHeight { get; set; }

        public int AutoCenterIntervalSec { get; set; }

        public int AutoCenterSpeed { get; set; }

        public Color BackColor { get; set; }

        public bool ShowEmptyPricelevels { get; set; }

        public int DigitsAfterComma { get; set; }

        public bool MinimizeValues { get; set; }

        public Color CenterLineColor { get; set; }

        public int CenterLineWidth { get; set; }

        public bool ShowCenterLine { get; set; }

        public ScaleSettings ScaleSettings { get; set; }


        public bool UseCustomUpdateIntervals { get; set; }

        /// <summary>
        /// The frame-rate pair defaults to a maximum of 50 and a minimum of 10.
        /// </summary>
        public int MaxCUstomFPS { get; set; } = 50;

        public int MinCustomFPS { get; set; } = 10;


        /// <summary>
        /// The pen starts black. Its other fields keep the defaults of PenSettings.
        /// </summary>
        public PenSettings ActiveOrdersPen { get; set; } = new PenSettings() { Color = System.Windows.Media.Colors.Black };


    }
}
