/*
 * Extends IDialogService with PreShowCommand and PostShowCommand and with getters for the owner
 * and window style. It also adds a ShowDialog overload that takes an explicit owner window and a
 * parent view model and returns the chosen UICommand.
 */
using System.Collections.Generic;
using DevExpress.Mvvm;
using System.Windows;
using System.Windows.Input;

namespace BRARIVIA.Docking.Behaviors
{
	public interface IDialogServiceEx : IDialogService
	{
		ICommand PreShowCommand { get; }

		ICommand PostShowCommand { get; }

		Window GetOwner();
		Style GetWindowStyle();
		UICommand ShowDialog(Window owner,
							IEnumerable<UICommand> dialogCommands,
							string title, string documentType,
							object viewModel, object parameter, object parentViewModel);
	}
}
