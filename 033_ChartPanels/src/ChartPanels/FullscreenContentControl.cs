/*
 * Moves this control's content into a separate borderless window that covers the owner window's
 * monitor, and moves it back, as the two-way FullscreenMode property turns on and off. Changes
 * made before Loaded are ignored, but OnLoaded enters fullscreen if the property is already true.
 * Entering keeps the element in fullscreenContent, hides the surrounding dock layout item and
 * forwards the window's key events to this control. Exiting undoes these steps and closes the
 * window. Escape, a close request or the layout item becoming visible again all end fullscreen by
 * setting FullscreenMode to false, so a two-way binding sees the change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Extensions;
using Utils.Common.Logging;

namespace ChartPanels
{
    /// <summary>
    /// Обертка для создания окна из любого ContentControl
    /// </summary>
    internal sealed class FullscreenContentControl : ContentControl
    {
        /// <summary>
        /// Null when not fullscreen; ExitFullscreen does nothing while it is null.
        /// </summary>
        private Window? fullscreenWindow;
        private FrameworkElement? fullscreenContent;

        public FullscreenContentControl()
        {
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Defaults to false and binds two-way by default, so exits started from inside the window
        /// are written back to the bound source.
        /// </summary>
        public static readonly DependencyProperty FullscreenModeProperty = DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805330867), typeof(bool), typeof(FullscreenContentControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFullscreenModeChanged));

        private static void OnFullscreenModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FullscreenContentControl) d).ApplyFullscreenMode(e.NewValue as bool?);
        }

        public bool FullscreenMode
        {
            get => (bool) GetValue(FullscreenModeProperty);
            set => SetValue(FullscreenModeProperty, value);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (FullscreenMode)
            {
                EnterFullscreen();
            }
        }

        private void ApplyFullscreenMode(bool? fullscreen)
        {
            // OnLoaded applies a value that was set before the control was loaded.
            if (!IsLoaded)
                return;

            if (fullscreen.HasValue)
            {
                if (fullscreen.Value)
                    EnterFullscreen();
                else
                    ExitFullscreen();
            }
        }

        private void ExitFullscreen()
        {
            if (fullscreenWindow is null)
                return;

            // The layout item and its manager may be absent, in which case only the window and the
            // content are handled.
            BaseLayoutItem? layoutItem = DockLayoutManager.GetLayoutItem(this);
            DockLayoutManager? dockLayoutManager = layoutItem is not null ? DockLayoutManager.GetDockLayoutManager(layoutItem) : null;

            try
            {
                // The layout changes below are wrapped in BeginUpdate and EndUpdate on the dock
                // manager.
                if (dockLayoutManager is not null)
                    dockLayoutManager.BeginUpdate();

                if (layoutItem is not null)
                {
                    // Shows the item hidden on entry; setting IsActive to false and then to true
                    // activates it again even if it was already marked active.
                    layoutItem.Visibility = Visibility.Visible;
                    layoutItem.IsActive = false;
                    layoutItem.IsActive = true;
                }

                // Unhooks everything EnterFullscreen hooked, including Closing, so the Close in
                // finally is not intercepted.
                fullscreenWindow.KeyDown -= OnWindowKeyDown;
                fullscreenWindow.PreviewKeyDown -= OnWindowPreviewKeyDown;
                fullscreenWindow.KeyUp -= OnWindowKeyUp;
                fullscreenWindow.PreviewKeyUp -= OnWindowPreviewKeyUp;
                fullscreenWindow.Closing -= OnWindowClosing;

                if (layoutItem is not null)
                    layoutItem.IsVisibleChanged -= OnLayoutItemVisibleChanged;

                LoadingDecorator? w;
                if ((w = fullscreenWindow.Content as LoadingDecorator) is not null)
                {
                    // Detaches the element from the decorator before it becomes this control's
                    // Content again.
                    w.LoadingChild = null;
                }
                Content = fullscreenContent;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805330820), ex, true);
            }
            finally
            {
                // Runs after a logged failure too, so the layout update is ended and the window
                // closed and dropped.
                dockLayoutManager?.EndUpdate();

                fullscreenWindow?.Close();
                fullscreenWindow = null;
            }
        }

        private void EnterFullscreen()
        {
            FrameworkElement? w;
            Window? window;
            DockLayoutManager? dockLayoutManager = null;

            BaseLayoutItem? item = DockLayoutManager.GetLayoutItem(this);
            if (item is not null)
            {
                // The owner is the layout item's parent window when there is one, otherwise the
                // window that contains this control.
                window = item.GetParentWindow() ?? Window.GetWindow(this);
                dockLayoutManager = DockLayoutManager.GetDockLayoutManager(item);
            }
            else
                window = Window.GetWindow(this);

            // Only FrameworkElement content can be moved; otherwise no window is created.
            if ((w = Content as FrameworkElement) == null)
                return;
            // The element leaves this control's tree, so its DataContext is copied instead of
            // inherited.
            if ((fullscreenContent = w) != null)
                fullscreenContent.DataContext = DataContext;

            try
            {
                dockLayoutManager?.BeginUpdate();

                fullscreenWindow = new ThemedWindow();

                fullscreenWindow.BeginInit();
                
                fullscreenWindow.Owner = window;
                fullscreenWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                // Uses the owner's monitor, or the primary monitor when there is no owner; the
                // window covers that monitor's full bounds.
                var screen = window == null ?
                    System.Windows.Forms.Screen.PrimaryScreen :
                    System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle);
                var bounds = screen?.Bounds ?? System.Drawing.Rectangle.Empty;
                var deviceRect = new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                // Screen bounds are in device pixels; with an owner they go through
                // GetScaledRectFromDevice, and without one they are used unchanged.
                var rect = window == null ? deviceRect : window.GetScaledRectFromDevice(deviceRect);
                fullscreenWindow.Top = rect.Top;
                fullscreenWindow.Left = rect.Left;
                fullscreenWindow.Width = rect.Width;
                fullscreenWindow.Height = rect.Height;
                fullscreenWindow.ResizeMode = ResizeMode.NoResize;
                fullscreenWindow.BorderThickness = new Thickness(0);
                fullscreenWindow.WindowStyle = WindowStyle.None;
                fullscreenWindow.DataContext = DataContext;
                fullscreenWindow.Content = 
                    new LoadingDecorator
                    {
                        LoadingChild = fullscreenContent,
                        UseFadeEffect = false,
                        UseSplashScreen = false
                    };
                fullscreenWindow.Padding = new Thickness(0);

                // Key events in the separate window don't route through this control's tree, so
                // the handlers below forward them.
                fullscreenWindow.KeyDown += OnWindowKeyDown;
                fullscreenWindow.PreviewKeyDown += OnWindowPreviewKeyDown;

                fullscreenWindow.KeyUp += OnWindowKeyUp;
                fullscreenWindow.PreviewKeyUp += OnWindowPreviewKeyUp;

                fullscreenWindow.Closing += OnWindowClosing;

                if (item is not null)
                    item.IsVisibleChanged += OnLayoutItemVisibleChanged;

                fullscreenWindow.EndInit();

                fullscreenWindow.Show();
                // Clears Content so the element belongs only to the fullscreen window, then hides
                // the layout item it came from.
                Content = null;

                if (item is not null)
                    item.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805331050), ex, true);
            }
            finally
            {
                dockLayoutManager?.EndUpdate();
            }
        }

        private void OnLayoutItemVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // ExitFullscreen runs after FullscreenMode is already false, so making the item
            // visible there does not come back through this handler.
            if (FullscreenMode && e.NewValue is bool v && v)
                FullscreenMode = false;
        }

        private void OnWindowClosing(object? sender, CancelEventArgs e)
        {
            if (!FullscreenMode)
                return;

            // A close while still fullscreen is cancelled and turned into FullscreenMode = false,
            // posted so it runs after this event; that path restores the content and closes the
            // window itself.
            e.Cancel = true;
            Dispatcher.BeginInvoke(DisableFullscreen);
        }

        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            // Handlers in the original tree see the key first; Escape closes the window only if
            // none of them handled it.
            RaiseEvent(e);
            if (e.Handled)
                return;

            if (e.Key == Key.Escape)
                fullscreenWindow?.Close();
        }

        private void OnWindowKeyUp(object sender, KeyEventArgs e)
        {
            RaiseEvent(e);
        }

        private void OnWindowPreviewKeyUp(object sender, KeyEventArgs e)
        {
            RaiseEvent(e);
        }

        private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            RaiseEvent(e);
        }

        /// <summary>
        /// Setting the property goes through OnFullscreenModeChanged to ExitFullscreen.
        /// </summary>
        private void DisableFullscreen()
        {
            FullscreenMode = false;
        }
    }
}
