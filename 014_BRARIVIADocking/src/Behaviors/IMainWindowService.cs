/*
 * Reads the main window's settings and sets its WindowState.
 */
using BRARIVIA.Docking.Settings;
using System.Windows;


namespace BRARIVIA.Docking.Behaviors
{
	public interface IMainWindowService
	{
		WindowSettings GetWindowSettings();
		void SetWindowState(WindowState state);
	}
}
