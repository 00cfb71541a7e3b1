/*
 * User control with no logic of its own; the constructor only loads the markup that defines its
 * content.
 */
using DevExpress.Xpf.Charts;
using BRARIVIA.Attributes;
using BRARIVIA.Platform.Settings.Charting;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class BorderPanelView : UserControl
    {
        public BorderPanelView()
        {
            InitializeComponent();
        }
    }
}
