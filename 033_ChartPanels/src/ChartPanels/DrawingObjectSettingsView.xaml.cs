using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The settings dialog of a drawing object (DrawingObjectEditorViewModel): a settings grid over it and its commands.
    /// </summary>
    internal sealed partial class DrawingObjectSettingsView : UserControl
    {
        public DrawingObjectSettingsView()
        {
            InitializeComponent();
        }
    }
}
