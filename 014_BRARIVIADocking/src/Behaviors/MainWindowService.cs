/*
 * Extends the current-window service with reading the window's bounds, placement and state into
 * WindowSettings, and with setting the window state.
 */
using System.Windows;
using DevExpress.Mvvm.UI;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;

namespace BRARIVIA.Docking.Behaviors;

/// <summary>
/// Переопределения ссервиса окна с добавлением методов для сохранения/установки размеров окна/состояния окна
/// </summary>
public class MainWindowService : CurrentWindowService, IMainWindowService
{
	WindowSettings IMainWindowService.GetWindowSettings()
	{
		var window = ActualWindow;
		// When no placement is returned, the state falls back to Normal, the normal position to
		// the WPF rectangle, the flags to 0 and the min/max positions to (-1, -1).
		var placement = window.TryGetFixedPlacement(true);
		var rect = new Rect(){X = window.Left, Y = window.Top, Width = window.Width, Height = window.Height};
		return new()
		{
			WPFNormalRect = rect,
			WindowState = placement?.WindowState ?? WindowState.Normal,
			NormalPosition = placement?.NormalPosition ?? rect,
			Flags = placement?.Flags ?? 0,
			MinPosition = placement?.MinPosition ?? new Point(-1, -1),
			MaxPosition = placement?.MaxPosition ?? new Point(-1, -1)
		};
	}

	void IMainWindowService.SetWindowState(WindowState state)
	{
		if (ActualWindow == null) return;
		ActualWindow.WindowState = state;
		// Pumps pending dispatcher work so the state change takes effect before the method
		// returns.
		Dispatcher.DoEvents();
	}
}
