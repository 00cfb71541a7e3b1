/*
 * Turns a docking control-box button into a toggle for a popup menu. When attached, the behavior
 * replaces the button's Command with one that closes the menu if it is open. Otherwise it opens
 * the menu below the button and stamps the button into the Tag of each bar item. If no PopupMenu
 * is set, pressing the button does nothing.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Docking.VisualElements;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Utils.Xaml;

namespace BRARIVIA.Docking.Behaviors
{
    public class ControlBoxButtonPopupMenuBehavior : Behavior<ControlBoxButton>
    {
        public static readonly DependencyProperty PopupMenuProperty = DependencyProperty.Register(aj.rk(-1495318645), typeof(PopupMenu), typeof(ControlBoxButtonPopupMenuBehavior), new PropertyMetadata(null));

        public PopupMenu PopupMenu
        {
            get
            {
                return (PopupMenu)GetValue(ControlBoxButtonPopupMenuBehavior.PopupMenuProperty);
            }
            set
            {
                SetValue(ControlBoxButtonPopupMenuBehavior.PopupMenuProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Any Command already assigned to the button is overwritten when the behavior
            // attaches.
            AssociatedObject.Command = new DelegateCommand((Action)delegate
            {
                if (PopupMenu == null)
                {
                    return;
                }
                if (PopupMenu.IsOpen)
                {
                    PopupMenu.ClosePopup();
                }
                else
                {
                    // Placement is set on every open, so the menu always drops below whichever
                    // button was pressed last.
                    PopupMenu.PlacementTarget = AssociatedObject;
                    PopupMenu.Placement = PlacementMode.Bottom;
                    PopupMenu.ShowPopup(AssociatedObject);
                    // Tags are written after ShowPopup, so each BarItem, or the Item behind each
                    // BarItemLink, carries the button as its Tag; item types other than these two
                    // are left unchanged.
                    foreach (IBarItem item in PopupMenu.Items)
                    {
                        if (item is BarItem barItem)
                        {
                            barItem.Tag = AssociatedObject;
                        }
                        else if (item is BarItemLink barItemLink)
                        {
                            barItemLink.Item.Tag = AssociatedObject;
                        }
                    }
                }
            });
        }
    }
}
