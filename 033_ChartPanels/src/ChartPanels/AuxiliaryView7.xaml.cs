using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// A docking view the program registers and its dialogs open by key: it shows the view model it is given.
    /// </summary>
    internal sealed partial class AuxiliaryView7 : UserControl
    {
        public AuxiliaryView7()
        {
            InitializeComponent();
        }
    }
}
