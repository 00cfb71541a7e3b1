/*
 * Keeps a layout panel's topmost state in step with the bindable Topmost property through the
 * SetPanelTopmost extension. The value is pushed to the panel on attach, again on Loaded, and on
 * every change of Topmost. A value-changed listener on IsFloatingRootItem sets Topmost back to
 * false when the panel stops being a floating root item, and that change pushes false to the panel
 * as well. Detaching removes both the listener and the Loaded subscription.
 */
using System;
using System.ComponentModel;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Extensions;

namespace BRARIVIA.Docking.Behaviors
{
    /// <summary>
    /// Поведение устанавливающее панели свойство Topmost в зависимости от свойства IsFloatingRootItem
    /// </summary>
    public class LayoutPanelTopmostBehavior : Behavior<LayoutPanel>
    {
        public static readonly DependencyProperty TopmostProperty = 
            DependencyProperty.Register(nameof(Topmost), typeof(bool), typeof(LayoutPanelTopmostBehavior), 
                new PropertyMetadata(false, OnTopmostChanged));

        /// <summary>
        /// Kept so OnDetaching can remove the same value-changed handler that OnAttached added; set
        /// to null after detaching.
        /// </summary>
        private DependencyPropertyDescriptor isFloatingRootItemDescriptor;

        private static void OnTopmostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LayoutPanelTopmostBehavior) d).SetTopmost((bool) e.OldValue, (bool) e.NewValue);
        }

        public bool Topmost
        {
            get { return (bool) GetValue(TopmostProperty); }
            set { SetValue(TopmostProperty, value); }
        }

        private void SetTopmost(bool oldValue, bool newValue)
        {
            var __ = AssociatedObject.SetPanelTopmost(newValue);
        }

        /// <summary>
        /// Setting Topmost to false goes through OnTopmostChanged, so the panel is updated too;
        /// when Topmost is already false, no change callback runs.
        /// </summary>
        private void IsFloatingRootItemPropertyChanged(object sender, EventArgs e)
        {
            if (AssociatedObject.IsFloatingRootItem==false)
            {
                //Если отсоединили от окна, то сбрасываем свойство
                Topmost = false;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // LayoutPanel is passed as the component type so changes of the IsFloatingRootItem
            // property declared on BaseLayoutItem can be observed on this panel.
            isFloatingRootItemDescriptor = DependencyPropertyDescriptor.FromProperty(BaseLayoutItem.IsFloatingRootItemProperty, typeof(LayoutPanel));
            isFloatingRootItemDescriptor.AddValueChanged(AssociatedObject, IsFloatingRootItemPropertyChanged);
            AssociatedObject.SetPanelTopmost(Topmost);
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        /// <summary>
        /// Applies the current Topmost value again once the panel has loaded, in addition to the
        /// call made in OnAttached.
        /// </summary>
        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            var __ = AssociatedObject.SetPanelTopmost(Topmost);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            isFloatingRootItemDescriptor.RemoveValueChanged(AssociatedObject, IsFloatingRootItemPropertyChanged);
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            isFloatingRootItemDescriptor = null;
        }
    }
}
