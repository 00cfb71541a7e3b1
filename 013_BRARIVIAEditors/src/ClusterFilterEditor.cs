/*
 * Partial user control whose constructor only loads its generated component content.
 */
using System.Windows.Controls;

namespace BRARIVIA.Editors;

public partial class ClusterFilterEditor : UserControl
{
	public ClusterFilterEditor()
		=> InitializeComponent();
}
