/*
 * Fills a LinkListItem's ItemLinks from one of two attached properties: LinksControl, which takes
 * the Items of an ItemsControl, or BarItemsSource, which takes a plain enumerable. Both change
 * callbacks end in UpdateItemLinks, which clears the links and rebuilds them each time. A BarItem
 * entry gets a new link from CreateLink, a BarItemLinkBase entry is added as it is, and any other
 * object is dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using Utils.Common.Collections;

namespace BRARIVIA.Docking.Behaviors {
    public static class BarLinksBehavior {
        public static readonly DependencyProperty LinksControlProperty;
        public static readonly DependencyProperty BarItemsSourceProperty;

        static BarLinksBehavior() {
            LinksControlProperty =
                DependencyProperty.RegisterAttached("LinksControl",
                typeof(ItemsControl), typeof(BarLinksBehavior),
                new PropertyMetadata(null, OnItemsControlChanged));
            BarItemsSourceProperty =
                DependencyProperty.RegisterAttached("BarItemsSource",
                typeof(IEnumerable<object>), typeof(BarLinksBehavior),
                new PropertyMetadata(null, OnBarItemsSourceChanged));
        }

        static void OnItemsControlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // The cast throws if the property is attached to anything other than a LinkListItem.
            var target = (LinkListItem)d;
            var newValue = e.NewValue as ItemsControl;
            // Items are copied once, when the property changes. Later changes to the
            // ItemsControl's Items are not picked up.
            var items = newValue?.Items;
            // Setting LinksControl to null returns here and keeps the existing links, whereas a
            // null BarItemsSource clears them.
            if (items == null)
                return;
            UpdateItemLinks(target, items.Cast<object>());
        }

        public static void SetLinksControl(DependencyObject element, ItemsControl value) {
            element.SetValue(LinksControlProperty, value);
        }
        public static ItemsControl GetLinksControl(DependencyObject element) {
            return (ItemsControl)element.GetValue(LinksControlProperty);
        }

        static void OnBarItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var target = (LinkListItem)d;
            var items = e.NewValue as IEnumerable<object>;
            UpdateItemLinks(target, items);
        }
        public static void SetBarItemsSource(DependencyObject element, IEnumerable<object> value) {
            element.SetValue(BarItemsSourceProperty, value);
        }
        public static IEnumerable<object> GetBarItemsSource(DependencyObject element) {
            return (IEnumerable<object>)element.GetValue(BarItemsSourceProperty);
        }

        static void UpdateItemLinks(LinkListItem barItem, IEnumerable<object> items) {
            var bar = barItem.Parent as Bar;
            // Nothing happens unless the item sits in a Bar whose parent is a ToolBarControl.
            if (!(bar?.Parent is ToolBarControl))
                return;
            // BeginUpdate and EndUpdate batch the clear and the adds. Every path after this point,
            // including the early return for null items, must reach EndUpdate.
            barItem.ItemLinks.BeginUpdate();
            barItem.ItemLinks.Clear();
            if (items == null) {
                barItem.ItemLinks.EndUpdate();
                return;
            }
            // The Select is lazy and runs inside AddRange. For example, [BarButtonItem, existing
            // BarItemLink, a string] becomes [a new link, the same link], and the string is
            // filtered out.
            var links = items.Select(item => {
                var sourceBarItem = item as BarItem;
                return (BarItemLinkBase)(sourceBarItem != null ? sourceBarItem.CreateLink() : item as BarItemLinkBase);
            }).Where(link => link != null);
            barItem.ItemLinks.AddRange(links);
            barItem.ItemLinks.EndUpdate();
        }

    }
}
