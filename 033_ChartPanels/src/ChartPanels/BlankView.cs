/*
 * Code-behind for a plain user control that only loads its markup.
 */
namespace ChartPanels
{
    using System.Windows.Controls;

    public sealed partial class BlankView : UserControl
    {
        public BlankView()
        {
            InitializeComponent();
        }
    }
}
