/*
 * Supplies the ContentControl side of the base loading behavior: it reads and writes Content and
 * defers content swaps through the dispatcher. While a swap is pending, the attached IsLoading
 * flag on the control is set to true.
 */
namespace BRARIVIA.Docking.Controls;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BRARIVIA;
using BRARIVIA.Docking;
using BRARIVIA.Docking.Behaviors;

internal sealed
class ContentControlLoadingBehavior :
    ContentLoadingBehaviorBase<ContentControl>
{
    #region Dependency Properties

    /// <summary>
    /// An attached bool that defaults to false. It is true from a selection change until the queued
    /// reset runs.
    /// </summary>
    public static readonly
        DependencyProperty IsLoadingProperty =
            DependencyProperty.RegisterAttached(@"IsLoading", typeof(bool), typeof(ContentControlLoadingBehavior), new PropertyMetadata(false));

    public static
        void SetIsLoading(DependencyObject element, bool value)
    {
        element.SetValue(ContentControlLoadingBehavior.IsLoadingProperty, value);
    }

    public static
        bool GetIsLoading(DependencyObject element)
    {
        return (bool)element.GetValue(ContentControlLoadingBehavior.IsLoadingProperty);
    }

    #endregion Dependency Properties

    protected override
        object GetValue(ContentControl item)
    {
        return item.Content;
    }

    protected override
        void SelectedObjectOnChanged(ContentControl item, object? value)
    {
        // ReSharper disable JoinDeclarationAndInitializer
        object? valueCopy;
        // ReSharper restore JoinDeclarationAndInitializer

        valueCopy = value;
        // The flag is set at once. ContextIdle has a lower priority than Background, so the reset
        // to false is queued behind the content assignment and only runs after it.
        ContentControlLoadingBehavior.SetIsLoading(item, true);

        var dispatcher = item.Dispatcher;
        dispatcher.BeginInvoke(new Action<ContentControl, object>(this.SetValue), DispatcherPriority.Background, item, valueCopy);
        dispatcher.BeginInvoke(new Action<ContentControl>(control => ContentControlLoadingBehavior.SetIsLoading(control, false)), DispatcherPriority.ContextIdle, item);
    }

    protected override
        void SetValue(ContentControl item, object value)
    {
        // Values that are not FrameworkElements end up as null Content.
        item.Content = value as FrameworkElement;
    }
}
