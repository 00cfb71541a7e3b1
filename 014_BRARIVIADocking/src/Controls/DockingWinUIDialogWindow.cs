/*
 * A dialog window whose default footer takes its items panel from the window's CommandButtonsPanel
 * property, bound one way, so that property controls how the footer's command buttons are laid
 * out.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.WindowsUI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BRARIVIA.Docking.Controls
{
	public class DockingWinUIDialogWindow : WinUIDialogWindow
	{
		protected override DialogButtonsControl CreateDefaultFooter()
		{
			var defaultFooter = base.CreateDefaultFooter();

			defaultFooter.SetBinding(ItemsControl.ItemsPanelProperty, new Binding { Path = new PropertyPath(CommandButtonsPanelProperty), Source = this, Mode = BindingMode.OneWay });

			return defaultFooter;
		}
	}
}
