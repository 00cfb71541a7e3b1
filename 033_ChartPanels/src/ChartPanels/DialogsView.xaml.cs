using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The connector type selection (ConnectorSelectionViewModel): a search box, the connector types by group, and Next for the one selected.
    /// </summary>
    internal sealed partial class DialogsView : UserControl
    {
        public DialogsView()
        {
            InitializeComponent();
        }
    }
}
