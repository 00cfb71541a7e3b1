// Stand-in for DevExpress.Xpf.Ribbon (DevExpress WPF ribbon): the backstage view, a tab control.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon
{
    public class RibbonPropertyChangedEventArgs : RoutedEventArgs
    {
        public RibbonPropertyChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public delegate void RibbonPropertyChangedEventHandler(object sender, RibbonPropertyChangedEventArgs e);

    public class BackstageViewControl : TabControl
    {
        public event RibbonPropertyChangedEventHandler SelectedTabChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            object newItem = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
            SelectedTabChanged?.Invoke(this, new RibbonPropertyChangedEventArgs(oldItem, newItem));
        }
    }
}
