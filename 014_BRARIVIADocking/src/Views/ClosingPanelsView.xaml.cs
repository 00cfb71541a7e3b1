/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout; the Guid
 * attribute gives the type a fixed identifier.
 */
using DevExpress.Xpf.Docking;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace BRARIVIA.Docking.Views
{
    /// <summary>
    /// Логика взаимодействия для ClosingPanelsView.xaml
    /// </summary>
    [Guid("35C587A9-CCB1-4FAD-A9F5-FEF9658D4143")]
    public partial class ClosingPanelsView : UserControl
    {
        public ClosingPanelsView()
        {
            InitializeComponent();
        }

    }
}
