/*
 * User control code-behind that only loads its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ChartPanels
{
    public sealed partial class TemplateHostView : UserControl
    {
        public TemplateHostView()
        {
            InitializeComponent();
        }
    }
}
