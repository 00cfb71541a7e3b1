/*
 * Gives the attached control-box button a command that sets the panel's topmost state to the
 * opposite of the button's checked state.
 */
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking.VisualElements;
using BRARIVIA.Docking.Extensions;
using Utils.Xaml;

namespace BRARIVIA.Docking.Behaviors
{
    /// <summary>
    /// Поведение задает свойству Windows.Window/ DocumentPane экранированiной формы Topmost значение, противоположное текущему
    /// </summary>
    public class TopmostControlBoxButtonBehavior : Behavior<ControlBoxButton>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Replaces any command already on the button; detaching sets it to null rather than
            // restoring a previous one.
            AssociatedObject.Command = new DelegateCommand(OnTopmostChanged);
        }

        private void OnTopmostChanged()
        {
            var isChecked = AssociatedObject.GetIsChecked();
            // The new state is the inverse of the checked state read when the command runs, so a
            // checked button yields a panel that is not topmost.
            AssociatedObject.SetPanelTopmost(!isChecked);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Command = null;
        }
    }
}
