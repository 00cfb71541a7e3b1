/*
 * Reads and loads one extra workspace parameter of a stated type as object.
 */
using System;

namespace BRARIVIA.Docking.ViewModels.Workspaces
{
	public interface IExtendedWorkspaceParameterWrapper
	{
		Type ParameterType { get; }
		object GetParameter(WorkspaceViewModel workspace);
		void LoadParameter(object parameter, WorkspaceViewModel workspace);
	}
}
