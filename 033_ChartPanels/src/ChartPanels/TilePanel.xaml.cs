/*
 * Items control whose code-behind only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class TilePanel : ItemsControl
    {
        public TilePanel()
        {
            InitializeComponent();
        }
    }
}
