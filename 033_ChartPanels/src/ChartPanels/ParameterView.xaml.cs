using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The docking's parameter view (registered under that name): the panel parameter it is given, in a property grid.
    /// </summary>
    internal sealed partial class ParameterView : UserControl
    {
        public ParameterView()
        {
            InitializeComponent();
        }
    }
}
