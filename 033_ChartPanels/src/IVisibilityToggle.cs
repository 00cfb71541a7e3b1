/*
 * Read-only visibility flag with a Toggle call and a command for showing or hiding.
 */
using System.Windows.Input;

internal interface IVisibilityToggle
{
	bool IsVisible { get; }

	void Toggle();

	ICommand ShowHideCommand { get; }
}
