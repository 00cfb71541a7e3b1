using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace BRARIVIA.Editors;

/// <summary>
/// Interaction logic for SelectFileEditor.xaml
/// </summary>
public partial class SelectFileEditor : ButtonEdit
{
    public SelectFileEditor()
    {
        // Loads the XAML that sets up the file picker button.
        InitializeComponent();
    }
}
