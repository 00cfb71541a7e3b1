/*
 * Adds a settable InitialDirectory to the DevExpress open-file dialog service.
 */
using DevExpress.Mvvm;

namespace BRARIVIA.Docking.Behaviors
{
	public interface IOpenFileDialogServiceEx : IOpenFileDialogService
	{
		string InitialDirectory { get; set; }
	}
}
