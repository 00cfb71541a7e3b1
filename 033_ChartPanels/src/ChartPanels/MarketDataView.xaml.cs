/*
 * Code-behind that loads the "labelMenu" popup menu from resources once and shows it anchored on
 * the parent of a clicked hyperlink.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Bars;

namespace ChartPanels;

internal sealed partial class MarketDataView : UserControl
{
    private readonly PopupMenu _popupMenu;

    public MarketDataView()
    {
        this.InitializeComponent();
        // This runs after InitializeComponent so that the resources declared in XAML can be found.
        this._popupMenu = (PopupMenu)base.FindResource("labelMenu");
    }

    private void OnLinkClick(object sender, RoutedEventArgs eventArgs)
    {
        Hyperlink link = (Hyperlink)sender;
        this._popupMenu.ShowPopup((UIElement)link.Parent);
    }
}
