/*
 * Code-behind for the logs panel's toolbar; the constructor only loads the markup, so all content
 * lives there.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The logs panel's toolbar.
    /// </summary>
    [Guid("EC51CDBF-CFC4-45D4-8C4E-4F26ACEB9C53")]
    internal sealed partial class ItemListView : UserControl
    {
        public ItemListView()
        {
            InitializeComponent();
        }
    }
}
