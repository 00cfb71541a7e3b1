/*
 * Defines the options of a moving-average line: color, width, period, input type and dash style.
 * Each setter stores its value and calls CreateEvent, and width and period are clamped to at least
 * 1. The color is kept as a System.Drawing.Color field and exposed as a WPF color through To().
 * GetPanel returns a default panel.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;

using Utils.Common.Localization;

using OBVENO.Drawings;
using OBVENO.Indicators;

using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using Color = System.Drawing.Color;
using SyveFen.Indicators.other;
using SyveFen.Chartingg;

using Utils.Common;
using System.Windows;
using System.Windows.Media;
using BRARIVIA.Localization;
using System.Resources;
using System.ComponentModel.DataAnnotations;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class SMASettings : IndicatorSettings
    {
        /// <summary>
        /// Public fields such as LineColor, period and Width can be read directly, while the
        /// properties below add clamping and CreateEvent.
        /// </summary>
        public Color LineColor = Color.Firebrick;
        public int period = 14;
        public int Width = 2;

        private InputType _inputType = InputType.Close;
        /// <summary>
        /// Left at the enum's default value, which is DashStyle.Solid, until Style is set.
        /// </summary>
        private DashStyle _style;

        public SMASettings()
            : base()
        { }

        public override Panel GetPanel(IChartCore chartBox)
        {
            // Default panel, unlike the calbevan overlay.
            return new Panel();
        }

        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Settings")]
        public System.Windows.Media.Color lineColor
        {
            // Converted on each read, and the setter converts back into the same System.Drawing
            // field.
            get => LineColor.To();
            set
            {
                LineColor = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Width", GroupName = "Settings")]
        public int width
        {
            get { return this.Width; }
            set
            {
                // Width 0 or below becomes 1.
                this.Width = Math.Max(value, 1);
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Period", GroupName = "Settings")]
        public int Period
        {
            get { return this.period; }
            set
            {
                // Keeps the period at 1 or more, so 0 becomes 1 while the default 14 is unchanged.
                this.period = Math.Max(value, 1);
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "InputType", GroupName = "Settings")]
        public InputType InputType
        {
            get { return this._inputType; }
            set
            {
                // Close is the starting input.
                this._inputType = value;
                this.CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "DashStyle", GroupName = "Settings")]
        public DashStyle Style
        {
            get { return this._style; }
            set
            {
                this._style = value;
                this.CreateEvent();
            }
        }

        public override string ToString()
        {
            return "SMA";
        }
    }
}
