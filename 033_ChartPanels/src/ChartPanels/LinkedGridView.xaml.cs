/*
 * Code-behind for a view whose navigation requests are opened through NetworkHelper.OpenLink.
 */
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ChartPanels
{
    /// <summary>
    /// Логика взаимодействия для LinkedGridView.xaml
    /// </summary>
    internal sealed partial class LinkedGridView : UserControl
    {
        public LinkedGridView()
        {
            InitializeComponent();
        }

        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            NetworkHelper.OpenLink(e.Uri, false);
        }
    }
}
