using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The news feeds settings page (NewsFeedsViewModel): the feeds, with add, edit and delete.
    /// </summary>
    [Guid("61933ED7-0D68-4B57-8574-D6D35CBC66A1")]
    internal sealed partial class NewsFeedsSettingsView : UserControl
    {
        public NewsFeedsSettingsView()
        {
            InitializeComponent();
        }
    }
}
