/*
 * Attached to a split button, this behavior adds bindings for two routed commands on panel view
 * models. One command activates a panel. The other moves the panel back into the root group of the
 * active workspace's dock layout and shows it. Each time the button's popup opens, every menu item
 * gets the button as command target and the button's Tag as parameter, so the commands route to
 * these bindings. Either command can run only on a visible panel view model.
 */
namespace ChartPanels;

using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using System;
using System.Linq;
using System.Windows.Input;

internal sealed class PanelCommandsBehavior : Behavior<BarSplitButtonItem>
{
	/// <summary>
	/// The commands are static and shared; each instance binds them on its own button.
	/// </summary>
	private static readonly RoutedCommand _activatePanelCommand = new RoutedCommand(EmbeddedStringLoader.Lookup(1805332476), typeof(PanelCommandsBehavior));

	private static readonly RoutedCommand _dockPanelCommand = new RoutedCommand(EmbeddedStringLoader.Lookup(1805332432), typeof(PanelCommandsBehavior));

	public static RoutedCommand ActivatePanelCommand => _activatePanelCommand;

	public static RoutedCommand DockPanelCommand => _dockPanelCommand;

	protected override void OnAttached()
	{
		PopupBase popupBase = default;

		base.OnAttached();

		// Only a PopupBase popup is hooked, so with any other popup the menu items are not
		// retargeted.
		PopupBase popupControl = base.AssociatedObject.PopupControl as PopupBase;

		if (popupControl is not null)
		{
			popupBase = popupControl;
			popupBase.Opened += OnPopupOpened;
		}

		base.AssociatedObject.CommandBindings.AddRange(new System.Collections.Generic.List<CommandBinding>
		{
			new CommandBinding(ActivatePanelCommand, delegate (object sender, ExecutedRoutedEventArgs e)
			{
				((IPanelViewModel)e.Parameter).Activate();
			}, OnCanExecutePanelCommand),
			new CommandBinding(DockPanelCommand, OnDockPanelExecuted, delegate (object sender, CanExecuteRoutedEventArgs e)
			{
				var panelViewModel = e.Parameter as IPanelViewModel;

				if (panelViewModel is not null)
				{
					e.CanExecute = panelViewModel.IsVisible;
				}
				else
				{
					e.CanExecute = false;
				}
			})
		});
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();

		System.Collections.Generic.IEnumerable<CommandBinding> commandBindings = base.AssociatedObject.CommandBindings.OfType<CommandBinding>();
		Func<CommandBinding, bool> func = delegate (CommandBinding binding)
		{
			return binding.Command.Equals(DockPanelCommand) || binding.Command.Equals(ActivatePanelCommand);
		};

		// ToArray takes a snapshot first, so the collection is not changed while it is being
		// enumerated.
		foreach (CommandBinding item in commandBindings.Where(func).ToArray())
		{
			base.AssociatedObject.CommandBindings.Remove(item);
		}

		PopupBase popupBase = base.AssociatedObject.PopupControl as PopupBase;

		if (popupBase is not null)
			popupBase.Opened -= OnPopupOpened;
	}

	private void OnPopupOpened(object sender, EventArgs e)
	{
		// The sender must be a PopupMenu whose parent is a BarItem; anything else throws
		// InvalidCastException.
		var popupMenu = (PopupMenu)sender;
		var barItem = (BarItem)popupMenu.Parent;

		var items = popupMenu.Items.OfType<BarItem>();

		foreach (BarItem item in items)
		{
			item.CommandParameter = barItem.Tag;
			item.CommandTarget = barItem;
		}
	}

	private void OnDockPanelExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		var iPanelViewModel = (IPanelViewModel)e.Parameter;
		WorkspaceViewModel workspaceViewModel = iPanelViewModel.Resolve<BRARIVIA.Docking.Providers.ISession>().ActiveWorkspace;

		// The panel is removed, renamed to the root group and added back, in that order.
		workspaceViewModel.PanelsSource.Remove(iPanelViewModel);

		var currentDockLayoutManagerService = ((DevExpress.Mvvm.ISupportServices)workspaceViewModel).ServiceContainer.GetService<BRARIVIA.Docking.Behaviors.ICurrentDockLayoutManagerService>(DevExpress.Mvvm.ServiceSearchMode.PreferLocal);

		iPanelViewModel.TargetName = currentDockLayoutManagerService.GetOrCreateRootGroupName();
		workspaceViewModel.PanelsSource.Add(iPanelViewModel);

		iPanelViewModel.IsVisible = true;
	}

	private void OnCanExecutePanelCommand(object sender, CanExecuteRoutedEventArgs e)
	{
		var panelViewModel = e.Parameter as IPanelViewModel;

		// A null or non-panel parameter disables the command, and so does a hidden panel.
		e.CanExecute = panelViewModel is not null && panelViewModel.IsVisible;
	}
}
