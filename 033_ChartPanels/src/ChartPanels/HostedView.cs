/*
 * User control with a fixed Guid attribute whose constructor only loads its markup-defined
 * content.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;
using BRARIVIA.Attributes;

namespace ChartPanels
{
    [Guid("AA38D843-808B-40E4-B47A-43153F2DA1CA")]
    internal sealed partial class HostedView : UserControl
    {
        public HostedView()
        {
            InitializeComponent();
        }
    }
}
