// Stand-in for the DevExpress.Mvvm splash screen service (DevExpress MVVM framework): what a view model shows in a
// waiting screen, and the service that shows and closes it.
using System;

namespace DevExpress.Mvvm
{
    public interface ISplashScreenManagerService
    {
        DXSplashScreenViewModel ViewModel { get; set; }

        void Show();

        void Close();
    }

    public class DXSplashScreenViewModel : ViewModelBase
    {
        public bool IsIndeterminate { get => GetProperty(() => IsIndeterminate); set => SetProperty(() => IsIndeterminate, value); }

        public string Title { get => GetProperty(() => Title); set => SetProperty(() => Title, value); }

        public string Subtitle { get => GetProperty(() => Subtitle); set => SetProperty(() => Subtitle, value); }

        public string Copyright { get => GetProperty(() => Copyright); set => SetProperty(() => Copyright, value); }

        public string Status { get => GetProperty(() => Status); set => SetProperty(() => Status, value); }

        public Uri Logo { get => GetProperty(() => Logo); set => SetProperty(() => Logo, value); }
    }
}
