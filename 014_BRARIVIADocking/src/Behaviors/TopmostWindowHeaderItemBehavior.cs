/*
 * Sets the enclosing window's Topmost to the opposite of the button's checked state each time the
 * attached button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Native;
using BRARIVIA.Docking.Extensions;

namespace BRARIVIA.Docking.Behaviors
{
    /// <summary>
    /// Поведение задает свойству Windows.Window/ DocumentPane экранированiной формы Topmost значение, противоположное текущему
    /// </summary>
    public class TopmostWindowHeaderItemBehavior : Behavior<Button>
    {
        private void TopMostCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Read at click time, so the window's new Topmost is the inverse of the checked state
            // the button reports then; a button outside any Window changes nothing.
            var isChecked = AssociatedObject.GetIsChecked();
            var window = AssociatedObject.FindParentObject<Window>();
            if (window != null)
                window.Topmost = !isChecked;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += TopMostCheckedChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Click -= TopMostCheckedChanged;
        }
    }
}
