using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

#pragma warning disable 1591


namespace ChartPanels {
    /// <summary>
    ///     Returns whether the bound value equals the converter parameter; converting back yields the parameter when the value is true.
    /// </summary>
    internal sealed class ParameterEqualityConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return object.Equals(value, parameter);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is bool isChecked && isChecked) {
                return parameter;
            }

            return Binding.DoNothing;
        }
    }

    internal sealed class
        DialogPanel : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private bool contentLoaded;

        public DialogPanel () {
            InitializeComponent ();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode ("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }

            contentLoaded = true;
            var uriString = EmbeddedStringLoader.Lookup(1805279706);
            System.Uri resourceLocater = new System.Uri(uriString, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode ("PresentationBuildTasks", "7.0.0.0")]
        [System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            contentLoaded = true;
        }
    }

    internal sealed class
        ComboBoxPanel : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        internal DevExpress.Xpf.Editors.ComboBoxEdit LanguageBox;
        private bool contentLoaded;

        public ComboBoxPanel () {
            InitializeComponent ();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }

            contentLoaded = true;
            string uri = EmbeddedStringLoader.Lookup(1805283547);
            System.Uri resourceLocater = new System.Uri(uri, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            if (connectionId == 1) {
                LanguageBox = (DevExpress.Xpf.Editors.ComboBoxEdit) target;

                return;
            }

            contentLoaded = true;
        }
    }

    /// <summary>
    ///     Binds the wizard navigation commands and asks the wizard's data context to confirm each step
    /// </summary>
    internal sealed class WizardNavigationBehavior : DevExpress.Mvvm.UI.Interactivity.Behavior<DevExpress.Xpf.Controls.Wizard> {
        #region Fields

        private static readonly System.Windows.Input.RoutedCommand backCommand = new();

        private static readonly System.Windows.Input.RoutedCommand nextCommand = new();

        private static readonly System.Windows.Input.RoutedCommand forwardCommand = new();

        private static readonly System.Windows.Input.RoutedCommand cancelCommand = new();

        private static readonly System.Windows.Input.RoutedCommand finishCommand = new();

        #endregion
        #region Properties

        public static System.Windows.Input.RoutedCommand BackCommand => backCommand;

        public static System.Windows.Input.RoutedCommand NextCommand => nextCommand;

        public static System.Windows.Input.RoutedCommand ForwardCommand => forwardCommand;

        public static System.Windows.Input.RoutedCommand CancelCommand => cancelCommand;

        public static System.Windows.Input.RoutedCommand FinishCommand => finishCommand;

        #endregion
        #region Methods

        /// <summary>
        ///     Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        /// <remarks>
        ///     Override this to hook up functionality to the AssociatedObject.
        /// </remarks>
        protected override void OnAttached() {
            base.OnAttached();
            System.Windows.Input.CommandBindingCollection commandBindings = base.AssociatedObject.CommandBindings;
            commandBindings.Add(new System.Windows.Input.CommandBinding(command: BackCommand,
                executed: OnBackExecuted, canExecute: OnBackCanExecute));
            commandBindings.Add(new System.Windows.Input.CommandBinding(command: NextCommand,
                executed: OnNextExecuted,
                canExecute: (_, canExecuteRoutedEventArgs) => {
                    canExecuteRoutedEventArgs.CanExecute = true;
                    canExecuteRoutedEventArgs.Handled    = true;
                }));
            commandBindings.Add(new System.Windows.Input.CommandBinding(command: ForwardCommand,
                executed: OnForwardExecuted, canExecute: OnForwardCanExecute));
            commandBindings.Add(new System.Windows.Input.CommandBinding(command: CancelCommand,
                executed: OnCancelExecuted,
                canExecute: (_, canExecuteRoutedEventArgs) => {
                    canExecuteRoutedEventArgs.CanExecute = true;
                    canExecuteRoutedEventArgs.Handled    = true;
                }));
            commandBindings.Add(new System.Windows.Input.CommandBinding(command: FinishCommand,
                executed: OnFinishExecuted, canExecute: OnFinishCanExecute));
        }

        /// <summary>
        ///     Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.
        /// </summary>
        /// <remarks>
        ///     Override this to unhook functionality from the AssociatedObject.
        /// </remarks>
        protected override void OnDetaching() {
            System.Windows.Input.CommandBinding[] commandBindings =
                base.AssociatedObject.CommandBindings.OfType<System.Windows.Input.CommandBinding>()
                    .ToArray();

            HashSet<System.Windows.Input.ICommand> commands = new(collection: new System.Windows.Input.RoutedCommand[] {
                BackCommand, NextCommand, ForwardCommand, CancelCommand, FinishCommand
            });

            System.Windows.Input.CommandBindingCollection bindings = base.AssociatedObject.CommandBindings;
            foreach (System.Windows.Input.CommandBinding commandBinding in commandBindings) {
                if (commands.Contains(commandBinding.Command)) {
                    bindings.Remove(commandBinding);
                }
            }

            base.OnDetaching();
        }

        private void OnBackCanExecute(object _, System.Windows.Input.CanExecuteRoutedEventArgs canExecuteRoutedEventArgs) {
            canExecuteRoutedEventArgs.CanExecute = true;
            canExecuteRoutedEventArgs.Handled    = true;
        }

        private async void OnBackExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs executedRoutedEventArgs) {
            DevExpress.Xpf.Controls.Wizard wizard = (DevExpress.Xpf.Controls.Wizard) sender;
            if (wizard.DataContext is not IAsyncConfirmer confirmer) {
                return;
            }

            if (await confirmer.ConfirmSave(executedRoutedEventArgs.Parameter)) {
                wizard.GoBack();
            }

            executedRoutedEventArgs.Handled = true;
        }

        private async void OnNextExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs executedRoutedEventArgs) {
            DevExpress.Xpf.Controls.Wizard wizard = (DevExpress.Xpf.Controls.Wizard) sender;
            if (wizard.DataContext is not IAsyncConfirmer confirmer) {
                return;
            }

            if (await confirmer.ConfirmClose(executedRoutedEventArgs.Parameter)) {
                wizard.GoNext();
            }

            executedRoutedEventArgs.Handled = true;
        }

        private void OnForwardCanExecute(object _, System.Windows.Input.CanExecuteRoutedEventArgs canExecuteRoutedEventArgs) { canExecuteRoutedEventArgs.CanExecute = true; }

        private async void OnForwardExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs executedRoutedEventArgs) {
            DevExpress.Xpf.Controls.Wizard wizard = (DevExpress.Xpf.Controls.Wizard) sender;
            if (wizard.DataContext is not IAsyncConfirmer confirmer) {
                return;
            }

            if (await confirmer.ConfirmDelete(executedRoutedEventArgs.Parameter)) {
                wizard.GoNext();
            }

            executedRoutedEventArgs.Handled = true;
        }

        private void OnCancelExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs executedRoutedEventArgs) {
            ((DevExpress.Xpf.Controls.Wizard) sender).DoCancel();
            executedRoutedEventArgs.Handled = true;
        }

        private void OnFinishCanExecute(object _, System.Windows.Input.CanExecuteRoutedEventArgs canExecuteRoutedEventArgs) {
            canExecuteRoutedEventArgs.CanExecute = true;
            canExecuteRoutedEventArgs.Handled    = true;
        }

        private async void OnFinishExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs executedRoutedEventArgs) {
            DevExpress.Xpf.Controls.Wizard wizard = (DevExpress.Xpf.Controls.Wizard) sender;
            if (wizard.DataContext is not IAsyncConfirmer confirmer) {
                return;
            }

            if (await confirmer.ConfirmReset(executedRoutedEventArgs.Parameter)) {
                wizard.DoFinish();
            }

            executedRoutedEventArgs.Handled = true;
        }

        #endregion
    }

    /// <summary>
    ///     Pauses and resumes data updates of a tree list and saves its node state
    /// </summary>
    internal sealed class TreeListStateService : DevExpress.Mvvm.UI.ServiceBaseGeneric<DevExpress.Xpf.Grid.TreeListView>, IRefreshable, IActivatable3 {
        #region Methods

        void IActivatable3.Show() { base.AssociatedObject.DataControl.BeginDataUpdate(); }

        void IActivatable3.Hide() { base.AssociatedObject.DataControl.EndDataUpdate(); }

        void IRefreshable.Reload() { base.AssociatedObject.SaveNodesState(); }

        #endregion
    }

    internal sealed class
        InfoPanel : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private bool contentLoaded;

        public InfoPanel () {
            InitializeComponent ();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode ("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }

            contentLoaded = true;
            var uri = EmbeddedStringLoader.Lookup(1805278291);
            System.Uri resourceLocater = new System.Uri(uri, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode ("PresentationBuildTasks", "7.0.0.0")]
        [System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            contentLoaded = true;
        }
    }
}
