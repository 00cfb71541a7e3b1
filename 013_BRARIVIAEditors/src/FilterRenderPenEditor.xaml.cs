/*
 * Code-behind for a render pen filter user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace BRARIVIA.Editors
{
    public partial class FilterRenderPenEditor : UserControl
    {
        public FilterRenderPenEditor()
        {
            InitializeComponent();
        }
    }
}
