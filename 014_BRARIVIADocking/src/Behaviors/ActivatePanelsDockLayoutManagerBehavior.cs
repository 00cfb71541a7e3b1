/*
 * Makes activating a floating group activate the panel that was last active inside it. Activating
 * a LayoutPanel, or a dock operation that leaves a panel active, stores that panel's Name on its
 * parent FloatGroup. When a FloatGroup is about to be activated, the stored name is read back and
 * the matching panel is activated in its place. The three handlers are subscribed in OnAttached
 * and removed in OnDetaching.
 */
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Mvvm.UI.Interactivity;
using BRARIVIA.Docking.Extensions;

namespace BRARIVIA.Docking.Behaviors {
    public class ActivatePanelsDockLayoutManagerBehavior : Behavior<DockLayoutManager> {
        /// <summary>
        /// Walks up the layout or visual tree from the item to the nearest FloatGroup. A panel that
        /// is docked rather than floating yields null, so callers use ?. to skip it.
        /// </summary>
        FloatGroup GetParentFloatGroup(BaseLayoutItem c) =>
            LayoutHelper.FindLayoutOrVisualParentObject<FloatGroup>(c, true, null);

        /// <summary>
        /// Only a FloatGroup is redirected. If no name is stored, or no panel in the group has that
        /// name, the group's normal activation goes ahead.
        /// </summary>
        void OnDockItemActivating(object sender, ItemCancelEventArgs e){
            var floatGroup = e.Item as FloatGroup;
            if (floatGroup == null)
                return;
            string activatedLayoutItemName = floatGroup.GetActivatedLayoutItemName();
            LayoutPanel layoutPanelByName = floatGroup.FindLayoutPanelByName(activatedLayoutItemName);
            if (layoutPanelByName == null)
                return;
            // The group's own activation is cancelled first, and the stored panel is made the
            // active item instead.
            e.Cancel = true;
            AssociatedObject.ActiveDockItem = layoutPanelByName;
        }

        /// <summary>
        /// Handles panels dragged or docked into a float group. Only a panel that ends the
        /// operation active is recorded, so an inactive one leaves the stored name unchanged.
        /// </summary>
        void OnDockOperationCompleted(object sender, DockOperationCompletedEventArgs e){
            var layoutPanel = e.Item as LayoutPanel;
            if (layoutPanel == null || !layoutPanel.IsActive)
                return;
            var floatGroup = GetParentFloatGroup(layoutPanel);
            floatGroup?.SetActivatedLayoutItemName(layoutPanel.Name);
        }

        void OnDockItemActivaated(object sender, DockItemActivatedEventArgs e){
            var layoutPanel = e.Item as LayoutPanel;
            if (layoutPanel == null)
                return;
            FloatGroup floatGroup = GetParentFloatGroup(layoutPanel);
            floatGroup?.SetActivatedLayoutItemName(layoutPanel.Name);
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.DockItemActivated += OnDockItemActivaated;
            AssociatedObject.DockItemActivating += OnDockItemActivating;
            AssociatedObject.DockOperationCompleted += OnDockOperationCompleted;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.DockItemActivated -= OnDockItemActivaated;
            AssociatedObject.DockItemActivating -= OnDockItemActivating;
            AssociatedObject.DockOperationCompleted -= OnDockOperationCompleted;
        }
    }
}
