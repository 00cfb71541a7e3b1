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

        /// <summary>
        /// Starts with the colour the text names, e.g. "#FFFFFF".
        /// </summary>
        public FilterColor(string color)
        {
            Value = (Color)ColorConverter.ConvertFromString(color);
        }
    }
}
