/*
 * Closes the flyout attached to a grid view whenever that view's TopRowIndex changes. The
 * FlyoutControl attached property is read from the view the behavior is attached to, so it has to
 * be set on that same view.
 */
using System.ComponentModel;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors.Flyout;
using DevExpress.Xpf.Grid;

namespace ChartPanels;

internal sealed class FlyoutControlBehavior : Behavior<GridDataViewBase>
{
    /// <summary>
    /// Listens to TopRowIndex changes on the attached view; OnAttached and OnDetaching add and
    /// remove the same handler as a pair.
    /// </summary>
    private readonly DependencyPropertyDescriptor _dependencyPropertyDescriptor =
        DependencyPropertyDescriptor.FromProperty(
            DataViewBase.TopRowIndexProperty,
            typeof(GridDataViewBase));

    public static readonly DependencyProperty FlyoutControlProperty =
        DependencyProperty.RegisterAttached(
            nameof(FlyoutControl),
            typeof(FlyoutControl),
            typeof(FlyoutControlBehavior),
            new PropertyMetadata(default(FlyoutControl)));

    public static void SetFlyoutControl(DependencyObject d, FlyoutControl s)
    {
        d.SetValue(FlyoutControlProperty, s);
    }

    public static FlyoutControl GetFlyoutControl(DependencyObject d)
    {
        return (FlyoutControl)d.GetValue(FlyoutControlProperty);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        _dependencyPropertyDescriptor.AddValueChanged(AssociatedObject, OnValueChanged);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        // Without this removal the descriptor keeps holding the handler, and with it this
        // behavior.
        _dependencyPropertyDescriptor.RemoveValueChanged(AssociatedObject, OnValueChanged);
    }

    private void OnValueChanged(object? d, EventArgs s)
    {
        // The sender is the view registered in OnAttached, so the cast holds.
        var control = GetFlyoutControl((GridDataViewBase)d!);
        if (control != null)
        {
            control.IsOpen = false;
        }
    }
}
