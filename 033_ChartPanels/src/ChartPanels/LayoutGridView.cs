using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// Логика взаимодействия для LayoutGridView.xaml
    /// </summary>
    internal sealed partial class LayoutGridView : UserControl
    {
        /// <summary>
        /// Layout host holding a single named grid.
        /// </summary>
        public LayoutGridView()
        {
            InitializeComponent();
        }
    }
}
