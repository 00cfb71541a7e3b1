/*
 * Expands a property grid row once, when the element it is attached to first loads and its
 * DataContext is a RowData. The handler unsubscribes itself, so later loads do not expand the row
 * again.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.PropertyGrid;
using BRARIVIA.Editors.Extensions;
using System.Windows;

namespace BRARIVIA.Editors.Behaviors
{
    public class IsExpandedBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            var fe = (FrameworkElement)sender;
            fe.Loaded -= AssociatedObject_Loaded;
            // Any other data context leaves the row as it is.
            if (fe.DataContext is RowData rd)
                AssociatedObject_Loaded(rd);
        }

        private void AssociatedObject_Loaded(RowData rd)
        {
            rd.TryExpandRow();
        }
    }
}
