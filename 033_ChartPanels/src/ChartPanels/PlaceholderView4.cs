/*
 * A user control carrying a fixed GUID attribute whose constructor only calls InitializeComponent.
 */
namespace ChartPanels {
    [System.Runtime.InteropServices.Guid("DCA58DEA-36C5-4AA2-AB0E-E65056A786BC")]
    internal sealed partial class PlaceholderView4 : System.Windows.Controls.UserControl {
        public PlaceholderView4() {
            this.InitializeComponent();
        }
    }
}
