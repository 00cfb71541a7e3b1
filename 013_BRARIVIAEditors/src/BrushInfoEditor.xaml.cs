/*
 * Code-behind for a user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;
using DevExpress.Xpf.PropertyGrid;

namespace BRARIVIA.Editors;

public partial class BrushInfoEditor : UserControl
{
	public BrushInfoEditor()
		=> InitializeComponent();
}
