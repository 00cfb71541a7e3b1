using System.Windows;

namespace BRARIVIA.Docking.ViewModels
{
	/// <summary>
	/// Задаёт размерыдля окна.
	/// </summary>
	public interface IWithDefaultDialogSize
	{
		/// <summary>
		/// Size the settings dialog opens with.
		/// </summary>
		Size DefaultDialogSize { get; }
	}
}
