using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The logs level page: the loggers (DeferredItemsViewModel).
    /// </summary>
    [Guid("E5E27D96-9B72-4796-952C-7E8B7CA0052B")]
    internal sealed partial class LogsSettingsView : UserControl
    {
        public LogsSettingsView()
        {
            InitializeComponent();
        }
    }
}
