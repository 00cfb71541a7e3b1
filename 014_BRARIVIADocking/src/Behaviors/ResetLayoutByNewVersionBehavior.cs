using DevExpress.Xpf.Core.Serialization;
using DevExpress.Mvvm.UI.Interactivity;
using System.Windows;

namespace BRARIVIA.Docking.Behaviors
{
	/// <summary>
	/// Это поведени сделано, чтобы если версия разметки, которая хранится, отличается от версии в XAML, то загружается потом версия из XAML
	/// Если не сделать поведение и у нас в XAML поменяются панели, то комманда "вернуть разметку по умолчанию" не будет работать
	/// После добавления поведения - все ок
	/// </summary>
	public class ResetLayoutByNewVersionBehavior : Behavior<FrameworkElement>
	{
		protected override void OnAttached() {
			base.OnAttached();
			// The handler is tied to this element so it only judges layouts restored into it.
			DXSerializer.AddBeforeLoadLayoutHandler(AssociatedObject, OnBeforeLoadLayout);
		}

		protected override void OnDetaching() {
			base.OnDetaching();
			DXSerializer.RemoveBeforeLoadLayoutHandler(AssociatedObject, OnBeforeLoadLayout);
		}

		/// <summary>
		/// Нам не нужно проверять версии. В эвент лоада разметку, если сахраненная версия отличается от нынешней, то ему будет возвращен false и мы не будем загружать больше разметку из файла
		/// </summary>
		private void OnBeforeLoadLayout(object sender, BeforeLoadLayoutEventArgs e) {
			// The sender is treated as the element whose current layout version is compared.
			var frameworkElement = (DependencyObject)sender; 
					
			// A stored layout is applied only when its version equals the version declared now, so
			// after the XAML version changes old files are skipped and the XAML layout stays.
			e.Allow = e.RestoredVersion == DXSerializer.GetLayoutVersion(frameworkElement);
			// Marking the event handled keeps other before-load handlers from overriding this
			// decision.
			e.Handled = true;
		}
	}
}
