/*
 * Exposes a DevExpress GridControl to code that holds only this service.
 */
using DevExpress.Xpf.Grid;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;

namespace BRARIVIA.Docking.Behaviors
{
	public interface IGridControlService
	{
		GridControl GridControl { get; }
	}
}
