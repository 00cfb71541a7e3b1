/*
 * An ItemsControl whose constructor only loads its XAML content.
 */
namespace ChartPanels {
    internal sealed partial class ItemsHost : System.Windows.Controls.ItemsControl {
        public ItemsHost() {
            this.InitializeComponent();
        }
    }
}
