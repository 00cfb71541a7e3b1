/*
 * Reads the associated element's logical parent when the behavior is attached.
 */
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;

internal sealed class ParentWatchBehavior : Behavior<FrameworkElement>
{
	#region Overrides of Behavior<FrameworkElement>

	protected override void OnAttached()
	{
		base.OnAttached();

		var parent = AssociatedObject.Parent;
	}

	#endregion
}
