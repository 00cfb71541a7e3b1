using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// Логика взаимодействия для StaticContentView.xaml
    /// </summary>
    public sealed partial class StaticContentView : UserControl
    {
        /// <summary>
        /// Empty view whose content is supplied by its users.
        /// </summary>
        public StaticContentView()
        {
            InitializeComponent();
        }
    }
}
