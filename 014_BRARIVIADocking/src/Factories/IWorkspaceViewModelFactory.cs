/*
 * Creates a workspace view model, either with no settings or from saved WorkspaceSettings.
 */
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Workspaces;

namespace BRARIVIA.Docking.Factories
{
	public interface IWorkspaceViewModelFactory
	{
		WorkspaceViewModel CreateWorkspace();
		WorkspaceViewModel CreateWorkspace(WorkspaceSettings settings);
	}
}
