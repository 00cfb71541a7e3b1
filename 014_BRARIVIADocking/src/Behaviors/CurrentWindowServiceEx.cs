/*
 * Extends the DevExpress current-window service with optional SizeToContent and ResizeMode values
 * that are pushed onto the window, plus extra window operations. Each value is applied when its
 * property changes while a window exists, and again when the actual window changes, so a value
 * bound before the window is resolved still takes effect.
 */
using System.Windows;
using DevExpress.Mvvm.UI;

namespace BRARIVIA.Docking.Behaviors
{
    public class CurrentWindowServiceEx : CurrentWindowService, ICurrentWindowServiceEx
    {
        public static readonly DependencyProperty SizeToContentProperty =
            DependencyProperty.Register(nameof(SizeToContent), typeof(SizeToContent?), typeof(CurrentWindowServiceEx), new PropertyMetadata(null, OnSizeTocontentChanged));


        public static readonly DependencyProperty ResizeModeProperty =
            DependencyProperty.Register(nameof(ResizeMode), typeof(ResizeMode?), typeof(CurrentWindowServiceEx), new PropertyMetadata(null, OnResizeModeChanged));

 
        private static void OnSizeTocontentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var service = (CurrentWindowServiceEx)d;
            // A null new value fails the type test, so clearing the property leaves the window's
            // current setting in place.
            if (service.ActualWindow != null && e.NewValue is SizeToContent)
                service.ActualWindow.SizeToContent = (SizeToContent)e.NewValue;
        }


        public SizeToContent? SizeToContent
        {
            get { return (SizeToContent?)GetValue(SizeToContentProperty); }
            set { SetValue(SizeToContentProperty, value); }
        }
        private static void OnResizeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var service = (CurrentWindowServiceEx)d;
            if (service.ActualWindow != null && e.NewValue is ResizeMode)
                service.ActualWindow.ResizeMode = (ResizeMode)e.NewValue;
        }
        public ResizeMode? ResizeMode
        {
            get { return (ResizeMode?)GetValue(ResizeModeProperty); }
            set { SetValue(ResizeModeProperty, value); }
        }

        protected override void OnActualWindowChanged(Window oldWindow)
        {
            base.OnActualWindowChanged(oldWindow);
            var actualWindow = ActualWindow;
            // Values stored before this window was resolved are applied here.
            if (SizeToContent.HasValue)
                actualWindow.SizeToContent = SizeToContent.Value;
            if (ResizeMode.HasValue)
                actualWindow.ResizeMode = ResizeMode.Value;
        }
        bool ICurrentWindowServiceEx.IsClosed
        {
            // A window that is only hidden also reports as closed.
            get { return !ActualWindow.IsVisible; }
        }

        void ICurrentWindowServiceEx.Top()
        {
            // Topmost is raised briefly so Activate brings the window to the front, then the
            // previous flag is restored.
            var topmost = ActualWindow.Topmost;
            ActualWindow.Topmost = true;
            ActualWindow.Activate();
            ActualWindow.Topmost = topmost;
        }

        /// <summary>
        /// WPF closes the window when DialogResult is set and throws if the window was not opened
        /// with ShowDialog.
        /// </summary>
        public void SetDialogResult(bool? dialogResult) => this.ActualWindow.DialogResult = dialogResult;

        public Window GetWindow() => this.ActualWindow;
    }
}
