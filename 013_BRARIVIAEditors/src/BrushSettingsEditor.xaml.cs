/*
 * Code-behind for a user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace BRARIVIA.Editors;

public partial class BrushSettingsEditor : UserControl
{
	public BrushSettingsEditor()
		=> InitializeComponent();
}
