/*
 * Rebuilds a saved dock layout. Stored layout panels and float groups are created as the custom
 * types through the owning ExtendedDockLayoutManager. After restore, each item is checked: panels
 * are made visible, closed float groups are reopened, and open CustomFloatGroup windows get their
 * geometry rebuilt from their stored normal position. That geometry is converted from screen
 * coordinates into coordinates relative to the container.
 */
using DevExpress.Utils.Serializing.Helpers;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Controls;
using System.Collections.Generic;
using System.Windows;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.Views.Panels;

public class ExtendedSerializationController : SerializationController
{
    public ExtendedSerializationController(DockLayoutManager container) : base(container)
    {
    }

    /// <summary>
    /// Restores the float location, size and restore bounds of a <see cref="CustomFloatGroup" /> from its normal position.
    /// </summary>
    private void ResetFloatGroupState(CustomFloatGroup group)
    {
        // With no stored normal position the group keeps its restored geometry.
        System.Windows.Rect? floatWindowLocation = CustomFloatingWindowPresenter.GetNormalPosition(group);
        if (!floatWindowLocation.HasValue)
        {
            return;
        }

        var point = floatWindowLocation.GetValueOrDefault();
        System.Windows.Point floatLocation = point.TopLeft;
        var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)floatLocation.X, (int)floatLocation.Y));
        System.Drawing.Point desktopOffset = default;
        // Only the primary screen shifts the point by its working-area origin; on other screens
        // the offset stays zero.
        if (!screen.Primary)
        {
            desktopOffset = new System.Drawing.Point(0, 0);
        }
        else
        {
            var workingArea = screen.WorkingArea;
            desktopOffset = workingArea.Location;
        }

        System.Drawing.Point desktopOffset2 = desktopOffset;
        // For example, a normal position from (100,50) to (900,650) on a primary screen whose
        // working area starts at (0,40) becomes (100,90) and (900,690) before both corners go
        // through PointFromScreen.
        floatLocation.Offset(desktopOffset2.X, desktopOffset2.Y);
        floatLocation = base.Container.PointFromScreen(floatLocation);
        System.Windows.Point bottomRight = point.BottomRight;
        bottomRight.Offset(desktopOffset2.X, desktopOffset2.Y);
        bottomRight = base.Container.PointFromScreen(bottomRight);
        // Abs keeps width and height non-negative in whatever order the converted corners end up.
        point = new System.Windows.Rect
        {
            Location = floatLocation,
            Width = System.Math.Abs(bottomRight.X - floatLocation.X),
            Height = System.Math.Abs(bottomRight.Y - floatLocation.Y)
        };
        // The same rectangle supplies FloatLocation, FloatSize and the restore bounds.
        group.FloatLocation = floatLocation;
        ((BaseLayoutItem)group).FloatSize = point.Size;
        DocumentPanel.SetRestoreBounds(group, point);
    }

    protected override void CheckRestoredItems(List<ISerializableItem> restored)
    {
        FloatGroup floatGroup = null;
        foreach (ISerializableItem item in restored)
        {
            if (!(item is FloatGroup floatGroup2))
            {
                if (item is LayoutPanel layoutPanel)
                {
                    // Any restored LayoutPanel that is collapsed or hidden is made Visible.
                    if (((UIElement)layoutPanel).Visibility != System.Windows.Visibility.Visible)
                    {
                        ((UIElement)layoutPanel).Visibility = System.Windows.Visibility.Visible;
                    }
                }

                continue;
            }

            floatGroup = floatGroup2;
            if (floatGroup != null)
            {
                // The checks are exclusive. An empty group is only logged, and a closed group is
                // only opened. A group has its geometry reset only when it is already open and is
                // a CustomFloatGroup.
                if (((LayoutGroup)floatGroup).Items.Count == 0)
                {
                    LoggerHelper.LogWarn(this, "Restored float group {0} has no items", ((BaseLayoutItem)floatGroup).Caption);
                }
                else if (!floatGroup.IsOpen)
                {
                    floatGroup.IsOpen = true;
                }
                else if (item is CustomFloatGroup customFloatGroup)
                {
                    ResetFloatGroupState(customFloatGroup);
                }
            }
        }
        // The base checks run after these adjustments.
        base.CheckRestoredItems(restored);
    }

    protected override BaseLayoutItem? CreateItemByType(XtraPropertyInfo info, string? typeStr)
    {
        // The container must be an ExtendedDockLayoutManager, or this cast throws; the type
        // strings are matched exactly and case-sensitively, and any other type goes to the base
        // factory.
        ExtendedDockLayoutManager extendedDockLayoutManager = (ExtendedDockLayoutManager)base.Container;
        if (typeStr == "layoutpanel")
        {
            return extendedDockLayoutManager.CreateCustomPanel();
        }
        if (typeStr == "floatGroup")
        {
            return extendedDockLayoutManager.CreateCustomFloatGroup();
        }
        return base.CreateItemByType(info, typeStr);
    }
}
