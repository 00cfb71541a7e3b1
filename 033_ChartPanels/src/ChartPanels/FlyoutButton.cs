/*
 * Button that stays collapsed unless its bound Source collection holds at least one item, and that
 * shows that collection in a FlyoutControl when the mouse enters it. Assigning Source moves the
 * CollectionChanged subscription from the old collection to the new one and recomputes visibility
 * at once; each later change recomputes it from the sender collection.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors.Flyout;

namespace ChartPanels;

internal sealed class FlyoutButton : Button
{
    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register(
            nameof(Source),
            typeof(INotifyCollectionChanged),
            typeof(FlyoutButton),
            new PropertyMetadata(default(INotifyCollectionChanged)));

    public static readonly DependencyProperty FlyoutControlProperty =
        DependencyProperty.Register(
            nameof(FlyoutControl),
            typeof(FlyoutControl),
            typeof(FlyoutButton),
            new PropertyMetadata(default(FlyoutControl)));

    public INotifyCollectionChanged Source
    {
        get => (INotifyCollectionChanged)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public FlyoutControl FlyoutControl
    {
        get => (FlyoutControl)GetValue(FlyoutControlProperty);
        set => SetValue(FlyoutControlProperty, value);
    }

    public FlyoutButton()
    {
        // Hidden until a non-empty Source is assigned.
        Visibility = Visibility.Collapsed;
    }

    private void OnCollectionChanged(object d, NotifyCollectionChangedEventArgs s)
    {
        Visibility = GetVisibility(d as IEnumerable);
    }

    private static Visibility GetVisibility(IEnumerable? d)
    {
        // A null or empty sequence collapses the button; a single item is enough to show it.
        return d?.OfType<object>().Any() != true
            ? Visibility.Collapsed
            : Visibility.Visible;
    }

    private void ShowFlyout()
    {
        if (FlyoutControl is not { } x)
        {
            return;
        }

        // Set on every hover, so the flyout shows the current Source placed at this button.
        x.Content = Source;
        x.PlacementTarget = this;
        // Opens only if Source is also an IEnumerable<object> with items; a collection of value
        // types does not match this pattern and leaves the flyout closed.
        x.IsOpen = Source is IEnumerable<object> { } list && list.Any();
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs d)
    {
        base.OnPropertyChanged(d);

        if (d.Property == SourceProperty)
        {
            // Subscribe to the new collection and drop the old one, so only the current Source
            // drives visibility.
            if (d.NewValue is INotifyCollectionChanged x)
            {
                x.CollectionChanged += OnCollectionChanged;
            }

            if (d.OldValue is INotifyCollectionChanged y)
            {
                y.CollectionChanged -= OnCollectionChanged;
            }

            Visibility = GetVisibility(d.NewValue as IEnumerable);
        }
    }

    protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs d)
    {
        base.OnMouseEnter(d);
        ShowFlyout();
    }
}
