using DevExpress.Mvvm;
using System.Collections.Generic;

namespace BRARIVIA.Docking.ViewModels
{
	/// <summary>
	/// Предоставялет склдку источников кнопок для панели заголовка
	/// </summary>
	public interface IHeaderCommandsSource
	{
		/// <summary>
		/// Предоставляет источник для кнопок доступных в заголовке.
		/// </summary>
		IEnumerable<UICommand> HeaderCommandsSource { get; }
	}
}
