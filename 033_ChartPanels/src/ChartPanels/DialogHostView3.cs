/*
 * Code-behind for a user control that only loads its XAML markup.
 */
namespace ChartPanels
{
    using System.Windows.Controls;

    internal sealed partial class DialogHostView3 : UserControl
    {
        public DialogHostView3()
        {
            this.InitializeComponent();
        }
    }
}
