/*
 * Behavior for a DevExpress ComboBoxEdit that binds the PanelCommands Add, Settings and Remove
 * commands to handlers on the edit itself. Settings and Remove are enabled only while the selected
 * item is a StrategyItemViewModel carrying a strategy. Settings and Add open dialogs through an
 * IDialogService taken from DialogService or, failing that, from the DataContext's service
 * container by DialogServiceName. Add then forwards the picked strategy to the bound AddCommand.
 * The CommandBinding fields keep the instances added in OnAttached so that OnDetaching removes
 * exactly those.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using OBVENO.Strategies.ATM;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;

namespace ChartPanels
{
    public sealed class StrategyComboBoxBehavior : Behavior<ComboBoxEdit>
    {
        /// <summary>
        /// Key for looking up the dialog service in the DataContext's service container. It is
        /// consulted only when DialogService is null.
        /// </summary>
        public static readonly DependencyProperty DialogServiceNameProperty =
            DependencyProperty.Register(nameof(DialogServiceName), typeof(string), typeof(StrategyComboBoxBehavior),
                new PropertyMetadata(null));

        public static readonly DependencyProperty DialogServiceProperty =
            DependencyProperty.Register(nameof(DialogService), typeof(IDialogService), typeof(StrategyComboBoxBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// Receives the strategy picked in the Add dialog as its parameter.
        /// </summary>
        public static readonly DependencyProperty AddCommandProperty =
            DependencyProperty.Register(nameof(AddCommand), typeof(System.Windows.Input.ICommand),
                typeof(StrategyComboBoxBehavior), new PropertyMetadata(null));

        private System.Windows.Input.CommandBinding _addAtmBinding;
        private System.Windows.Input.CommandBinding _accountSettingBinding;
        private System.Windows.Input.CommandBinding _removeAccountBinding;

        private void Remove_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marking the event handled stops the CanExecute query from routing further up the
            // element tree.
            e.CanExecute = GetAtm(sender) != null;
            e.Handled = true;
        }

        private void RemoveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void Setting_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetAtm(sender) != null;
            e.Handled = true;
        }

        private IATMStrategy GetAtm(object sender)
        {
            // The owner of the binding, the associated edit, arrives as sender. A selection that
            // is not a StrategyItemViewModel gives null.
            if (sender is LookUpEditBase editControl)
            {
                return (editControl.EditValue as StrategyItemViewModel)?.Strategy;
            }

            return null;
        }

        private void SettingsExecuted(object sender,
            ExecutedRoutedEventArgs e)
        {
            if (GetService(sender, out var service, out var dataContext))
            {
                // The selected strategy becomes the dialog's view model, shown in a
                // PropertyGridView2 with a single Close button.
                var specVM = GetAtm(sender);

                service?.ShowDialog(
                    new[]
                    {
                        new UICommand("Close", Strings.CloseButton, (ICommand<CancelEventArgs>)null, false, true),
                    }, Strings.SettingsStrategyGrupHeader,
                    IoCExtension.GetViewKey(typeof(PropertyGridView2)), specVM,
                    dataContext);
            }
        }

        private void AddExecuted(object sender,
                ExecutedRoutedEventArgs e)
        {
            GetService(sender, out var service, out var dataContext);
            // The picker view model is created before the dialog opens and kept, so its
            // SelectedStrategy can still be read after the dialog closes. The Added button's
            // can-execute check reads the same property, so that button stays disabled until a
            // strategy is chosen.
            var viewModel = ResolveExtension.Resolve<StrategyPickerViewModel>(dataContext);

            var addCmd = service?.ShowDialog(
                new[]
                {
                    new UICommand("Added", Strings.AddButton,
                        new DelegateCommand(() =>
                        {
                        }, () => viewModel.SelectedStrategy != null), true, false),
                    new UICommand("Cancel", Strings.CancelButton, (ICommand<CancelEventArgs>)null, false, true),
                }, Strings.AddStrategyTitle,
                IoCExtension.GetViewKey(typeof(PlaceholderView4)), viewModel,
                null, dataContext);

            // Only the Added button's id continues; Cancel, closing the dialog or a missing
            // service ends the method here.
            if (addCmd?.Id?.ToString() != "Added")
                return;

            // AddCommand is asked first, so a command that rejects the strategy is never executed.
            if (AddCommand?.CanExecute(viewModel.SelectedStrategy) == true)
                AddCommand?.Execute(viewModel.SelectedStrategy);
        }

        private bool GetService(object sender, out IDialogService service, out object dataContext)
        {
            // An explicitly set DialogService wins. The DataContext is captured either way because
            // callers pass it on to the dialog.
            service = DialogService;
            dataContext = null;
            if (sender is FrameworkElement fe)
            {
                dataContext = fe.DataContext;
            }

            if (service == null)
            {
                if (dataContext is ISupportServices wnd)
                    service = wnd.ServiceContainer.GetService<IDialogService>(
                        DialogServiceName);
            }

            // True only when a service was found by either route.
            return service != null;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            _addAtmBinding = new System.Windows.Input.CommandBinding(PanelCommands.AddCommand, AddExecuted);
            _accountSettingBinding = new System.Windows.Input.CommandBinding(PanelCommands.SettingsCommand,
                SettingsExecuted, Setting_CanExecuted);

            _removeAccountBinding = new System.Windows.Input.CommandBinding(PanelCommands.RemoveCommand,
                RemoveExecuted, Remove_CanExecuted);

            // The bindings sit on the edit itself, so these commands are handled only when they
            // are routed from or through it.
            AssociatedObject.CommandBindings.AddRange(new[]
                { _addAtmBinding, _accountSettingBinding, _removeAccountBinding });
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.CommandBindings.Remove(_addAtmBinding);
            AssociatedObject.CommandBindings.Remove(_accountSettingBinding);
            AssociatedObject.CommandBindings.Remove(_removeAccountBinding);
        }

        public string DialogServiceName
        {
            get => (string)GetValue(DialogServiceNameProperty);
            set => SetValue(DialogServiceNameProperty, value);
        }

        public IDialogService DialogService
        {
            get => (IDialogService)GetValue(DialogServiceProperty);
            set => SetValue(DialogServiceProperty, value);
        }

        public System.Windows.Input.ICommand AddCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(AddCommandProperty);
            set => SetValue(AddCommandProperty, value);
        }
    }
}
