/*
 * Binds the Clone and Settings routed commands on a LayoutPanel and forwards each execution to the
 * panel's DataContext view model, passing the command parameter to TryExecute. Bindings are added
 * when the behavior attaches, and on detach only these two commands' bindings are removed.
 */
using BRARIVIA.Docking.ViewModels.Panels;

using System.Linq;
using System.Windows.Input;

using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors.Helpers;

namespace BRARIVIA.Docking.Behaviors
{
	/// <summary>
	/// Код сделан по подобию TileViewCommandsBehavior.cs из файла
	/// https://github.com/DevExpress-Examples/DevExpress-MVVM-Demos-PivotGridTileView/blob/21.1.2%2B/CS/SampleApplication/Views/TileView/TileViewCommandsBehavior.cs
	/// чтобы не подключать большую dll-ку
	/// </summary>
	public class PanelCommandsBehavior : Behavior<LayoutPanel>
	{
		protected override void OnAttached() {
			base.OnAttached();

			AssociatedObject.CommandBindings.Add(new CommandBinding(PanelCommands.Clone, ExecuteClone));
			AssociatedObject.CommandBindings.Add(new CommandBinding(PanelCommands.Settings, ExecuteSettings));
		}

		protected override void OnDetaching() {
			base.OnDetaching();

			RoutedCommand[] commands = new RoutedCommand[] {
				PanelCommands.Clone,
				PanelCommands.Settings,
			};
			// The bindings are copied to an array first, so removing entries does not alter the
			// collection being enumerated.
			foreach(var commandBinding in AssociatedObject.CommandBindings.OfType<CommandBinding>().ToArray()) {
				if(commands.Contains(commandBinding.Command))
					AssociatedObject.CommandBindings.Remove(commandBinding);
			}
		}

		private void ExecuteClone(object sender, ExecutedRoutedEventArgs e) {
			// Clone needs the concrete PanelViewModel, so other IPanelViewModel implementations
			// are ignored here.
			PanelViewModel vm = GetViewModel(sender) as PanelViewModel;
			if(vm != null) {
				 vm.ClonePanelCommand.TryExecute(e.Parameter);
			}
		}

		private void ExecuteSettings(object sender, ExecutedRoutedEventArgs e) {
			IPanelViewModel vm = GetViewModel(sender);
			if(vm != null) {
				vm.SettingsCommand.TryExecute(e.Parameter);
			}
		}

		private IPanelViewModel GetViewModel(object sender) {
			LayoutPanel panel = sender as LayoutPanel;
			if(panel != null) {
				// Returns null when the sender is not a LayoutPanel or its DataContext lacks
				// IPanelViewModel, and callers then do nothing.
				return panel.DataContext as IPanelViewModel;
			}
			return null;
		}
	}
}
