/*
 * Code-behind for the instrument grid control; its constructor only loads the XAML layout.
 */
namespace ChartPanels
{
    using System.Windows.Controls;

    internal sealed partial class InstrumentGridView : UserControl
    {
        #region Constructors

        public InstrumentGridView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
