/*
 * Holds the user-editable settings of the daily-change display: buy and sell text and background
 * colours, the unit the change is shown in, the value it is measured against, the text size and
 * the corner it is placed in. Each property wraps a backing field and converts between the
 * System.Drawing colours kept in public fields and the WPF colours shown in the editor. Every
 * setter stores the new value and then calls the inherited CreateEvent. GetPanel asks for a
 * custom-drawn panel laid over the price area.
 */
using System;
using System.Drawing;
using OBVENO.Indicators;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using Utils.Common.Logger;
using Color = System.Windows.Media.Color;
using Panel = SyveFen.Indicators.other.Panel;
using SyveFen.Indicators.other;
using System.ComponentModel.DataAnnotations;
using SyveFen.Chartingg;

namespace SyveFen.Indicators.IndicatorsParameters
{
    [HelpLink("https://support.example/knowledge-bases/2/articles/8025-daily-change")]
    public class DailyChangeIndicatorSettings : IndicatorSettings
    {
        public DailyChangeIndicatorSettings()
        {
        }

        [Display(ResourceType = typeof(Strings), Name = "Buysfontcolor", GroupName = "Colors")]
        public Color buycolor { get => BuyColor.To(); set { BuyColor = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "Sellsfontcolor", GroupName = "Colors")]
        public Color sellcolor { get => SellColor.To(); set { SellColor = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "Buysbackgroudcolor", GroupName = "Colors")]
        public Color buybg { get => BackGroundBuy.To(); set { BackGroundBuy = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "Sellsbackgroudcolor", GroupName = "Colors")]
        public Color sellbg { get => BackGroundSell.To(); set { BackGroundSell = value.To(); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "Type", GroupName = "Settings")]
        public ChangeType _changeType { get => changeType; set { changeType = value; CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "CalculationType", GroupName = "Settings")]
        public CalculationType СalculationType { get => calculationType; set { calculationType = value; CreateEvent(); } }

        /// <summary>
        /// Values below 1 are raised to 1, so setting 0 or -5 stores 1; the default is 15.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "Size", GroupName = "Settings")]
        public int Size { get => size; set { size = Math.Max(value, 1); CreateEvent(); } }

        [Display(ResourceType = typeof(Strings), Name = "Location", GroupName = "Settings")]
        public Location location { get => locationValue; set { locationValue = value; CreateEvent(); } }



        /// <summary>
        /// The other settings classes here return a default Panel, but this one sets both
        /// OverlayOnPrice and CustomDrawing on the panel it returns.
        /// </summary>
        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel
            { OverlayOnPrice = true, CustomDrawing = true };
        }

        public enum CalculationType
        {
            PrevDayClose,
            CurrDayOpen
        }

        public enum ChangeType
        {
            Percent,
            Ticks,
            Price
        }

        public enum Location
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        public override string ToString()
        {
            return DailyChange.Lang;
        }

        #region Statistictics

        /// <summary>
        /// Alpha 218 of 255 makes the buy and sell colours slightly transparent. Both backgrounds
        /// start as the same Gainsboro, so until they are changed only the text colour differs
        /// between buys and sells.
        /// </summary>
        public System.Drawing.Color BuyColor = System.Drawing.Color.FromArgb(218, 0, 128, 0);
        public System.Drawing.Color SellColor = System.Drawing.Color.FromArgb(218, 255, 0, 0);
        public System.Drawing.Color BackGroundBuy = System.Drawing.Color.Gainsboro;
        public System.Drawing.Color BackGroundSell = System.Drawing.Color.Gainsboro;

        /// <summary>
        /// These two fields have no initialisers, so they start at the first enum members, Percent
        /// and PrevDayClose.
        /// </summary>
        private ChangeType changeType;
        private CalculationType calculationType;
        private int size = 15;
        private Location locationValue = Location.BottomRight;

        #endregion

    }
}
