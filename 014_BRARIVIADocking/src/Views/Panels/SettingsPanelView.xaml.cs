/*
 * Code-behind for the settings panel view: the constructor loads its XAML, and the class carries a
 * fixed Guid.
 */
using System.Runtime.InteropServices;

namespace BRARIVIA.Docking.Views.Panels
{
    /// <summary>
    /// Interaction logic for SettingsPanelView.xaml
    /// </summary>
    [Guid("A8C25D70-0BAB-4AFD-9330-6D9741AA33DD")]
    public partial class SettingsPanelView
    {
        public SettingsPanelView()
        {
            this.InitializeComponent();
        }
    }
}
