/*
 * Attaches to a dependency object and writes a SolidColorBrush made from Color into whichever
 * dependency property is named by Property. OnAttached and the change callbacks of both properties
 * all go through SetCorrectProperty, so the target updates whenever either value changes after
 * attachment. Detaching clears the current target.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.Mvvm.UI.Interactivity;

public sealed class BackgroundColorBehavior : Behavior<DependencyObject>
{
    public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(BackgroundColorBehavior), new PropertyMetadata(default(Color), OnPropertyChanged));

    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((BackgroundColorBehavior)d).SetCorrectProperty();
    }

    public Color Color
    {
        get => (Color)GetValue(BackgroundColorBehavior.ColorProperty);
        set => SetValue(BackgroundColorBehavior.ColorProperty, value);
    }

    public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Property", typeof(DependencyProperty), typeof(BackgroundColorBehavior), new PropertyMetadata(null, OnPropertyPropertyChanged));

    private static void OnPropertyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((BackgroundColorBehavior)d).SetCorrectProperty();
    }

    public DependencyProperty Property
    {
        get => (DependencyProperty)GetValue(BackgroundColorBehavior.TargetProperty);
        set => SetValue(BackgroundColorBehavior.TargetProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        SetCorrectProperty();
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        // Only the current target is cleared; a property that was the target earlier and was
        // replaced while attached keeps its brush.
        if (Property != null)
            AssociatedObject.ClearValue(Property);
    }

    /// <summary>
    /// Does nothing until attached and a target is set. A Color equal to default(Color) removes the
    /// local value instead of setting a brush.
    /// </summary>
    private void SetCorrectProperty()
    {
        if (AssociatedObject == null || Property == null)
            return;
        if (Color != default(Color))
            AssociatedObject.SetValue(Property, new SolidColorBrush(Color));
        else AssociatedObject.ClearValue(Property);
    }
}
