using System.Windows;

namespace BRARIVIA.Docking.ViewModels
{
	/// <summary>
	/// Обобщённый интерфейс для окон настроек.
	/// </summary>
	public interface ISettingsViewModel : IWithDefaultDialogSize
	{
		/// <summary>
		/// Режим поверх всех окон для панели.
		/// </summary>
		bool Topmost { get; set; }
	}
}
