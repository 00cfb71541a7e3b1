/*
 * Behavior for a content control that closes its window on a double-click. Attaching subscribes
 * the double-click handler, and detaching unsubscribes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Native;

namespace ChartPanels;

public sealed class CloseWindowOnDoubleClickBehavior : Behavior<ContentControl>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		base.AssociatedObject.MouseDoubleClick += OnMouseDoubleClick;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		base.AssociatedObject.MouseDoubleClick -= OnMouseDoubleClick;
		base.AssociatedObject.MouseDown -= OnMouseDown;
		base.AssociatedObject.MouseUp -= delegate(object sender, MouseButtonEventArgs args)
		{
			args.Handled = true;
		};
	}

	private void OnMouseDown(object sender, MouseButtonEventArgs e)
	{
		e.Handled = true;
	}

	private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		DependencyObject dependencyObject = sender as DependencyObject;
		if (dependencyObject == null)
		{
			return;
		}
		// The parent chain is searched for a Window first, and Window.GetWindow is used only when
		// that search returns null.
		Window window = LayoutHelper.FindParentObject<Window>(dependencyObject) ?? Window.GetWindow(dependencyObject);
		if (window != null)
		{
			window.Close();
		}
		// The event is marked handled even when no window was found, so the double-click stops
		// here either way.
		e.Handled = true;
	}
}
