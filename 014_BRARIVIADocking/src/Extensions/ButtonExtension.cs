/*
 * Defines an attachable boolean IsChecked flag that any DependencyObject can carry, defaulting to
 * false.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRARIVIA.Docking.Extensions;

public static class ButtonExtension
{
    public static readonly DependencyProperty IsCheckedProperty =
        DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(ButtonExtension),
            new PropertyMetadata(false));
    
    public static void SetIsChecked(DependencyObject element, bool value) => element.SetValue(IsCheckedProperty, value);
    
    /// <summary>
    /// Unlike the setter, the getter is an extension method, so element.GetIsChecked() also works.
    /// A null element throws.
    /// </summary>
    public static bool GetIsChecked(this DependencyObject element) => (bool)element.GetValue(IsCheckedProperty);
}
