/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace BRARIVIA.Editors;

public partial class FilterColorEditor : UserControl
{
    public FilterColorEditor()
    {
        InitializeComponent();
    }
}
