/*
 * Message box content view that sets IsWinUI on itself once loaded, true when its host window is a
 * WinUIDialogWindow. Hyperlink navigation first looks up the link's URI scheme in the view model's
 * SchemaActions and runs the matching action; otherwise it opens the URI through the shell, and
 * any error is logged instead of thrown.
 */
using System;
using BRARIVIA.Docking.ViewModels;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Navigation;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.WindowsUI;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.Views
{
    [Guid("4198F0E0-5DAA-4763-843C-5D2CFC49E5D5")]
    public partial class MessageBoxView
    {
        /// <summary>
        /// Registered as inheritable, so a value set on the view is also read by its descendants.
        /// </summary>
        public static readonly DependencyProperty IsWinUIProperty = DependencyProperty.RegisterAttached(
            "IsWinUI", typeof(bool), typeof(MessageBoxView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public MessageBoxView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public static void SetIsWinUI(DependencyObject element, bool value)
        {
            element.SetValue(IsWinUIProperty, value);
        }

        public static bool GetIsWinUI(DependencyObject element)
        {
            return (bool) element.GetValue(IsWinUIProperty);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Done on load because the view has no parent window while its constructor runs.
            SetIsWinUI(this, LayoutHelper.FindParentObject<Window>(this) is WinUIDialogWindow);
        }

        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                var viewModel = DataContext as CustomMessageBoxViewModel;
                var schemaActions = viewModel?.SchemaActions;
                if (schemaActions != null)
                {
                    if (schemaActions.TryGetValue(e.Uri.Scheme, out var action))
                    {
                        action.Invoke(e.Uri);
                        return;
                    }
                }
                // Reached when there is no matching view model, no action table or no entry for
                // the scheme, for example a plain https link.
                Process.Start(new ProcessStartInfo(e.Uri.ToString()) {UseShellExecute = true, Verb = "open"});
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, "MessageBoxView.OnRequestNavigate",ex, true);
            }
        }
    }
}
