/*
 * Picks and prepares the window for dialogs shown by a DevExpress WinUI dialog service in the
 * docking UI. CreateDialogWindowCore finds the owner window, lets GetDialogWindow choose a
 * size-capped DXDialogWindow for small owners or a DockingWinUIDialogWindow otherwise, and hooks
 * Loaded. On load PreShowCommand runs and an OpenDialogMessage is sent. On close PostShowCommand
 * runs and a CloseDialogMessage follows, so listeners see each dialog open and close in pairs.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.WindowsUI;
using BRARIVIA.Docking.Controls;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;

namespace BRARIVIA.Docking.Behaviors
{
    public class DockingWinUIDialogService : WinUIDialogService
    {
        /// <summary>
        /// Optional command run when the dialog window has loaded, before the open message; it gets
        /// a null parameter and runs only if CanExecute(null) returns true.
        /// </summary>
        public static readonly DependencyProperty PreShowCommandProperty = DependencyProperty.Register("PreShowCommand",
            typeof(ICommand),
            typeof(DockingWinUIDialogService),
            new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty PostShowCommandProperty = DependencyProperty.Register("PostShowCommand",
            typeof(ICommand),
            typeof(DockingWinUIDialogService),
            new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// When true, CreateDialogWindowCore also assigns the owner through the SetWindowOwner
        /// extension; when false that step is skipped.
        /// </summary>
        public static readonly DependencyProperty FindOwnerForLayoutPanelProperty = DependencyProperty.Register(
            "FindOwnerForLayoutPanel",
            typeof(bool),
            typeof(DockingWinUIDialogService),
            new PropertyMetadata(false)
        );

        /// <summary>
        /// Width cap applied only to the fallback DXDialogWindow; the default of positive infinity
        /// means no cap.
        /// </summary>
        public static readonly DependencyProperty ModalMaxWidthProperty = DependencyProperty.Register(
            "ModalMaxWidth",
            typeof(double),
            typeof(DockingWinUIDialogService),
            new PropertyMetadata(double.PositiveInfinity)
        );

        /// <summary>
        /// Owner size below which the fallback window is used; width and height are checked
        /// separately, so failing either one is enough.
        /// </summary>
        public static readonly DependencyProperty StartModalSizeProperty = DependencyProperty.Register(
            "StartModalSize",
            typeof(Size),
            typeof(DockingWinUIDialogService),
            new PropertyMetadata(new Size(350, 200)));

        public ICommand PreShowCommand
        {
            get => (ICommand) GetValue(PreShowCommandProperty);
            set => SetValue(PreShowCommandProperty, value);
        }

        public ICommand PostShowCommand
        {
            get => (ICommand) GetValue(PostShowCommandProperty);
            set => SetValue(PostShowCommandProperty, value);
        }

        public bool FindOwnerForLayoutPanel
        {
            get => (bool) GetValue(FindOwnerForLayoutPanelProperty);
            set => SetValue(FindOwnerForLayoutPanelProperty, value);
        }

        public double ModalMaxWidth
        {
            get => (double)GetValue(ModalMaxWidthProperty);
            set => SetValue(ModalMaxWidthProperty, value);
        }
        public Size StartModalSize
        {
            get => (Size)GetValue(StartModalSizeProperty);
            set => SetValue(StartModalSizeProperty, value);
        }
        private DXDialogWindow GetDialogWindow(Window owner)
        {
            // A null owner makes both comparisons null, which counts as false, so without an owner
            // the docking window is chosen. Example: an owner of 300x600 against the default
            // 350x200 fails on width and gets the fallback window.
            if (owner?.ActualWidth < StartModalSize.Width || owner?.ActualHeight < StartModalSize.Height)
            {
                return new DXDialogWindow
                {
                    MaxWidth = ModalMaxWidth,
                };
            }
            return new DockingWinUIDialogWindow();
        }

        private void WindowOnLoaded(object sender, RoutedEventArgs e)
        {
            var window = (Window) sender;
            if (PreShowCommand?.CanExecute(null) ?? false)
            {
                PreShowCommand.Execute(null);
            }
            if (!window.Topmost)
            {
                // Turning Topmost on and straight off raises the window above others without
                // leaving it pinned; a window that is already topmost is left alone.
                window.Topmost = true;
                window.Topmost = false;
            }
            this.Resolve<IMessenger>().Send(new OpenDialogMessage(window));
        }

        protected override Window CreateDialogWindowCore()
        {
            var owner = AssociatedObject.FindOwnerWindow();
            var window = GetDialogWindow(owner);
            window.Loaded += WindowOnLoaded;
            if (!FindOwnerForLayoutPanel) return window;
            // The service's SetWindowOwner flag becomes the inverse of the extension's result, so
            // it stays true only when the extension reports that it did not set the owner.
            SetWindowOwner = !window.SetWindowOwner(owner);
            return window;
        }

        protected override void OnDialogWindowClosed(object sender, System.EventArgs e)
        {
            base.OnDialogWindowClosed(sender, e);
            var window = (DXDialogWindow)sender;
            window.Loaded -= WindowOnLoaded;
            if (PostShowCommand?.CanExecute(null) ?? false)
            {
                PostShowCommand.Execute(null);
            }
            this.Resolve<IMessenger>().Send(new CloseDialogMessage(window));
        }
    }
}
