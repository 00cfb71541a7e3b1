using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// Логика взаимодействия для GridColumnsView3.xaml
    /// </summary>
    public sealed partial class GridColumnsView3 : UserControl
    {
        /// <summary>
        /// Grid view with six fixed columns.
        /// </summary>
        public GridColumnsView3()
        {
            InitializeComponent();
        }
    }
}
