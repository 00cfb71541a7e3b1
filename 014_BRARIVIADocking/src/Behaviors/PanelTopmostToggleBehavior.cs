/*
 * Passes a ToggleButton's state to the SetPanelTopmost extension: checking it sends true and
 * unchecking it sends false.
 */
using DevExpress.Mvvm.UI.Interactivity;
using System.Windows.Controls.Primitives;

using System.Windows;
using BRARIVIA.Docking.Extensions;

namespace BRARIVIA.Docking.Behaviors
{
	/// <summary>
	/// Поведение для кнопки toggle, которая отображена на панели и задает ей параметр topmost
	/// </summary>
	public class PanelTopmostToggleBehavior : Behavior<ToggleButton>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Checked += Button_Checked;
			AssociatedObject.Unchecked += Button_Unchecked;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			// Removes the same handlers, so a detached button no longer changes the topmost state.
			AssociatedObject.Checked -= Button_Checked;
			AssociatedObject.Unchecked -= Button_Unchecked;
		}

		private void Button_Unchecked(object sender, RoutedEventArgs e)
		{
			AssociatedObject.SetPanelTopmost(false);
		}

		private void Button_Checked(object sender, RoutedEventArgs e)
		{
			AssociatedObject.SetPanelTopmost(true);
		}
	}
}
