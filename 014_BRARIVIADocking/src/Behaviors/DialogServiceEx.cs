/*
 * Extends the DevExpress dialog service with an explicit or searched-for owner window and hooks
 * around each dialog's lifetime. ShowDialog with an owner stores it in a field that the next
 * CreateDialogWindowCore call consumes; the caller's SetWindowOwner setting is saved when each
 * window is created and restored when that dialog closes. When a dialog loads, the pre-show
 * command runs and an OpenDialogMessage is sent through the resolved IMessenger; on close the
 * Loaded handler is removed, the post-show command runs and a CloseDialogMessage is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;

namespace BRARIVIA.Docking.Behaviors
{
    public class DialogServiceEx : DialogService, IDialogServiceEx
    {

        public static readonly DependencyProperty PreShowCommandProperty = DependencyProperty.Register("PreShowCommand", typeof(ICommand), typeof(DialogServiceEx));
        public static readonly DependencyProperty PostShowCommandProperty = DependencyProperty.Register("PostShowCommand", typeof(ICommand), typeof(DialogServiceEx));
        public static readonly DependencyProperty FindOwnerForLayoutPanelProperty = DependencyProperty.Register("FindOwnerForLayoutPanel", typeof(bool), typeof(DialogServiceEx), new PropertyMetadata(false));

        public ICommand PreShowCommand
        {
            get { return (ICommand)GetValue(PreShowCommandProperty); }
            set { SetValue(PreShowCommandProperty, value); }
        }
        public ICommand PostShowCommand
        {
            get { return (ICommand)GetValue(PostShowCommandProperty); }
            set { SetValue(PostShowCommandProperty, value); }
        }
        public bool FindOwnerForLayoutPanel
        {
            get { return (bool)GetValue(FindOwnerForLayoutPanelProperty); }
            set { SetValue(FindOwnerForLayoutPanelProperty, value); }
        }
        /// <summary>
        /// The first Window among the visual parents wins; Window.GetWindow is the fallback.
        /// </summary>
        public Window GetOwner()=> LayoutTreeHelper.GetVisualParents(this.AssociatedObject, null).OfType<Window>().FirstOrDefault() ?? Window.GetWindow(this.AssociatedObject);

        public Style GetWindowStyle() => this.DialogStyle;

        private Window owner;
        public UICommand ShowDialog(Window owner, IEnumerable<UICommand> dialogCommands, string title, string documentType, object viewModel, object parameter, object parentViewModel)
        {
            // The interface ShowDialog has no owner parameter, so the owner is passed to
            // CreateDialogWindowCore through this field.
            this.owner = owner;
            return ((IDialogService)this).ShowDialog(dialogCommands, title, documentType, viewModel, parameter, parentViewModel);
        }

        private bool setWindowOwner;
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.PreShowCommand?.CanExecute(null) == true)
                this.PreShowCommand.Execute(null);
            this.Resolve<IMessenger>().Send(new OpenDialogMessage((Window)sender));
        }

        protected override Window CreateDialogWindowCore()
        {
            var window = base.CreateDialogWindowCore();
            // The caller's setting is saved before the code below may overwrite it, and
            // OnDialogWindowClosed restores it.
            this.setWindowOwner = this.SetWindowOwner;
            if (this.owner != null)
            {
                window.Owner = this.owner;
                // Clearing the field makes the explicit owner apply to this one dialog only.
                this.owner = null;
                // The explicit owner is already assigned, so the service's own owner setting is
                // switched off for this dialog.
                this.SetWindowOwner = false;
                return window;
            }
            if (this.FindOwnerForLayoutPanel)
                this.SetWindowOwner = !window.FindAndSetWindowOwner(this.AssociatedObject);
            return window;
        }
        protected override Window CreateDialogWindow(object view)
        {
            var window = base.CreateDialogWindow(view);
            // Each window gets its own subscription, which OnDialogWindowClosed removes.
            window.Loaded += this.window_Loaded;
            return window;
        }
        protected override void OnDialogWindowClosed(object sender, EventArgs e)
        {
            base.OnDialogWindowClosed(sender, e);
            // Restores the value saved in CreateDialogWindowCore for this dialog.
            this.SetWindowOwner = this.setWindowOwner;
            var window = (Window)sender;
            window.Loaded -= this.window_Loaded;
            if (this.PostShowCommand?.CanExecute(null) == true)
                this.PostShowCommand.Execute(null);
            this.Resolve<IMessenger>().Send(new CloseDialogMessage(window));
        }
    }
}
