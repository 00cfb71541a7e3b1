/*
 * User control with a fixed Guid attribute; its constructor only loads the markup-defined content.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using BRARIVIA.Attributes;

namespace ChartPanels
{
    [Guid("11102A2F-7D4F-4DBA-90F4-0E6E1978E60C")]
    internal sealed partial class GridColumnsView5 : UserControl
    {
        public GridColumnsView5()
        {
            InitializeComponent();
        }
    }
}
