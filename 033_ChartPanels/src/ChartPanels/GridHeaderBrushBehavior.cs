/*
 * Lets grid column headers receive foreground and background brushes through attached properties.
 * A brush is applied when the property changes and again when the behavior attaches. A null or
 * fully transparent solid brush clears the header's own value instead, so its style or theme value
 * shows, and ExtendedColumnChooserGridColumnHeader headers always have the value cleared rather
 * than set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

namespace ChartPanels;

internal sealed class GridHeaderBrushBehavior : Behavior<BaseGridHeader>
{
    /// <summary>
    /// Registered under the name Foreground; the change callback casts its target to
    /// BaseGridHeader, so it may be set only on headers.
    /// </summary>
    public static readonly DependencyProperty AttachedForegroundProperty =
        DependencyProperty.RegisterAttached(
            "Foreground",
            typeof(Brush),
            typeof(GridHeaderBrushBehavior),
            new PropertyMetadata(default(Brush), OnForegroundChanged));

    private static void OnForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs s)
    {
        var x = (BaseGridHeader)d;

        SetForegroundCore(x, s.NewValue as Brush);
    }

    public static void SetForeground(DependencyObject d, Brush s)
    {
        d.SetValue(AttachedForegroundProperty, s);
    }

    public static Brush GetForeground(DependencyObject d)
    {
        return (Brush)d.GetValue(AttachedForegroundProperty);
    }

    public static readonly DependencyProperty AttachedBackgroundProperty =
        DependencyProperty.RegisterAttached(
            "Background",
            typeof(Brush),
            typeof(GridHeaderBrushBehavior),
            new PropertyMetadata(default(Brush), OnBackgroundChanged));

    private static void OnBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs s)
    {
        var x = (BaseGridHeader)d;

        SetBackgroundCore(x, s.NewValue as Brush);
    }

    public static void SetBackground(DependencyObject d, Brush s)
    {
        d.SetValue(AttachedBackgroundProperty, s);
    }

    public static Brush GetBackground(DependencyObject d)
    {
        return (Brush)d.GetValue(AttachedBackgroundProperty);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        var x = AssociatedObject;
        // Brushes set before the behavior attached are applied here as well; when none are set,
        // both values are cleared.
        var foreGround = GetForeground(x);
        var background = GetBackground(x);

        SetForegroundCore(x, foreGround);
        SetBackgroundCore(x, background);
    }

    private static bool IsTransparent(Brush? d)
    {
        // Only a SolidColorBrush with alpha 0 counts as transparent; a gradient brush is always
        // kept. Example: colour #00FFFFFF is transparent, #01FFFFFF is not.
        return d == null || d is SolidColorBrush { Color.A: 0 };
    }

    private static void SetForegroundCore(BaseGridHeader d, Brush? s)
    {
        if (d is ExtendedColumnChooserGridColumnHeader ||
            IsTransparent(s))
        {
            // ClearValue rather than assigning null lets a style or inherited value take effect.
            d.ClearValue(Control.ForegroundProperty);
        }
        else
        {
            d.Foreground = s!;
        }
    }

    private static void SetBackgroundCore(BaseGridHeader d, Brush? s)
    {
        if (d is ExtendedColumnChooserGridColumnHeader ||
            IsTransparent(s))
        {
            d.ClearValue(Control.BackgroundProperty);
        }
        else
        {
            d.Background = s!;
        }
    }
}
