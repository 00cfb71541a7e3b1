/*
 * Code-behind for a button-edit control that only loads its XAML content.
 */
namespace ChartPanels
{
    using System.Windows;
    using System.Windows.Controls;

    internal sealed partial class ButtonEditView :
            UserControl
    {
        public ButtonEditView()
        {
            this.InitializeComponent();
        }
    }
}
