/*
 * Converts between the designer's two-state ElementVisibility and WPF Visibility for the
 * Visibility bindings that DesigningCanvas sets on its children.
 */
namespace BRARIVIA.Controls.Designer;

using System.Windows;
using System.Windows.Data;
using JetBrains.Annotations;

[PublicAPI]
internal sealed class VisibilityConverter : IValueConverter
{
    public object? Convert(
        object? value,
        Type? targetType,
        object? parameter,
        System.Globalization.CultureInfo? culture)
    {
        // A null value or any value other than Visible maps to Hidden, never to Collapsed, so
        // hidden children keep their layout space.
        return value != null && (ElementVisibility)value == ElementVisibility.Visible ? Visibility.Visible : Visibility.Hidden;
    }

    public object? ConvertBack(
        object? value,
        Type? targetType,
        object? parameter,
        System.Globalization.CultureInfo? culture)
    {
        return value != null && (Visibility)value == Visibility.Visible ? ElementVisibility.Visible : ElementVisibility.Hidden;
    }
}
