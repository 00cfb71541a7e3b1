// Stand-in for DevExpress.Xpf.Core.DialogService and the dialog windows (DevExpress WPF): the service creates the view
// named by the document type, puts it into a dialog window with the given commands, shows it modally and returns the
// command the dialog was closed with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;

namespace DevExpress.Xpf.Core
{
    public class DialogButton : Button
    {
        public UICommand UICommand { get; set; }
    }

    public class DialogButtonsControl : ItemsControl
    {
    }

    public class DXDialogWindow : ThemedWindow
    {
        public static readonly DependencyProperty CommandsSourceProperty = DependencyProperty.Register(
            nameof(CommandsSource), typeof(IEnumerable<UICommand>), typeof(DXDialogWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandButtonsPanelProperty = DependencyProperty.Register(
            nameof(CommandButtonsPanel), typeof(ItemsPanelTemplate), typeof(DXDialogWindow), new PropertyMetadata(null));

        private DialogButtonsControl footer;

        public DXDialogWindow()
        {
        }

        public DXDialogWindow(string title)
        {
            Title = title;
        }

        public IEnumerable<UICommand> CommandsSource
        {
            get => (IEnumerable<UICommand>)GetValue(CommandsSourceProperty);
            set => SetValue(CommandsSourceProperty, value);
        }

        public ItemsPanelTemplate CommandButtonsPanel
        {
            get => (ItemsPanelTemplate)GetValue(CommandButtonsPanelProperty);
            set => SetValue(CommandButtonsPanelProperty, value);
        }

        public static readonly DependencyProperty ShowIconProperty = DependencyProperty.Register(
            nameof(ShowIcon), typeof(bool), typeof(DXDialogWindow), new PropertyMetadata(true));

        public bool ShowIcon
        {
            get => (bool)GetValue(ShowIconProperty);
            set => SetValue(ShowIconProperty, value);
        }

        public UICommand DialogResultCommand { get; private set; }

        public DialogButtonsControl ActualFooter => footer ??= CreateDefaultFooter();

        public IEnumerable<DialogButton> FooterButtons => ActualFooter.Items.OfType<DialogButton>();

        protected virtual DialogButtonsControl CreateDefaultFooter()
        {
            var control = new DialogButtonsControl();
            foreach (UICommand command in CommandsSource ?? Enumerable.Empty<UICommand>())
            {
                var button = new DialogButton { UICommand = command, Content = command.Caption, IsDefault = command.IsDefault, IsCancel = command.IsCancel };
                button.Click += (s, e) => CloseWith(((DialogButton)s).UICommand);
                control.Items.Add(button);
            }
            return control;
        }

        private void CloseWith(UICommand command)
        {
            var args = new System.ComponentModel.CancelEventArgs();
            if (command.Command != null)
            {
                if (!command.Command.CanExecute(args))
                    return;
                command.Command.Execute(args);
                if (args.Cancel)
                    return;
            }
            DialogResultCommand = command;
            if (command.AllowCloseWindow)
                Close();
        }

        public UICommand ShowDialogWindow()
        {
            DialogResultCommand = null;
            ShowDialog();
            return DialogResultCommand ?? CommandsSource?.FirstOrDefault(c => c.IsCancel);
        }

        /// <summary>
        /// Shows the window with the buttons of a message box; the result is the pressed button's, or
        /// <paramref name="defaultResult"/> when the window is closed without one.
        /// </summary>
        public MessageBoxResult ShowDialogWindow(MessageBoxButton dialogButtons, MessageBoxResult defaultResult, MessageBoxResult? cancelResult)
        {
            MessageBoxResult[] results = dialogButtons switch
            {
                MessageBoxButton.OKCancel => new[] { MessageBoxResult.OK, MessageBoxResult.Cancel },
                MessageBoxButton.YesNo => new[] { MessageBoxResult.Yes, MessageBoxResult.No },
                MessageBoxButton.YesNoCancel => new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel },
                _ => new[] { MessageBoxResult.OK },
            };
            MessageBoxResult cancel = cancelResult ?? results.Last();
            var localizer = new DXDialogWindowMessageBoxButtonLocalizer();
            CommandsSource = results.Select(r => new UICommand(r, localizer.Localize(r), null, r == results[0], r == cancel)).ToArray();
            footer = null;
            return ShowDialogWindow()?.Id is MessageBoxResult result ? result : defaultResult;
        }
    }

    public class DXDialogWindowMessageBoxButtonLocalizer : IMessageBoxButtonLocalizer
    {
        /// <summary>
        /// The captions are fixed English words (OK, Cancel, Yes, No), and any other result falls
        /// back to its enum name; DevExpress instead takes these captions from its localization
        /// resources for the current UI culture.
        /// </summary>
        public string Localize(MessageBoxResult button) => button switch
        {
            MessageBoxResult.OK => "OK",
            MessageBoxResult.Cancel => "Cancel",
            MessageBoxResult.Yes => "Yes",
            MessageBoxResult.No => "No",
            _ => button.ToString(),
        };
    }

    public class DialogService : ViewServiceBase, IDialogService
    {
        public static readonly DependencyProperty DialogStyleProperty = DependencyProperty.Register(
            nameof(DialogStyle), typeof(Style), typeof(DialogService), new PropertyMetadata(null));

        public static readonly DependencyProperty SetWindowOwnerProperty = DependencyProperty.Register(
            nameof(SetWindowOwner), typeof(bool), typeof(DialogService), new PropertyMetadata(true));

        public Style DialogStyle
        {
            get => (Style)GetValue(DialogStyleProperty);
            set => SetValue(DialogStyleProperty, value);
        }

        public bool SetWindowOwner
        {
            get => (bool)GetValue(SetWindowOwnerProperty);
            set => SetValue(SetWindowOwnerProperty, value);
        }

        UICommand IDialogService.ShowDialog(IEnumerable<UICommand> dialogCommands, string title, string documentType, object viewModel, object parameter, object parentViewModel)
        {
            object view = CreateAndInitializeView(documentType, viewModel, parameter, parentViewModel);
            Window window = CreateDialogWindow(view);
            window.Title = title;
            if (window is DXDialogWindow dialog)
                dialog.CommandsSource = dialogCommands;
            window.Closed += OnDialogWindowClosed;
            if (window is DXDialogWindow dx)
                return dx.ShowDialogWindow();
            bool? result = window.ShowDialog();
            return dialogCommands?.FirstOrDefault(c => result == true ? c.IsDefault : c.IsCancel);
        }

        protected virtual Window CreateDialogWindowCore()
        {
            return new DXDialogWindow();
        }

        protected virtual Window CreateDialogWindow(object view)
        {
            Window window = CreateDialogWindowCore();
            window.Content = view;
            if (DialogStyle != null)
                window.Style = DialogStyle;
            if (SetWindowOwner && AssociatedObject != null)
                window.Owner = Window.GetWindow(AssociatedObject);
            return window;
        }

        protected virtual void OnDialogWindowClosed(object sender, EventArgs e)
        {
            ((Window)sender).Closed -= OnDialogWindowClosed;
        }
    }
}
