/*
 * Code-behind for a string filter user control; the constructor only loads the XAML-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;

namespace BRARIVIA.Editors
{
    public partial class FilterStringEditor : UserControl
    {
        public FilterStringEditor()
        {
            InitializeComponent();
        }
    }
}
