/*
 * Flips Topmost on the window that holds the bar containing the clicked button, on every click.
 * The handler reads the sender rather than the associated object. It returns silently when the
 * button's parent is not a Bar, the bar has no parent, or no Window ancestor is found.
 */
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Native;
using Loc = BRARIVIA.Localization.LocalizationProvider;
using System.Windows.Media.Effects;
using DevExpress.Data.Helpers;
using DevExpress.Xpf.Core;

namespace BRARIVIA.Docking.Behaviors
{
    /// <summary>
    /// Поведение задает свойству Windows.Window/ DocumentPane экранированiной формы Topmost значение, противоположное текущему
    /// </summary>
    public class TopmostBarButtonItemBehavior : Behavior<BarButtonItem>
    {
        private void TopMostCheckedChanged(object sender, ItemClickEventArgs e)
        {
            if (sender is not BarButtonItem barButtonItem)
                return;

            if (barButtonItem.Parent is not Bar bar)
                return;

            if (bar.Parent == null)
                return;

            // The search starts from the bar's parent, so the window found is the one hosting that
            // bar.
            var window = bar.Parent.FindParentObject<Window>();
            if (window == null)
                return;
                
            window.Topmost = !window.Topmost;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ItemClick += TopMostCheckedChanged;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.ItemClick -= TopMostCheckedChanged;
        }
    }
}
