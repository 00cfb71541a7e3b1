/*
 * Code-behind for the closing-workspace view, with a fixed GUID and a load handler for the name
 * box.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Utils.Common;

namespace BRARIVIA.Docking.Views.Workspaces
{
	[Guid("531CDBD3-9F49-4BBA-8A05-D468D0266A17")]
	public partial class ClosingWorkspaceView : UserControl
	{
		public ClosingWorkspaceView()
		{
			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Blank or whitespace text ends the handler early, so only a name box that already
			// holds text gets keyboard focus.
			if (StringExtensions.IsNullOrWhiteSpace(WorkspaceNameEdit.Text))
				return;

			WorkspaceNameEdit.Focus();
		}
	}
}
