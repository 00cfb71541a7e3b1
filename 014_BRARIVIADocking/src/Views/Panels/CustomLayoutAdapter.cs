/*
 * Picks the DockLayoutManager item that will host a panel view model's view. It makes sure a
 * tabbed group named PanelHost exists in the layout root, sends restored panels to it, and reuses
 * an existing item named by the panel's TargetName. Otherwise it creates a CustomFloatGroup with a
 * unique name, sized to fit the screen work area. The group is placed at the panel's saved
 * location, or centered over a chosen window and fitted on screen, and the method returns the name
 * of the hosting item.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Panels;
using System;
using System.Windows;
using Utils.Common;

namespace BRARIVIA.Docking.Views.Panels
{
    public class CustomLayoutAdapter : ILayoutAdapter
    {
        public const string PanelHostName = "PanelHost";

        public string Resolve(DockLayoutManager owner, object item)
        {
            const string hostName = PanelHostName;
            var panelHost = owner.GetItem(hostName);
            if (panelHost == null)
            {
                // DestroyOnClosingChildren is false so that the host group stays in the layout
                // even after its last panel closes.
                panelHost = new TabbedGroup() { Name = hostName, DestroyOnClosingChildren = false };
                owner.LayoutRoot.Add(panelHost);
            }

            // The cast throws if item is not an IPanelViewModel.
            var panel = (IPanelViewModel)item;
            if (panel.IsRestored)
            {
                return PanelHostName;
            }

            var target = panel.TargetName;
            // A target that names an existing item is returned directly, and no float group is
            // created.
            if (target != null && !string.IsNullOrEmpty(target) && owner.GetItem(target) != null)
            {
                return target;
            }

            Window centerByWindow = null;
            Rect workArea;
            if (panel.CenterByPanel != null)
            {
                centerByWindow = GetCenterByWindow(panel.CenterByPanel, owner);
                workArea = centerByWindow.GetScreenWorkArea();
            }
            else
            {
                workArea = owner.GetScreenWorkArea();
            }

            // The N format gives 32 hex digits without hyphens, so each float group name is
            // unique.
            var name = $"FloatGroup-{Guid.NewGuid():N}";

            Size floatSize;
            // Clones keep their stored size; other panels are clamped to the work area, with a
            // negative work-area size treated as 0. Example: 1200x900 on a 1920x1040 work area
            // stays 1200x900, while 2500x900 becomes 1920x900.
            if (!panel.IsClone)
            {
                floatSize = new Size(Math.Min(panel.FloatSize.Width, Math.Max(workArea.Width, 0)),
                    Math.Min(panel.FloatSize.Height, Math.Max(workArea.Height, 0)));
            }
            else
            {
                floatSize = panel.FloatSize;
            }

            var floatLocation = GetFloatLocation(panel, floatSize, workArea, centerByWindow, owner);
            // A null FloatState falls back to the enum's default value.
            var floatGroup = new CustomFloatGroup { Name = name, FloatSize = floatSize, FloatLocation = floatLocation, FloatState = panel.FloatState ?? default };
            if (panel.RestoreFloatBounds != null)
            {
                DocumentPanel.SetRestoreBounds(floatGroup, panel.RestoreFloatBounds.Value);
            }

            owner.FloatGroups.Add(floatGroup);

            // When the target name was not found in the layout, an empty tabbed group with that
            // name is created inside the new float group so that the returned target resolves;
            // otherwise the float group's own name becomes the panel's target.
            if (target != null && !string.IsNullOrEmpty(target))
            {
                floatGroup.Items.Add(new TabbedGroup() { Name = target });
            }
            else
            {
                panel.TargetName = floatGroup.Name;
            }

            return panel.TargetName;
        }

        /// <summary>
        /// Returns the window of the float group that hosts the given panel, if the panel exposes
        /// services and the layout panel service finds that group; otherwise it returns the window
        /// containing owner. It returns null when the panel does not implement ISupportServices.
        /// </summary>
        private Window GetCenterByWindow(IPanelViewModel panel, FrameworkElement owner)
        {
            var panelViewModel = panel as ISupportServices;
            if (panelViewModel == null)
            {
                return null;
            }

            var service = panelViewModel.ServiceContainer.GetService<ICurrentLayoutPanelService>();
            var floatGroup = service?.GetParentFloatGroup();
            var windowObj = floatGroup?.GetParentWindow() ?? null;

            return windowObj ?? Window.GetWindow(owner);
        }
        
        /// <summary>
        /// A saved location is used as is. Otherwise the float is centered on the chosen window.
        /// Example: window rect at (100,50) sized 1600x900 with an 800x600 float gives x = 100 +
        /// (800 - 400) = 500 and y = 50 + (450 - 300) = 200, before FitOnScreen adjusts the point
        /// to the work area.
        /// </summary>
        private Point GetFloatLocation(IPanelViewModel panel, Size floatSize, Rect workArea, FrameworkElement centerByParent, FrameworkElement ownerParent)
        {
            if (panel.FloatLocation != null)
            {
                return panel.FloatLocation.Value;
            }

            if (centerByParent == null)
            {
                centerByParent = ownerParent;
            }

            var ownerRect = centerByParent.GetWindowRect();
            var x = ownerRect.X + (ownerRect.Width / 2 - floatSize.Width / 2);
            var y = ownerRect.Y + (ownerRect.Height / 2 - floatSize.Height / 2);
            var fitLocation = ownerParent.FitOnScreen(new Point(x, y), floatSize, workArea, true);

            return fitLocation;
        }
    }
}
