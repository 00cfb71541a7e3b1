/*
 * Items control whose code-behind only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class ItemsListView : ItemsControl
    {
        public ItemsListView()
        {
            InitializeComponent();
        }
    }
}
