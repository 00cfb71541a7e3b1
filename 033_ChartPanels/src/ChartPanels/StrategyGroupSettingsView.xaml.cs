using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The strategy group settings dialog (StrategyTemplateDialogViewModel): save as a template, and OK.
    /// </summary>
    internal sealed partial class StrategyGroupSettingsView : UserControl
    {
        public StrategyGroupSettingsView()
        {
            InitializeComponent();
        }
    }
}
