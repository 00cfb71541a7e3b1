using System.Windows;
using DevExpress.Xpf.Grid;
using DevExpress.Mvvm.UI.Interactivity;

namespace ChartPanels {
    internal sealed class GridHostBehavior : Behavior<GridControl> {
        protected override void OnAttached() {
            base.OnAttached();
            AttachGrid(AssociatedObject, AssociatedObject.DataContext);
            AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (e.OldValue is IGridHost old) {
                old.GridControl = null;
            }
            var gridControl = (GridControl)sender;
            AttachGrid(gridControl, e.NewValue);
        }

        private void AttachGrid(GridControl gridControl, object value) {
            if (value is IGridHost host) {
                host.GridControl = gridControl;
            }
        }
    }
}
