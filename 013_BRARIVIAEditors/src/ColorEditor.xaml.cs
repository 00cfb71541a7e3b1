/*
 * Derives from PopupColorEdit; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace BRARIVIA.Editors;

public partial class ColorEditor : PopupColorEdit
{
	public ColorEditor()
		=> InitializeComponent();
}
