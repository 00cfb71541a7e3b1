/*
 * Items control for toolbar buttons. When a button becomes enabled, its first realized link
 * control becomes the button's command parameter and is watched for mouse-over. When the pointer
 * enters a watched link and the ReplayPlayerViewModel data context has errors, the replay
 * parameters are validated again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

namespace ChartPanels
{
    internal sealed partial class ToolbarItemsControl : ItemsControl
    {
        private readonly DependencyPropertyDescriptor _isMouseOverDescriptor = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(BarItemLinkControl));

        public ToolbarItemsControl()
        {
            InitializeComponent();
        }

        private IBarItemLinkControl GetOkButtonItemLink(BarItem item)
        {
            // Returns null when the item is null or has no link with a created control.
            return item?.Links.FirstOrDefault<BarItemLinkBase>(link => link.LinkControl != null)?.LinkControl;
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not true || sender is not BarButtonItem item)
                return;

            var linkControl = GetOkButtonItemLink(item);
            if (linkControl == null)
                return;

            item.CommandParameter = linkControl;
            // Removing before adding keeps one handler per link control, even when the button is
            // enabled repeatedly.
            _isMouseOverDescriptor.RemoveValueChanged(linkControl, OnIsMouseOverChanged);
            _isMouseOverDescriptor.AddValueChanged(linkControl, OnIsMouseOverChanged);
        }

        private void OnIsMouseOverChanged(object sender, EventArgs e)
        {
            // The pointer leaving a link is ignored, while senders that are not link controls fall
            // through to validation.
            if (sender is IBarItemLinkControl linkControl && !((IInputElement)linkControl).IsMouseOver)
                return;

            if (DataContext is ReplayPlayerViewModel viewModel && viewModel.HasErrors)
                viewModel.ValidateReplayParameters(sender, false, false, false, false);
        }
    }
}
