/*
 * Loads an old-format workspace file into a WorkspaceViewModel and exposes a filter string for
 * such files.
 */
using BRARIVIA.Docking.ViewModels.Workspaces;
using System.Threading.Tasks;

namespace BRARIVIA.Docking.Providers
{
	public interface IOldWorkspaceLoader
	{
		string OldFileFilter {get;}
		Task LoadToAsync(WorkspaceViewModel workspace, string filePath);
	}
}
