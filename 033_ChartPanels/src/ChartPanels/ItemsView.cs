/*
 * Items control whose content comes from its XAML markup, loaded in the constructor.
 */
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class ItemsView : ItemsControl
{
    public ItemsView()
    {
        InitializeComponent();
    }
}
