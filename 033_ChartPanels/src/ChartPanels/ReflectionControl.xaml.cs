/*
 * Code-behind for a dialog host control that only loads its XAML content.
 */
namespace ChartPanels
{
    using System.Windows;
    using System.Windows.Controls;

    internal sealed partial class
        DialogHostView :
        UserControl
    {
        public DialogHostView()
        {
            this.InitializeComponent();
        }
    }
}
