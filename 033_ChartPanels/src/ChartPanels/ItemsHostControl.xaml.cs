using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// Логика взаимодействия для ItemsHostControl.xaml
    /// </summary>
    internal sealed partial class ItemsHostControl : ItemsControl
    {
        /// <summary>
        /// Bare items control; items and their templates come from its users.
        /// </summary>
        public ItemsHostControl()
        {
            InitializeComponent();
        }
    }
}
