/*
 * Builds panel view models from a PanelConfig. CreatePanel can skip view setup when initializeView
 * is false, so InitializeView can be called separately.
 */
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;

namespace BRARIVIA.Docking.Factories
{
	public interface IPanelViewModelFactory
	{
		IPanelViewModel CreateSinglePanel(PanelConfig config, object parentViewModel);
		IPanelViewModel CreatePanel(PanelConfig config, WorkspaceViewModel parentViewModel, bool initializeView = true);
		void InitializeView(PanelConfig config, IPanelViewModel panel);
	}
}
