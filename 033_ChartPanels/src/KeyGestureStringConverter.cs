/*
 * WPF binding converter that shows a KeyGesture as text and parses edited text back into a
 * KeyGesture. Any other value, including null, passes through unchanged.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

internal sealed class KeyGestureStringConverter : IValueConverter
{
    private readonly System.Windows.Input.KeyGestureConverter keyGestureConverter = new System.Windows.Input.KeyGestureConverter();

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is KeyGesture v)
        {
            return this.keyGestureConverter.ConvertToString(v);
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is KeyGesture v)
        {
            return v;
        }

        if (value is string v2)
        {
            // Parsing uses the same framework converter as Convert, so the accepted text is the
            // form Convert produces.
            return this.keyGestureConverter.ConvertFromString(v2);
        }

        return value;
    }
}
