/*
 * User control whose root grid handler forwards every mouse button press to
 * TemplateItemsView.ShowImageCommand, passing the sender as parameter and this view as target.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ChartPanels
{
    public sealed partial class MouseCommandView : UserControl
    {
        public MouseCommandView()
        {
            InitializeComponent();
        }

        private void RootGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TemplateItemsView.ShowImageCommand.Execute(sender, this);
        }
    }
}
