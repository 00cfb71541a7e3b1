using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// A panel's caption: the title it is given.
    /// </summary>
    [Guid("E1509E23-D62B-4E91-81E8-8E6CB696F15B")]
    internal sealed partial class CaptionView : UserControl
    {
        public CaptionView()
        {
            InitializeComponent();
        }
    }
}
