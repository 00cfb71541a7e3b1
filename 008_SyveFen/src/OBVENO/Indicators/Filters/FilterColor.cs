using System;
using System.Windows.Media;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A colour setting that can be switched on and off.
    /// </summary>
    public class FilterColor : FilterBase<FilterColor, Color>
    {
        public FilterColor()
        {
        }

        public FilterColor(bool isEnabled, bool hideEnabled)
            : base(isEnabled, hideEnabled)
        {
        }

        public FilterColor(string name, bool hideEnabled)
            : base(name, hideEnabled)
        {
        }

        /// <summary>
        /// Starts with the colour the text names, e.g. "#FFFFFF"; a text that names no colour
        /// ("TextNegativeColor") is the setting's name, its colour left to the chart's scheme.
        /// </summary>
        public FilterColor(string color)
            : base(IsColor(color) ? null : color, false)
        {
            if (Name == null)
                Value = (Color)ColorConverter.ConvertFromString(color);
        }

        private static bool IsColor(string text)
        {
            try
            {
                ColorConverter.ConvertFromString(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
