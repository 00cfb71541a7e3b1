/*
 * Adds to ICurrentWindowService a closed flag, Top, a dialog-result setter and access to the
 * underlying Window.
 */
using System.Windows;
using DevExpress.Mvvm;

namespace BRARIVIA.Docking.Behaviors
{
	public interface ICurrentWindowServiceEx : ICurrentWindowService
	{
		bool IsClosed { get; }
		void Top();
		void SetDialogResult(bool? dialogResult);
        Window GetWindow();
    }
}
