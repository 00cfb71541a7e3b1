/*
 * Wraps one layout panel as a service for reading and changing its size, placement, topmost state,
 * activation and visibility. Most members work on the panel's parent float group and its floating
 * window, found from the panel itself. When the panel is docked, these members return null or
 * false, or do nothing. Size changes go to the float group, not the panel, except in SetPosition.
 */
using System.Collections.Immutable;
using System.Runtime;
using System.Windows;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Docking.Platform;
using DevExpress.Xpf.Layout.Core;
using BRARIVIA.Docking.Extensions;
using Dock = DevExpress.Xpf.Docking;
using System.Windows.Threading;
using Threading = System.Threading.Tasks;

namespace BRARIVIA.Docking.Behaviors;



public class CurrentLayoutPanelService : ServiceBaseGeneric<LayoutPanel>, ICurrentLayoutPanelService
{
    string ICurrentLayoutPanelService.GetParentName()
    {
        return AssociatedObject.ParentName;
    }

    public PanelPosition GetPosition()
    {
        var target = AssociatedObject;
        return new PanelPosition()
        {
            ItemWidth = target.ItemWidth,
            FloatSize = target.FloatSize,
            ItemHeight = target.ItemHeight,
        };
    }

    public void SetPosition(PanelPosition position)
    {
        var target = AssociatedObject;
        // BeginInit/EndInit batches the three property changes into one update.
        target.BeginInit();
        target.FloatSize = position.FloatSize;
        target.ItemWidth = position.ItemWidth;
        target.ItemHeight = position.ItemHeight;
        target.EndInit();
    }

    public void SetParentName(string targetName)
    {
        AssociatedObject.ParentName = targetName;
    }

    public bool SetTopmost(bool value)
    {
        return AssociatedObject.SetPanelTopmost(value);
    }

    /// <summary>
    /// A visible panel reports its own topmost state; otherwise the parent float group's state is
    /// used.
    /// </summary>
    bool ICurrentLayoutPanelService.GetTopmost()
    {
        if (AssociatedObject.IsVisible)
        {
            return AssociatedObject.GetPanelTopmost();
        }
        else
        {
            return AssociatedObject.GetParentFloatGroup().GetPanelTopmost();
        }
    }

    public Dock::FloatGroup GetParentFloatGroup()
    {
        return AssociatedObject.GetParentFloatGroup();
    }

    public LayoutPanel GetParentPanel() => AssociatedObject;

    /// <summary>
    /// Null means the panel is not in a float group, which is different from a float group with
    /// zero size.
    /// </summary>
    public Size? TryGetFloatSize()
    {
        var group = AssociatedObject.GetParentFloatGroup();
        if (group is null)
            return null;
        return group.FloatSize;
    }

    /// <summary>
    /// Returns false and changes nothing when the panel is docked.
    /// </summary>
    public bool SetFloatSize(Size size)
    {
        var group = AssociatedObject.GetParentFloatGroup();
        if (group is null)
            return false;
        group.FloatSize = size;
        return true;
    }

    public void Activate()
    {
        // Setting false first makes the true assignment a real change, so activation still fires
        // when the panel is already active.
        AssociatedObject.IsActive = false;
        AssociatedObject.IsActive = true;
        var window = LayoutHelper.FindParentObject<FloatingPaneWindow>(AssociatedObject);
        if (window is null)
            return;
        var group = DockLayoutManager.GetLayoutItem(window.Container) as Dock.FloatGroup;
        if (group is not null)
        {
            // A minimized float window is restored first, so it is not left minimized when it is
            // activated.
            if (group.FloatState == FloatState.Minimized)
                SystemCommands.RestoreWindow(window);
        }
        window.Activate();
    }

    /// <summary>
    /// Unlike Activate, this does nothing for docked panels and never restores a minimized window.
    /// </summary>
    public void ActivateIfFloat()
    {
        var window = LayoutHelper.FindParentObject<FloatingPaneWindow>(AssociatedObject);
        if (window is null)
            return;

        AssociatedObject.IsActive = false;
        AssociatedObject.IsActive = true;
        window.Activate();
    }

    public async Threading.Task ActivateIfFloatAsync(DispatcherPriority priority)
    {
        // Queues ActivateIfFloat at the given priority, and the returned task finishes after it
        // has run.
        await AssociatedObject.Dispatcher.BeginInvoke(ActivateIfFloat, priority);
    }

    public bool SetFloatSizeIfSingle(Size size)
    {
        // Only a floating root item, the top item of its float group, may resize the float group,
        // so a panel sharing a float window cannot resize its neighbours.
        if (AssociatedObject.IsFloatingRootItem)
        {
            return SetFloatSize(size);
        }
        return false;
    }

    void ICurrentLayoutPanelService.InvalidateMeasure()
    {
        AssociatedObject?.InvalidateMeasure();
    }

    /// <summary>
    /// False for docked panels, even when the main window has focus. It reports the floating
    /// window's activity, not the panel's.
    /// </summary>
    public bool GetIsActive()
    {
        var window = LayoutHelper.FindParentObject<FloatingPaneWindow>(AssociatedObject);
        if (window is null)
            return false;
        return window.IsActive;
    }

    public void Show()
    {
        // Opens and shows the parent float group first so the panel does not stay inside a closed
        // or hidden float window.
        var parent = AssociatedObject.GetParentFloatGroup();
        if (parent is not null)
        {
            parent.IsOpen = true;
            parent.Visibility = Visibility.Visible;
        }
        AssociatedObject.Visibility = Visibility.Visible;
    }

    public void Hide()
    {
        // Collapses only the panel and leaves its float group open, which is why Show reopens the
        // group.
        AssociatedObject.Visibility = Visibility.Collapsed;
    }
}
