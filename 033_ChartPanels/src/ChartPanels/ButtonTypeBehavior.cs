/*
 * Closes a calculator popup from a button. If the button's attached ButtonType is Enter when the
 * behavior attaches, its Command is replaced with a private routed command. That command's binding
 * sits on the button itself and can always execute. Running it closes the owner editor's popup
 * when the button's DataContext is a PopupCalcEditCalculator. Detaching removes every binding for
 * that command from the button.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;

namespace ChartPanels
{
    internal sealed class ButtonTypeBehavior : Behavior<Button>
    {
        private static readonly RoutedCommand ProcessInputCommand = new RoutedCommand();

        #region Dependency Properties

        public static readonly DependencyProperty ButtonTypeProperty =
            DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805330632), typeof(EnterMode), typeof(ButtonTypeBehavior),
                new PropertyMetadata(EnterMode.None));

        public static void SetButtonType(DependencyObject obj, EnterMode value)
        {
            obj.SetValue(ButtonTypeProperty, value);
        }

        public static EnterMode GetButtonType(DependencyObject obj)
        {
            return (EnterMode)obj.GetValue(ButtonTypeProperty);
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.CommandBindings.AddRange(new[]
            {
                new CommandBinding(ProcessInputCommand, OnProcessInputExecuted, (_, args) => args.CanExecute = true)
            });

            // ButtonType is read only here, so changing it after attachment has no effect; any
            // other value leaves the existing Command untouched.
            AssociatedObject.Command = GetButtonType(AssociatedObject) == EnterMode.Enter ? ProcessInputCommand : AssociatedObject.Command;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            ClearCommandBindings(AssociatedObject, ProcessInputCommand);
        }

        private void ClearCommandBindings(Button element, ICommand actionCommand)
        {
            // ToArray takes a snapshot so that removing bindings does not change the collection
            // being enumerated.
            var overidableCommandBindings = element.CommandBindings.OfType<CommandBinding>().Where(_ => _.Command == actionCommand).ToArray();
            foreach (var overidableCommandBinding in overidableCommandBindings)
                element.CommandBindings.Remove(overidableCommandBinding);
        }

        private void OnProcessInputExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A null DataContext or any other type makes this a no-op.
            var editor = ((Button)sender).DataContext as PopupCalcEditCalculator;
            editor?.OwnerEdit.ClosePopup();
        }
    }
}
