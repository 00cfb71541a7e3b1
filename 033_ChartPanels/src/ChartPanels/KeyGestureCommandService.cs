/*
 * Runs a bound command when a configured key gesture is released in the window hosting the
 * service. The base class supplies the window, and whenever that window changes the handler moves
 * from the old window to the new one. Each key-up event is checked against the gesture before the
 * command runs with the bound parameter.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Attributes;

namespace ChartPanels
{
    internal sealed class KeyGestureCommandService : WindowAwareServiceBase
    {
        public static readonly DependencyProperty KeyGestureProperty =
            DependencyProperty.Register("KeyGesture", typeof(KeyGesture), typeof(KeyGestureCommandService), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(KeyGestureCommandService), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(KeyGestureCommandService), new PropertyMetadata(null));
        public KeyGesture KeyGesture
        {
            get
            {
                return (KeyGesture)GetValue(KeyGestureProperty);
            }
            set
            {
                SetValue(KeyGestureProperty, value);
            }
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        protected override void OnActualWindowChanged(Window oldWindow)
        {
            // Unsubscribing from the previous window first keeps a window that no longer hosts the
            // service from still firing the command.
            if (oldWindow != null)
                oldWindow.PreviewKeyUp -= OnWindowPreviewKeyDown;
            if (ActualWindow != null)
                ActualWindow.PreviewKeyUp += OnWindowPreviewKeyDown;
        }

        private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With no gesture set, the null-conditional yields null rather than true, so nothing
            // runs. The event is not marked handled, so other handlers still see the key.
            if (KeyGesture?.Matches(sender, e) == true)
            {
                var command = Command;
                if (command != null)
                    command.TryExecute(CommandParameter);
            }
        }
    }
}
