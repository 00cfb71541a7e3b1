/*
 * Code-behind that takes its WorkspacesListViewModel through the constructor.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;
using BRARIVIA.Docking.ViewModels.Workspaces;

namespace BRARIVIA.Docking.Views.Workspaces
{
	[Guid("01603BDB-112A-4A1E-BFAF-DABEFB7576B6")]
	public partial class WorkspacesListView : UserControl
	{
		public WorkspacesListView(WorkspacesListViewModel viewModel)
		{
			InitializeComponent();
			// Assigned after InitializeComponent, once the XAML's elements exist to bind.
			DataContext = viewModel;
		}
	}
}
