/*
 * Import choices: none, cancel, close current (optionally saving), or merge.
 */
namespace BRARIVIA.Docking.ViewModels.Workspaces
{
	public enum ImportWorkspaceAction
	{
		None,
		Cancel,
		CloseCurrent,
		CloseAndSaveCurrent,
		Merge
	}
}
