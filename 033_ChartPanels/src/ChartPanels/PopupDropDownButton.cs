/*
 * A drop-down button that, on each left click, anchors a PopupMenu content below itself before the
 * base click handling runs; other popup content is left as it is.
 */
namespace ChartPanels
{
	using System.Windows;
	using System.Windows.Controls;
	using DevExpress.Xpf.Core;
	using DevExpress.Xpf.Editors;
	using DevExpress.Xpf.Editors.Settings;

	using Utils.Common.Logging;

	public sealed class PopupDropDownButton : DropDownButton
	{
		#region Protected methods

		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			var menu = this.PopupContent as DevExpress.Xpf.Bars.PopupMenu;

			if (menu != null)
			{
				menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
				menu.PlacementTarget = this;
			}

			base.OnMouseLeftButtonDown(e);
		}

		#endregion
	}
}
