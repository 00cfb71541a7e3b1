/*
 * Attaches to a GridControl and, whenever the grid is loaded or unloaded, pushes its SelectedItem
 * value back to the source that property is bound to; detaching removes both handlers.
 */
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

public sealed class GridSelectionBehavior : Behavior<GridControl>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject.Loaded += new RoutedEventHandler(OnLoaded);
		AssociatedObject.Unloaded += new RoutedEventHandler(OnUnloaded);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject.Loaded -= new RoutedEventHandler(OnLoaded);
		AssociatedObject.Unloaded -= new RoutedEventHandler(OnUnloaded);
	}

	private void OnUnloaded(object sender, RoutedEventArgs e)
	{
		if (sender is GridControl grid)
		{
			// If SelectedItem has no binding, the null check skips the update.
			grid.GetBindingExpression(DataControlBase.SelectedItemProperty)?.UpdateSource();
		}
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		if (sender is GridControl grid)
		{
			grid.GetBindingExpression(DataControlBase.SelectedItemProperty)?.UpdateSource();
		}
	}
}
