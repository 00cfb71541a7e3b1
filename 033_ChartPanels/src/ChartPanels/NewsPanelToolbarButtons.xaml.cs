/*
 * Code-behind for the news panel's toolbar; the constructor only loads the markup, so the refresh
 * button is defined there.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The news panel's toolbar: refresh.
    /// </summary>
    [Guid("A64D1BB8-E67A-49FE-AC4B-0CBF7A0D1BCB")]
    internal sealed partial class NewsPanelToolbarButtons : UserControl
    {
        public NewsPanelToolbarButtons()
        {
            InitializeComponent();
        }
    }
}
