/*
 * Code-behind for the parameter templates list view; it only loads its XAML and carries a fixed
 * Guid.
 */
using System.Runtime.InteropServices;

namespace BRARIVIA.Docking.Views.Panels;

/// <summary>
/// Interaction logic for ParameterTemplatesListView.xaml
/// </summary>
[Guid("78B39D94-CBEA-481D-83DA-BE1464103ECE")]
public partial class ParameterTemplatesListView
{
    public ParameterTemplatesListView()
    {
        InitializeComponent();
    }
}
