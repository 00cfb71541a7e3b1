/*
 * Keeps a TabbedWindowViewModel's IsVisible in step with this control: a new view model set as
 * DataContext receives the current visibility, and each later visibility change is pushed to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class DataContextAwareView : UserControl
    {
        private TabbedWindowViewModel _data;

        public DataContextAwareView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext of another type leaves _data on the previous view model.
            if (e.NewValue is not TabbedWindowViewModel data)
                return;

            data.IsVisible = IsVisible;
            _data = data;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_data != null)
                _data.IsVisible = (bool)e.NewValue;
        }
    }
}
