/*
 * Code-behind for a generic filter user control; its constructor only loads the layout defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace BRARIVIA.Editors
{
    public partial class FilterEditorGeneric : UserControl
    {
        public FilterEditorGeneric()
        {
            InitializeComponent();
        }

    }
}
