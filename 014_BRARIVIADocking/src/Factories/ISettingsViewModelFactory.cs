/*
 * Creates the settings view model for a given panel.
 */
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;

namespace BRARIVIA.Docking.Factories
{
	public interface ISettingsViewModelFactory
	{
		ISettingsViewModel CreateSettings(IPanelViewModel panel);
	}
}
