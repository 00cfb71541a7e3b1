/*
 * Wraps a docking layout manager as a service so callers can drive it without touching the control
 * directly. Most members forward to the attached manager, but a few add their own steps: creating
 * uniquely named float groups, making sure a docked root tab group exists, loading a serialized
 * layout and re-showing floating windows on the taskbar. Serialization stays off on the manager
 * except while a layout string is being loaded. The begin/end pairs for update and init are passed
 * straight through, so callers must keep them balanced.
 */
using System.Collections.Immutable;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Layout.Core;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Helpers;
using BRARIVIA.Docking.Views.Panels;
using Dock = DevExpress.Xpf.Docking;

namespace BRARIVIA.Docking.Behaviors;

public partial class CurrentDockLayoutManagerService : ServiceBaseGeneric<DockLayoutManager>, ICurrentDockLayoutManagerService
{
    /// <summary>
    /// Layout version tag for callers, defaulting to "v0"; nothing in this class reads it.
    /// </summary>
    public static readonly DependencyProperty LayoutVersionProperty = DependencyProperty.Register(
        nameof(LayoutVersion), typeof(string), typeof(CurrentDockLayoutManagerService),
        new PropertyMetadata("v0"));
    public string LayoutVersion
    {
        set => SetValue(LayoutVersionProperty, value);
        get => (string)GetValue(LayoutVersionProperty);
    }

    /// <summary>
    /// Window exposed to callers as the owner; this class only stores it.
    /// </summary>
    public static readonly DependencyProperty OwnerWindowProperty = DependencyProperty.Register(
       nameof(OwnerWindow), typeof(Window), typeof(CurrentDockLayoutManagerService),
       new PropertyMetadata(null));
    public Window OwnerWindow
    {
        set => SetValue(OwnerWindowProperty, value);
        get => (Window)GetValue(OwnerWindowProperty);
    }

    void ICurrentDockLayoutManagerService.EndInit()
    {
        AssociatedObject.EndInit();
    }

    public FloatGroup CreateNewFloatGroup(bool isVisible = true)
    {
        // The GUID suffix keeps every float group name unique, so items can be looked up by name.
        // When not visible the group is Hidden, not Collapsed.
        var result = new CustomFloatGroup()
        {
            Name = $"FloatGroup{Guid.NewGuid()}",
            Visibility = isVisible ? Visibility.Visible : Visibility.Hidden,
        };

        AssociatedObject.FloatGroups.Add(result);

        return result;
    }

    public string GetRootGroupName() => AssociatedObject.LayoutRoot.Name;

    /// <summary>
    /// Returns the name of a tab group that is docked in the main layout. If "GroupRootDefault" is
    /// missing, floating, auto-hidden or inside a float group, a new tab group takes that name. For
    /// example, if that group was dragged into a float window, it is renamed "Group&lt;guid&gt;"
    /// and stays where it is, while a fresh group named "GroupRootDefault" becomes the only child
    /// of a new root and is returned.
    /// </summary>
    public string GetOrCreateRootGroupName()
    {
        var target = AssociatedObject.GetItem("GroupRootDefault");

        if (target is null || target.IsFloating || target.IsFloatingRootItem
            || target.IsAutoHidden || target.GetParentFloatGroup() is not null)
        {
            if (target is not null)
                target.Name = $"Group{Guid.NewGuid()}";

            var group = new TabbedGroup()
            {
                AllowClose = false,
                Name = "GroupRootDefault",
                DestroyOnClosingChildren = false,
            };

            // Replaces the whole layout root, not just adding to it.
            AssociatedObject.LayoutRoot = new LayoutGroup();
            AssociatedObject.LayoutRoot.Add(group);
            target = group;
        }

        return target.Name;
    }

    public LayoutGroup RootGroup => AssociatedObject.LayoutRoot;

    void ICurrentDockLayoutManagerService.SetOwnsFloatWindows(bool c)
    {
        AssociatedObject.OwnsFloatWindows = c;
    }

    public bool Remove(BaseLayoutItem item)
    {
        // Sets the behavior before Closed so that closing removes the item rather than only hiding
        // it. Always returns true.
        item.ClosingBehavior = ClosingBehavior.ImmediatelyRemove;
        item.Closed = true;
        return true;
    }

    Point ICurrentDockLayoutManagerService.PointFromScreen(Point c)
    {
        return AssociatedObject.PointFromScreen(new Point(c.X, c.Y));
    }

    Point ICurrentDockLayoutManagerService.GetScaleToScreen() => AssociatedObject.GetScaleToDevice();

    public Point GetScaleFromScreen() => AssociatedObject.GetScaleFromDevice();

    public void FixHiddenInTaskBar()
    {
        // Queued at ApplicationIdle so it runs after pending layout and rendering work. Only float
        // groups that are visible at that moment are handled.
        AssociatedObject.Dispatcher.BeginInvoke(() =>
        {
            var visibleWindows = AssociatedObject
                .FloatGroups
                .Where(f => f.IsVisible)
                .Select(f => f.GetParentWindow());

            foreach (var window in visibleWindows)
            {
                // After turning on ShowInTaskbar, the native handle gets two ShowWindow calls with
                // different commands.
                window.ShowInTaskbar = true;
                var hwndSource = new WindowInteropHelper(window);
                Utils.Xaml.Win32.NativeMethods.ShowWindow(hwndSource.Handle, 0);
                Utils.Xaml.Win32.NativeMethods.ShowWindow(hwndSource.Handle, 5);
            }
        }, DispatcherPriority.ApplicationIdle);
    }

    void ICurrentDockLayoutManagerService.HideRootAutoHideGroups()
    {
        foreach (var view in AssociatedObject.AutoHideGroups)
            AssociatedObject.HideView(view);
    }

    BaseLayoutItem[] ICurrentDockLayoutManagerService.GetItems()
    {
        return AssociatedObject.GetItems();
    }

    void ICurrentDockLayoutManagerService.FixDecomposedGroups()
    {
        AssociatedObject.FixDecomposedGroups();
    }

    void ICurrentDockLayoutManagerService.SetLayoutString(string c)
    {
        try
        {
            // Serialization is on only while this call runs; the finally block turns it off even
            // when deserializing throws. Empty closed panels left over from the loaded layout are
            // then removed.
            DXSerializer.SetEnabled(AssociatedObject,true);
            AssociatedObject.DeserializeFromString(c);
            AssociatedObject.RemoveEmptyClosedPanels();
        }
        finally
        {
            DXSerializer.SetEnabled(AssociatedObject,false);
        }
    }

    void ICurrentDockLayoutManagerService.BeginUpdate()
    {
        AssociatedObject.BeginUpdate();
    }

    void ICurrentDockLayoutManagerService.EndUpdate()
    {
        AssociatedObject.EndUpdate();
    }

    void ICurrentDockLayoutManagerService.BeginInit()
    {
        AssociatedObject.BeginInit();
    }
}
