/*
 * Hosts DevExpress float groups in a custom window and keeps that window's Win32 placement and
 * taskbar presence in line with the group. CreateWindow builds the window from the float group's
 * location, size, image and caption, raises WindowOnCreated, and routes the window's activation
 * changes into the group's layout item. Those activation changes go through one static queued
 * dispatcher operation. The nested window restores a placement from the attached values on the
 * float group when its handle is created. After load, it tracks its last normal rectangle from
 * position messages, rewrites the maximized position when it is not Normal, and keeps itself in
 * the taskbar.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Threading;
using DevExpress.Utils.Serializing;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Platform;
using DevExpress.Xpf.Docking.VisualElements;
using BRARIVIA.Docking.Converters;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Xaml.Win32;
using NativeMethods = Utils.Xaml.Win32.NativeMethods;

namespace BRARIVIA.Docking.Controls
{
    public class CustomFloatingWindowPresenter : FloatingWindowPresenter
    {
        #region Dependency properties

        /// <summary>
        /// Attached placement values are stored on the float group and marked for layout
        /// serialization, so a saved layout carries the window's last normal rectangle, min and max
        /// points, flags and state. The registered name matches the accessor name.
        /// </summary>
        public static readonly DependencyProperty NormalPositionProperty = DependencyProperty.RegisterAttached(
            "NormalPosition",
            typeof(Rect?),
            typeof(CustomFloatingWindowPresenter),
            new PropertyMetadata());

        /// <summary>
        /// Read when the window handle is created; if unset, the point (-1, -1) is passed as the
        /// minimized position.
        /// </summary>
        public static readonly DependencyProperty MinPositionProperty = DependencyProperty.RegisterAttached(
            "MinPosition",
            typeof(Point?),
            typeof(CustomFloatingWindowPresenter),
            new PropertyMetadata());

        /// <summary>
        /// Read when the window handle is created; if unset, the point (-1, -1) is passed as the
        /// maximized position.
        /// </summary>
        public static readonly DependencyProperty MaxPositionProperty = DependencyProperty.RegisterAttached(
            "MaxPosition",
            typeof(Point?),
            typeof(CustomFloatingWindowPresenter),
            new PropertyMetadata());

        /// <summary>
        /// Read when the window handle is created; if unset, 0 is passed as the placement flags.
        /// </summary>
        public static readonly DependencyProperty FlagsProperty = DependencyProperty.RegisterAttached(
            "Flags",
            typeof(int?),
            typeof(CustomFloatingWindowPresenter),
            new PropertyMetadata());

        /// <summary>
        /// Read when the window handle is created; if unset, the placement is applied with
        /// WindowState.Normal.
        /// </summary>
        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.RegisterAttached(
            "WindowState",
            typeof(WindowState?),
            typeof(CustomFloatingWindowPresenter),
            new PropertyMetadata());

        /// <summary>
        /// Raised directly on the presenter from CreateWindow, with the new window as source. By
        /// then the window's position and size are set, but the activation handlers are not yet
        /// attached.
        /// </summary>
        public static readonly RoutedEvent WindowOnCreatedEvent = EventManager.RegisterRoutedEvent(
            "WindowOnCreated",
            RoutingStrategy.Direct,
            typeof(RoutedEventHandler),
            typeof(CustomFloatingWindowPresenter));

        #endregion

        /// <summary>
        ///     Костыль. https://supportcenter.devexpress.com/ticket/details/t1124777.
        /// </summary>
        private static DispatcherOperation _checkActivationOperation;

        /// <summary>
        /// One delegate is cached per presenter so that every queued activation update calls
        /// ApplyActivation bound to this instance.
        /// </summary>
        private readonly Action<CustomFloatingWindow, bool> _checkActivationAction;
        private          Window                             _actualWindow;

        /// <summary>
        /// Holds the most recent window made by CreateWindow and is null before the first call.
        /// </summary>
        public Window ActualWindow => _actualWindow;

        private void SetActualWindow(Window window)
        {
            _actualWindow = window;
        }

        [XtraSerializableProperty]
        public static void SetNormalPosition(DependencyObject element, Rect? value)
            => element.SetValue(NormalPositionProperty, value);

        [XtraSerializableProperty]
        public static Rect? GetNormalPosition(DependencyObject element) => (Rect?)element.GetValue(NormalPositionProperty);

        [XtraSerializableProperty]
        public static void SetMinPosition(DependencyObject element, Point? value) => element.SetValue(MinPositionProperty, value);

        [XtraSerializableProperty]
        public static Point? GetMinPosition(DependencyObject element) => (Point?)element.GetValue(MinPositionProperty);

        [XtraSerializableProperty]
        public static void SetMaxPosition(DependencyObject element, Point? value) => element.SetValue(MaxPositionProperty, value);

        [XtraSerializableProperty]
        public static Point? GetMaxPosition(DependencyObject element) => (Point?)element.GetValue(MaxPositionProperty);

        [XtraSerializableProperty]
        public static void SetFlags(DependencyObject element, int? value) => element.SetValue(FlagsProperty, value);

        [XtraSerializableProperty]
        public static int? GetFlags(DependencyObject element) => (int?)element.GetValue(FlagsProperty);

        [XtraSerializableProperty]
        public static void SetWindowState(DependencyObject element, WindowState? value)
            => element.SetValue(WindowStateProperty, value);

        [XtraSerializableProperty]
        public static WindowState? GetWindowState(DependencyObject element) => (WindowState?)element.GetValue(WindowStateProperty);

        public CustomFloatingWindowPresenter()
        {
            // The delegate is created once here rather than on each activation event.
            _checkActivationAction = ApplyActivation;
        }

        protected override FloatingPaneWindow CreateWindow()
        {
            var       floatingWindow = new CustomFloatingWindow(this);
            // The layout item of this presenter must be a FloatGroup; any other item type throws
            // InvalidCastException here.
            FloatGroup floatGroup  = (FloatGroup)DockLayoutManager.GetLayoutItem(this);
            DockLayoutManager              dockLayoutManager = DockLayoutManager.GetDockLayoutManager(floatGroup);
            // ScreenHelper turns the group's FloatLocation into the screen point that becomes the
            // window's Left and Top.
            Point floatPoint = ScreenHelper.GetScreenLocation(floatGroup.FloatLocation, dockLayoutManager, false);

            // Icon follows the group's Image one way, so changing the image later updates the open
            // window.
            floatingWindow.SetBinding(
                Window.IconProperty,
                new Binding(nameof(floatGroup.Image)) { Source = floatGroup, Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            // Title follows the group's Caption one way through NullToEmptyStringConverter; the
            // nested window renames its logger from this title.
            floatingWindow.SetBinding(
                Window.TitleProperty,
                new Binding(nameof(floatGroup.Caption))
                {
                    Source              = floatGroup,
                    Mode                = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter           = new NullToEmptyStringConverter()
                });

            // Stored before the event is raised so that WindowOnCreated handlers can already read
            // ActualWindow.
            SetActualWindow(floatingWindow);

            floatingWindow.Left   = floatPoint.X;
            floatingWindow.Top    = floatPoint.Y;
            // Width and Height are copied once rather than bound, so later size changes on the
            // group do not reach this window through here.
            floatingWindow.Width  = floatGroup.Width;
            floatingWindow.Height = floatGroup.Height;

            RaiseEvent(new RoutedEventArgs(WindowOnCreatedEvent, floatingWindow));

            // Both activation and deactivation feed CheckActivation, which sets IsActive on the
            // layout item later rather than inside the event.
            floatingWindow.Activated   += CheckActivated;
            floatingWindow.Deactivated += CheckDeactivated;
            floatingWindow.Closed      += CheckClosed;

            return floatingWindow;
        }

        /// <summary>
        /// Detaches the three handlers from the closed window so that it no longer holds references
        /// to this presenter.
        /// </summary>
        private void CheckClosed(object sender, EventArgs e)
        {
            Window floatingWindow = (Window)sender;
            floatingWindow.Activated   -= CheckActivated;
            floatingWindow.Deactivated -= CheckDeactivated;
            floatingWindow.Closed      -= CheckClosed;
        }

        private void CheckActivated(object sender, EventArgs e)
        {
            CustomFloatingWindow floatingWindow = (CustomFloatingWindow)sender;
            CheckActivation(floatingWindow, true);
        }

        private void CheckDeactivated(object sender, EventArgs e)
        {
            CustomFloatingWindow floatingWindow = (CustomFloatingWindow)sender;
            CheckActivation(floatingWindow, false);
        }

        private void CheckActivation(CustomFloatingWindow window, bool isActive)
        {
            // Example: window A deactivates, then window B activates before the queue runs. The
            // second call finds A's update Pending, aborts it and queues (B, true), so only B's
            // state is applied.
            if (_checkActivationOperation != null)
            {
                if (_checkActivationOperation.Status != DispatcherOperationStatus.Pending)
                {
                    return;
                }

                _checkActivationOperation.Abort();
            }

            // Only one activation update is queued at a time, shared by every presenter because
            // the field is static; a pending update is replaced by a newer event, so after a fast
            // switch between floating windows the latest state wins; events raised while the
            // update runs are dropped. Background
            // priority lets the activation burst settle before the layout item is touched.
            _checkActivationOperation = Dispatcher.BeginInvoke(_checkActivationAction, DispatcherPriority.Background, window, isActive);
            // The Completed handler frees the shared slot so that the next event can queue a new
            // update.
            _checkActivationOperation.Completed += CheckActivationOperation;
        }

        private void CheckActivationOperation(object sender, EventArgs e)
        {
            ((DispatcherOperation)sender).Completed -= CheckActivationOperation;
            // Cleared only on completion; while the field is non-null and not Pending,
            // CheckActivation drops incoming events.
            _checkActivationOperation = null;
        }

        private void ApplyActivation(CustomFloatingWindow window, bool isActive)
        {
            // The layout item is looked up from the window's container at run time; if none is
            // found, nothing is changed.
            BaseLayoutItem layout = DockLayoutManager.GetLayoutItem(window.Container);

            if (layout != null)
            {
                layout.IsActive = isActive;
            }
        }

        /// <summary>
        /// Floating window for one float group that also acts as a logger source under
        /// WindowsGroupLogger. It also takes part in Win32 message handling to keep its placement
        /// and taskbar style.
        /// </summary>
        private sealed class CustomFloatingWindow : FloatingPaneWindow, ILoggerSource
        {
            private static readonly Guid LoggerIdCore = new Guid("8F171B4A-F09C-4BA6-9EF3-113A4CF0640C");
            
            private static readonly System.Reflection.FieldInfo _placeholder1FieldInfo = typeof(FloatingPaneWindow).GetField(
                "Disposable2",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            private static readonly System.Reflection.FieldInfo _placeholder2FieldInfo = typeof(FloatingPaneWindow).GetField(
                "IsDisposed",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            /// <summary>
            /// Last window rectangle seen while WindowState was Normal, captured on
            /// WM_WINDOWPOSCHANGING after load. It stays null until the first such message.
            /// </summary>
            private Rect? _normalRect;

            public CustomFloatingWindow(BaseFloatingContainer container) : base(container)
            {
                // ChildLoggerSources has only a getter, so its list must be created in the
                // constructor.
                ChildLoggerSources = new SyncList<ILoggerSource>();

                LoggerId = LoggerIdCore;
                
                WindowsGroupLogger loggerSource = this.Resolve<WindowsGroupLogger>();
                this.SetParentLoggerSource(loggerSource);

                // Taskbar style is first enforced on Loaded, because the hook below ignores
                // messages until the window is loaded.
                Loaded += OnLoaded;
            }

            protected override void OnSourceInitialized(EventArgs e)
            {
                // The base call runs first because the HwndSource and its handle only exist from
                // this point on.
                base.OnSourceInitialized(e);

                var normalPosition = GetNormalPosition(FloatGroup);

                // A saved placement is applied only when a normal rectangle exists; missing min,
                // max, flags and state values fall back to defaults.
                if (normalPosition != null)
                {
                    Rect normalRect = normalPosition.GetValueOrDefault();
                    var source = (HwndSource)PresentationSource.FromVisual(this);

                    // If the window has no HwndSource, the saved placement is skipped.
                    if (source == null)
                    {
                        return;
                    }

                    IntPtr handle = source.Handle;

                    // Example: a saved NormalPosition of (100, 100, 800, 600) with nothing else
                    // saved gives flags 0, min and max (-1, -1) and a Normal state.
                    var placement = new WindowPlacementInfo
                    {
                        Flags = GetFlags(FloatGroup) ?? 0,
                        NormalPosition = normalRect,
                        MaxPosition = GetMaxPosition(FloatGroup) ?? new Point(-1, -1),
                        MinPosition = GetMinPosition(FloatGroup) ?? new Point(-1, -1),
                        WindowState = GetWindowState(FloatGroup) ?? System.Windows.WindowState.Normal
                    };

                    handle.SetWindowPlacement(placement);
                }
            }

            protected override IntPtr HwndSourceHookHandler(
                IntPtr handle,
                int msg,
                IntPtr wParam,
                IntPtr lParam,
                ref bool handled)
            {
                // Before Loaded, every message goes straight to the base handler, so no rectangle
                // is captured and no placement is rewritten during creation.
                if (!IsLoaded)
                {
                    return base.HwndSourceHookHandler(handle, msg, wParam, lParam, ref handled);
                }

                // Every message after load passes through WatchWindowPositionChanging before the
                // switch below.
                this.WatchWindowPositionChanging(msg, handle, lParam, wParam);

                switch (msg)
                {
                    case 70: // WM_WINDOWPOSCHANGING
                    {
                        // The rectangle is read before the base handler processes the pending
                        // change. So when a Normal window starts maximizing, the value saved is
                        // still its normal rectangle.
                        var        winRect = handle.GetWindowRect();
                        IntPtr _       = base.HwndSourceHookHandler(handle, msg, wParam, lParam, ref handled);

                        if (WindowState == WindowState.Normal)
                        {
                            _normalRect = winRect.ToRect();
                        }

                        return _;
                    }
                    case 71: // WM_WINDOWPOSCHANGED
                    {
                        // The placement is read before the base handler runs, and its values feed
                        // both the rewrite and the log.
                        WindowPlacementInfo placementInfo = handle.GetPlacement();
                        IntPtr              result        = base.HwndSourceHookHandler(handle, msg, wParam, lParam, ref handled);

                        // Applies only to a visible window in a non-Normal state. Its maximized
                        // position is moved to the top-left of the screen that holds the normal
                        // rectangle.
                        if (placementInfo.WindowState != System.Windows.WindowState.Normal)
					    {
						    if (IsVisible)
						    {
                                // Example: a normal rectangle at (2000, 100) on a screen whose
                                // bounds start at (1920, 0) gives MaxPosition (1920, 0). Without a
                                // captured rectangle, the current MaxPosition picks the screen.
                                Point maxLocation = _normalRect?.Location ?? placementInfo.MaxPosition;
                                var   screenRect  = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point((int)maxLocation.X, (int)maxLocation.Y));
							    handle.SetWindowPlacement(
								    new WindowPlacementInfo
								    {
									    NormalPosition = _normalRect ?? placementInfo.NormalPosition,
									    ShowCmd        = placementInfo.ShowCmd,
									    Flags          = placementInfo.Flags,
									    MaxPosition    = new Point(screenRect.X, screenRect.Y),
									    MinPosition    = placementInfo.MinPosition,
									    WindowState    = placementInfo.WindowState
								    });
						    }
					    }

                        // Reads the window's extended styles, with -20 as the index, then logs
                        // them and the placement for this message.
                        int windowExStyle = NativeMethods.GetWindowLong(handle, -20);
                        this.LogDebug("ShowCmd:      {0};\r\nWindowState:  {1};\r\nIsLoaded:     {2};\r\nWindowExStyles: {3};\r\nShowInTaskbar: {4}",
                            placementInfo.ShowCmd,
                            placementInfo.WindowState,
                            IsLoaded,
                            windowExStyle,
                            ShowInTaskbar);

                        // The taskbar style is enforced again on every position change after load,
                        // not only once at load.
                        this.EnsureInTaskBar(handle, windowExStyle);
                        return result;
                    }
                    default:
                    {
                        return base.HwndSourceHookHandler(handle, msg, wParam, lParam, ref handled);
                    }
                }
            }

            protected override void OnFloatStateChanged(FloatState oldValue, FloatState value)
            {
                // Saving a placement info before changing float state.
                Rect? normalRect = _normalRect
                               ?? interopHelperCore?.Handle.GetWindowRect().ToRect();

                base.OnFloatStateChanged(oldValue, value);

                // For some reason, the core sets MaxPosition of the placement info to the #-1, -1# point, so we should manually restore placement info.
                if (value == FloatState.Normal || interopHelperCore == null)
                {
                    return;
                }

                IntPtr handle = interopHelperCore.Handle;
                var    placementInfo = handle.GetPlacement();

                // Keeps the base call's flags, state, show command and min position. It then
                // restores the normal rectangle and uses its top-left as MaxPosition, not the
                // screen origin that the position-changed handler uses.
                var newPlacementInfo = new WindowPlacementInfo
                {
                    Flags       = placementInfo.Flags,
                    WindowState = placementInfo.WindowState,
                    ShowCmd     = placementInfo.ShowCmd,
                    MaxPosition = _normalRect?.Location ?? placementInfo.MaxPosition,
                    MinPosition = placementInfo.MinPosition,
                    NormalPosition = normalRect ?? placementInfo.NormalPosition
                };

                handle.SetWindowPlacement(newPlacementInfo);
            }

            protected override void OnClosed(EventArgs e)
            {
                base.OnClosed(e);
                // Clears the presenter's Icon and Title bindings, so the closed window stops
                // tracking the float group.
                BindingOperations.ClearAllBindings(this);
                // Removes this window from its parent logger's children and drops the link to the
                // parent.
                ParentLoggerSource.ChildLoggerSources.Remove(this);
                ParentLoggerSource = null;
            }

            protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
            {
                base.OnPropertyChanged(e);

                if (e.Property == TitleProperty)
                {
                    // Example: a caption "Orders" reaches Title and the logger becomes "[Orders]".
                    LoggerName = $"[{e.NewValue}]";
                }
            }

            private void OnLoaded(object sender, RoutedEventArgs e)
            {
                // By Loaded, the handle exists, so the current extended styles can be read and
                // logged.
                var       interopHelper = new WindowInteropHelper(this);
                int windowExStyle = NativeMethods.GetWindowLong(interopHelper.Handle, -20);
                this.LogInfo("WindowExStyles: {0}, ShowInTaskbar: {1}", windowExStyle, ShowInTaskbar);
                EnsureInTaskBar(interopHelper.Handle, windowExStyle);
            }

            /// <summary>
            /// Adds WS_EX_APPWINDOW to the given style value only when that bit is missing. If the
            /// bit is already set, SetWindowLong is not called.
            /// </summary>
            private void EnsureInTaskBar(IntPtr handle, int windowExStyle)
            {
                if ((windowExStyle & (int)WindowExStyles.WS_EX_APPWINDOW) != (int)WindowExStyles.WS_EX_APPWINDOW)
                {
                    NativeMethods.SetWindowLong(handle, -20, windowExStyle | (int)WindowExStyles.WS_EX_APPWINDOW);
                }
            }

            #region Implementation of ILoggerSource

            public Guid                                          LoggerId             { get; set; }
            public string                                        LoggerName           { get; set; }
            public LoggingLevel                                  LoggingLevel         { get; set; }
            public ILoggerSource                                 ParentLoggerSource   { get; set; }
            public ICachedCollection<ILoggerSource>              ChildLoggerSources   { get; }
            public event Action LoggerSettingsChanged;

            #endregion
        }
    }
}
