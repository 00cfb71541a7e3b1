using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The news common settings page: the settings in a property grid.
    /// </summary>
    [Guid("7A02EA5E-B024-4C24-8729-14F5AFB3E363")]
    internal sealed partial class NewsCommonSettingsView : UserControl
    {
        public NewsCommonSettingsView()
        {
            InitializeComponent();
        }
    }
}
