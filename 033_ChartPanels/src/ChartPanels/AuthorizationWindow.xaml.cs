using System.Windows;
using DevExpress.Xpf.Core;
using BRARIVIA.Platform.ViewModels.Connections;

namespace ChartPanels
{
    /// <summary>
    /// The sign-in window: the server, login, password and workspace to start with. Its view model
    /// closes it through the current window service with the dialog result.
    /// </summary>
    internal sealed partial class AuthorizationWindow : ThemedWindow
    {
        public AuthorizationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box does not bind, so its text is handed to the view model as it changes.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is AuthorizationViewModel viewModel)
            {
                viewModel.Password = passwordBox.Password;
            }
        }
    }
}
