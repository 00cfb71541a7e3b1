using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The alerts panel's toolbar: the notifiers' settings.
    /// </summary>
    [Guid("A199EB14-33E6-475F-A117-92DE934DCD6A")]
    internal sealed partial class AlertPanelToolbarButtons : UserControl
    {
        public AlertPanelToolbarButtons()
        {
            InitializeComponent();
        }
    }
}
