using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace BRARIVIA.Editors;

/// <summary>
/// Interaction logic for SelectDirectoryEditor.xaml
/// </summary>
public partial class SelectDirectoryEditor : ButtonEdit
{
    public SelectDirectoryEditor()
    {
        // Loads the XAML that sets up the directory picker button.
        InitializeComponent();
    }
}
