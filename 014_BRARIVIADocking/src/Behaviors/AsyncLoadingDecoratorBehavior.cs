/*
 * Shows a LoadingDecorator's splash while its view model completes asynchronous initialization. On
 * Loaded, a DataContext that implements ISupportInitializeAsync and is not yet initialized turns
 * the splash on. InitializeAsync is then queued at Background priority, so the decorator can
 * render before the work starts. InitializeViewModel hides the splash once the await finishes.
 */
using System;
using DevExpress.Xpf.Core;
using DevExpress.Mvvm.UI.Interactivity;
using BRARIVIA.Docking.ViewModels;

namespace BRARIVIA.Docking.Behaviors {
    public class AsyncLoadingDecoratorBehavior : Behavior<LoadingDecorator> {

        protected override void OnAttached() {
            base.OnAttached();
            // The splash stays off unless Loaded finds a view model that still needs
            // initialization.
            AssociatedObject.IsSplashScreenShown = false;
            AssociatedObject.Loaded += OnLoaded;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.IsSplashScreenShown = false;
            AssociatedObject.Loaded -= OnLoaded;
        }

        void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            var decorator = (LoadingDecorator)sender;
            var viewModel = decorator.DataContext as ISupportInitializeAsync;
            if (viewModel != null && !viewModel.IsInitialized) {
                decorator.IsSplashScreenShown = true;
                decorator.Dispatcher.BeginInvoke(new Action<ISupportInitializeAsync, LoadingDecorator>(InitializeViewModel),
                    System.Windows.Threading.DispatcherPriority.Background, viewModel, decorator);
            }
        }

        async void InitializeViewModel(ISupportInitializeAsync vm, LoadingDecorator l) {
            await vm.InitializeAsync();
            // If InitializeAsync throws, this line is not reached and the splash stays shown.
            l.IsSplashScreenShown = false;
        }
    }
}
