/*
 * Remembers which item was active in a floating group for each layout and restores it, with the
 * group's caption, when that layout finishes loading. Three message properties drive it through
 * their change callbacks. A start-load message records the currently activated item name under the
 * layout id, in a map kept on the float group. An end-load message reads that entry back,
 * reactivates the item and binds the group caption to the item's caption, and a delete message
 * removes the entry, so the start message must come before the end message for the same layout.
 * With no stored item, the caption is bound to the first visible panel, and while attached the
 * behavior also makes Caption part of the serialized layout.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.ViewModels.Layouts;
using Loc = BRARIVIA.Localization.LocalizationProvider;

namespace BRARIVIA.Docking.Behaviors
{
    public class StoreActivityFloatGroupBehavior : Behavior<FloatGroup>
    {
        /// <summary>
        /// Kept so that OnDetaching removes the same delegate that OnAttached registered.
        /// </summary>
        private CustomGetSerializablePropertiesEventHandler _handler;

        /// <summary>
        /// Each message takes effect only through its change callback, and WPF raises that callback
        /// only when the value changes, so each request needs a fresh message; setting the property
        /// back to null also runs the callback.
        /// </summary>
        public static readonly DependencyProperty StartLoadLayoutMessageProperty =
            DependencyProperty.Register(
                nameof(StartLoadLayoutMessage),
                typeof(StartLoadLayoutMessage),
                typeof(StoreActivityFloatGroupBehavior),
                new PropertyMetadata(null, OnStartLoadLayoutMessageChanged));

        public static readonly DependencyProperty EndLoadLayoutMessageProperty =
            DependencyProperty.Register(
                nameof(EndLoadLayoutMessage),
                typeof(EndLoadLayoutMessage),
                typeof(StoreActivityFloatGroupBehavior),
                new PropertyMetadata(null, OnEndLoadLayoutMessageChanged));

        public static readonly DependencyProperty DeleteLayoutMessageProperty =
            DependencyProperty.Register(
                nameof(DeleteLayoutMessage),
                typeof(DeleteLayoutMessage),
                typeof(StoreActivityFloatGroupBehavior),
                new PropertyMetadata(null, OnDeleteLayoutMessageChanged));

        /// <summary>
        /// Removes the stored active-item entry for the deleted layout. When no map is stored,
        /// nothing happens; a null message or layout falls back to an empty key instead of
        /// throwing.
        /// </summary>
        private void OnDeleteLayoutMessage(DeleteLayoutMessage message)
        {
            if (AssociatedObject == null)
                return;

            var activePanel = AssociatedObject.GetActivePanelByLayout();
            if (activePanel == null)
                return;

            activePanel.Remove(message?.Layout?.Id ?? string.Empty);
        }

        private void OnStartLoadLayout(StartLoadLayoutMessage message)
        {
            if (AssociatedObject == null)
                return;

            var layout = message?.CurrentLayout;
            if (layout == null)
                return;

            // The map is created on first use and written back below, so the group keeps one entry
            // per layout id and a later start for the same id overwrites the earlier name.
            var activePanel = AssociatedObject.GetActivePanelByLayout() ?? new Dictionary<string, string>();
            if (activePanel.ContainsKey(layout.Id))
            {
                activePanel[layout.Id] = AssociatedObject.GetActivatedLayoutItemName();
            }
            else
            {
                activePanel.Add(layout.Id, AssociatedObject.GetActivatedLayoutItemName());
            }

            AssociatedObject.SetActivePanelByLayout(activePanel);

        }

        /// <summary>
        /// Looks up the item name saved under the layout's id, reactivates it and binds the caption
        /// to that item; with no map, no entry or no item of that name, it falls back to
        /// SetDefaultCaption. Example: with the map {"A" -&gt; "Orders"}, loading layout "A" finds
        /// the item named Orders, and the float group's caption then follows Orders' caption.
        /// </summary>
        private void OnEndLoadLayout(EndLoadLayoutMessage message)
        {
            if (AssociatedObject == null)
                return;

            var layout = message?.CurrentLayout;
            if (layout == null)
                return;

            var activePanel = AssociatedObject.GetActivePanelByLayout();
            if (activePanel == null)
            {
                SetDefaultCaption();
                return;
            }

            if (activePanel.TryGetValue(layout.Id, out var activePanelName))
            {
                // The name is restored before the lookup, so it is set even when the group holds
                // no item with that name.
                AssociatedObject.SetActivatedLayoutItemName(activePanelName);
                var activeLayoutItem = AssociatedObject.FindLayoutPanelByName(activePanelName);
                if (activeLayoutItem != null)
                {
                    ClearValue(FloatGroup.CaptionProperty);
                    // A binding rather than a one-time copy, so later caption changes on the item
                    // show up in the float group.
                    AssociatedObject.SetBinding(FloatGroup.CaptionProperty, new Binding
                    {
                        Source = activeLayoutItem,
                        Path = new PropertyPath(nameof(BaseLayoutItem.Caption))
                    });
                    return;
                }

                SetDefaultCaption();
            }
            else
            {
                SetDefaultCaption();
            }
        }

        /// <summary>
        /// Binds the caption to the first visible panel; when there is none, the caption is left as
        /// it is.
        /// </summary>
        private void SetDefaultCaption()
        {
            var panel = GetFirstLayoutPanel(AssociatedObject);
            if (panel != null)
            {
                ClearValue(FloatGroup.CaptionProperty);

                AssociatedObject.SetBinding(FloatGroup.CaptionProperty, new Binding
                {
                    Source = panel,
                    Path = new PropertyPath(nameof(BaseLayoutItem.Caption))
                });
            }
        }

        /// <summary>
        /// Searches depth-first in item order. Groups are descended without checking their own
        /// visibility, and only a visible LayoutPanel that is not a group can be returned. Example:
        /// Items = [group G holding hidden panel A, visible panel B] recurses into G, skips A, gets
        /// null back, and returns B.
        /// </summary>
        private LayoutPanel GetFirstLayoutPanel(LayoutGroup group)
        {
            foreach (var item in group.Items)
            {
                if (item is not LayoutGroup childGroup)
                {
                    if (item is LayoutPanel childPanel
                        && childPanel.IsVisible)
                    {
                        return childPanel;
                    }

                    continue;
                }

                var panel = GetFirstLayoutPanel(childGroup);
                if (panel == null)
                    continue;

                return panel;
            }

            return null;
        }

        private void OnCustomGetSerializableProperties(object sender,
            CustomGetSerializablePropertiesEventArgs e)
        {
            // Each time the serializer collects properties, Caption is added, so the caption is
            // stored and restored with the layout.
            e.SetPropertySerializable(BaseLayoutItem.CaptionProperty, new DXSerializable());
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            _handler = OnCustomGetSerializableProperties;
            AssociatedObject.AddHandler(DXSerializer.CustomGetSerializablePropertiesEvent, _handler);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.RemoveHandler(DXSerializer.CustomGetSerializablePropertiesEvent, _handler);
        }
        private static void OnStartLoadLayoutMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((StoreActivityFloatGroupBehavior)d).OnStartLoadLayout(e.NewValue as StartLoadLayoutMessage);
        }

        public StartLoadLayoutMessage StartLoadLayoutMessage
        {
            get => (StartLoadLayoutMessage)GetValue(StartLoadLayoutMessageProperty);
            set => SetValue(StartLoadLayoutMessageProperty, value);
        }

        private static void OnEndLoadLayoutMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((StoreActivityFloatGroupBehavior)d).OnEndLoadLayout(e.NewValue as EndLoadLayoutMessage);
        }

        public EndLoadLayoutMessage EndLoadLayoutMessage
        {
            get => (EndLoadLayoutMessage)GetValue(EndLoadLayoutMessageProperty);
            set => SetValue(EndLoadLayoutMessageProperty, value);
        }

        private static void OnDeleteLayoutMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((StoreActivityFloatGroupBehavior)d).OnDeleteLayoutMessage(e.NewValue as DeleteLayoutMessage);
        }

        public DeleteLayoutMessage DeleteLayoutMessage
        {
            get => (DeleteLayoutMessage)GetValue(DeleteLayoutMessageProperty);
            set => SetValue(DeleteLayoutMessageProperty, value);
        }
    }
}
