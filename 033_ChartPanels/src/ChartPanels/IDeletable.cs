/*
 * An item that can be deleted either by a direct call or through a bindable command.
 */
using System.Windows.Input;

namespace ChartPanels;

internal interface IDeletable
{
	void Delete();

	ICommand DeleteCommand { get; }
}
