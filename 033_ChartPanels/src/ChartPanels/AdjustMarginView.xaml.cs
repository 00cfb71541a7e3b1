using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The margin adjustment dialog of a position (AdjustMarginViewModel): the amount to add or remove.
    /// </summary>
    internal sealed partial class AdjustMarginView : UserControl
    {
        public AdjustMarginView()
        {
            InitializeComponent();
        }
    }
}
