// Stand-in for DevExpress.Xpf.Core.SplashScreenManagerService (DevExpress WPF): shows the view model's title, subtitle
// and status in a small borderless window over its owner until it is closed.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;

namespace DevExpress.Xpf.Core
{
    public class SplashScreenManagerService : ServiceBase, ISplashScreenManagerService
    {
        private Window window;

        public DXSplashScreenViewModel ViewModel { get; set; }

        /// <summary>
        /// Shows a fixed window of three bound text lines and a progress bar on the calling thread,
        /// whereas DevExpress shows its splash screen on a separate UI thread.
        /// </summary>
        public void Show()
        {
            var panel = new StackPanel { Margin = new Thickness(16) };
            foreach (var path in new[] { nameof(DXSplashScreenViewModel.Title), nameof(DXSplashScreenViewModel.Subtitle), nameof(DXSplashScreenViewModel.Status) })
            {
                var text = new TextBlock();
                text.SetBinding(TextBlock.TextProperty, new Binding(path));
                panel.Children.Add(text);
            }
            panel.Children.Add(new ProgressBar { Height = 4, IsIndeterminate = ViewModel?.IsIndeterminate ?? true });
            this.window = new Window
            {
                Content = panel,
                DataContext = ViewModel,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Owner = AssociatedObject == null ? null : Window.GetWindow(AssociatedObject),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            this.window.Show();
        }

        public void Close()
        {
            this.window?.Close();
            this.window = null;
        }
    }
}
