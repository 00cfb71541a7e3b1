/*
 * A markup extension that also acts as its own value converter. ProvideValue returns the instance
 * itself, so the NullText and Format set in XAML are used when a binding calls Convert to produce
 * display text.
 */
namespace ChartPanels
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    internal sealed class FormatStringExtension : MarkupExtension, IValueConverter
    {
        private string nullText;
        private string format = "{0}";

        public string NullText { get { return nullText; } set { nullText = value; } }

        public string Format { get { return format; } set { format = value; } }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return NullText;
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            // For example, Format "{0:N2}" with value 1234.5 under en-US gives "1,234.50".
            return string.Format(culture, Format, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
