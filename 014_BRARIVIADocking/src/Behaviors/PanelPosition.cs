/*
 * Holds a panel's floating size and its docked width and height as grid lengths.
 */
using System.Windows;

namespace BRARIVIA.Docking.Behaviors
{
	/// <summary>
	/// Параметры отображения панели
	/// </summary>
	public class PanelPosition
	{
		public Size FloatSize { get; set; }

		public GridLength ItemWidth { get; set; }

		public GridLength ItemHeight { get; set; }
	}
}
