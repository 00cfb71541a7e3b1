/*
 * Inputs for showing a panel; only ApplicationName can be set, and the rest are read-only.
 */
using BRARIVIA.Docking.ViewModels.Panels;

namespace BRARIVIA.Docking.Providers
{
	public interface IShowPanelConfig
	{
		object ParentViewModel { get; }
		string ApplicationName { get; set; }
		string TargetName { get; }
		object Parameter { get; }
		PanelParameter PanelParameter { get; }
	}
}
