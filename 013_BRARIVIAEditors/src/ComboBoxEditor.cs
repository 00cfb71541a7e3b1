/*
 * Derives from ComboBoxEdit; the constructor only loads the XAML-defined content.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Editors;
using Utils.Common.Linq;

namespace BRARIVIA.Editors;

public partial class ComboBoxEditor : ComboBoxEdit
{
	public ComboBoxEditor()
		=> InitializeComponent();
}
