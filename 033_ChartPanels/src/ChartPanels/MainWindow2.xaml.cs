/*
 * Code-behind for a themed main window that hosts a DevExpress DockLayoutManager, follows the
 * MainViewModel found in its DataContext, and restores the window's size and placement from the
 * active workspace. The window handle is captured in OnSourceInitialized, and LoadWorkspaceAsync
 * must run after that: it applies placement, hooks WndProc, binds the dock items and deserializes
 * the saved layout. Windows session-end messages drive a small closing-state machine that
 * OnClosing reads to decide how the view model handles the close. The layout serialize and
 * deserialize events only write window, panel and float-group details to the log.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Core.Extensions;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Controls;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Docking.Views.Panels;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Xaml.Win32;
using NativeMethods = DevExpress.Xpf.Core.NativeMethods;

// ReSharper disable BitwiseOperatorOnEnumWithoutFlags

namespace ChartPanels
{
    [System.Runtime.InteropServices.GuidAttribute("2DA8D8D8-9FD5-472E-8840-420216492A15")]
    internal sealed partial class MainWindow2 : ThemedWindow
    {
        /// <summary>
        /// Used for the layout diagnostics dumps. The constructor rejects null, so it is never
        /// null.
        /// </summary>
        private readonly Logger _logger;
        
        /// <summary>
        /// Created in the constructor with this window as owner. GetDockLayoutService always
        /// returns this same instance.
        /// </summary>
        private readonly CurrentDockLayoutManagerService _currentDockLayoutManagerService;
        /// <summary>
        /// Set only when DataContext changes to a MainViewModel. Most handlers use null-conditional
        /// access because it is null until then.
        /// </summary>
        private MainViewModel _viewModel;

        /// <summary>
        /// Records how a pending close was triggered by WM_QUERYENDSESSION and WM_ENDSESSION, so
        /// OnClosing can pick the matching view-model call.
        /// </summary>
        private enum ClosingState
        {
            /// <summary>
            /// Ordinary close. OnClosing treats it the same as Cancel.
            /// </summary>
            None,
            
            /// <summary>
            /// Set when the query-end-session check found something that blocks closing. OnClosing
            /// then skips the view model entirely.
            /// </summary>
            Start,
            
            /// <summary>
            /// Set when the session end was blocked (Start) and WM_ENDSESSION then reports that the
            /// session is not ending. OnClosing handles it as a normal close.
            /// </summary>
            Cancel,
            
            /// <summary>
            /// The session is ending. OnClosing passes true to OnClosingExecute.
            /// </summary>
            Force
        }
        
        /// <summary>
        /// Only OnClosing's default branch resets this to None. Start and Force persist across
        /// later closes.
        /// </summary>
        private ClosingState _closingState = ClosingState.None;

        /// <summary>
        /// Null until OnSourceInitialized. SetWindowPlacement guards it with ?., but the layout
        /// event handlers and LoadWorkspaceAsync dereference it directly.
        /// </summary>
        private HwndSource _hwndSource;
        
        public MainWindow2(Logger logger)
        {
            if (logger is null)
                throw new ArgumentNullException(nameof(logger));
            
            _logger = logger;
            _currentDockLayoutManagerService = new CurrentDockLayoutManagerService
            {
                OwnerWindow = this
            };
            InitializeComponent();
            
            // dockManager exists only after InitializeComponent, so the behavior is attached here
            // rather than in the initializer above.
            Interaction.GetBehaviors(dockManager).Add(_currentDockLayoutManagerService);
            DataContextChanged += OnDataContextChanged;

            // Forwards each application theme change to the view model. Changes raised before a
            // view model is assigned are dropped.
            ThemeManager.ApplicationThemeChanged += (_, s) => _viewModel?.SendCommandToReplayTargets(s.ThemeName);

            // Takes the difference between the full and usable primary-screen sizes, clamped at 0.
            // Example: with a height of 1080 and a full-screen client height of 1017, deltaHeight
            // is 63.
            var deltaWidth = Math.Max(SystemParameters.PrimaryScreenWidth - SystemParameters.FullPrimaryScreenWidth, 0);
            var deltaHeight = Math.Max(SystemParameters.PrimaryScreenHeight - SystemParameters.FullPrimaryScreenHeight, 0);
            // Caps the initial size at 1530x914 device-independent units. Continuing the example,
            // the height is min(1017 - 63, 914) = 914, and a 1920-wide screen with no width delta
            // gives a width of 1530.
            Width = Math.Min(SystemParameters.FullPrimaryScreenWidth - deltaWidth, 1530);
            Height = Math.Min(SystemParameters.FullPrimaryScreenHeight - deltaHeight, 914);
        }

        /// <summary>
        /// Attached property with a null default and no change callback. It only stores a value on
        /// any DependencyObject for bindings to read.
        /// </summary>
        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.RegisterAttached("PopupContent", typeof(object), typeof(MainWindow2), new PropertyMetadata(default(object)));
        public static void SetPopupContent(DependencyObject d, object value)
        {
            d.SetValue(PopupContentProperty, value);
        }
        public static object GetPopupContent(DependencyObject d)
        {
            return d.GetValue(PopupContentProperty);
        }
        
        #region ICurrentDockLayoutManagerService

        public ICurrentDockLayoutManagerService GetDockLayoutService() => _currentDockLayoutManagerService;

        #endregion
        
        #region Base Class Events

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Each time the window is activated, the dock layout root is marked active as well.
            dockManager.LayoutRoot.IsActive = true;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Any move switches the startup location to Manual. OnViewModelActiveLayoutChanged can
            // set it back from the workspace.
            WindowStartupLocation = WindowStartupLocation.Manual;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            LoggerHelper.LogInfo(this, $"#{nameof(MainWindow2)}: OnClosing: with state = {_closingState}", _closingState);
            // Start leaves e untouched and skips the view model. Force asks the view model to
            // close with force = true. None and Cancel reset the state to None and run the normal,
            // non-forced close.
            switch (_closingState)
            {
                case ClosingState.Start:
                    break;

                case ClosingState.Force:
                    _viewModel?.OnClosingExecute(true, e);
                    break;

                default:
                    _closingState = ClosingState.None;
                    _viewModel?.OnClosingExecute(false, e);
                    break;
            }
            // The base call runs after the view model, so Closing subscribers see whatever cancel
            // value OnClosingExecute set.
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            LoggerHelper.LogInfo(this, $"#{nameof(MainWindow2)}: OnClosed with state = {_closingState}", _closingState);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HwndSource is only available from this point on. It is needed for the WndProc
            // hook and for reading and writing the Win32 placement.
            _hwndSource = (HwndSource)PresentationSource.FromDependencyObject(this);
        }

        #endregion

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Moves the PropertyChanged subscription from the old view model to the new one. A
            // non-MainViewModel value only unsubscribes and leaves _viewModel as it was.
            var viewModelOld = e.OldValue as MainViewModel;
            var viewModelNew = e.NewValue as MainViewModel;
            if (viewModelOld != null)
                viewModelOld.PropertyChanged -= OnViewModelPropertyChanged;
            if (viewModelNew != null)
            {
                viewModelNew.PropertyChanged += OnViewModelPropertyChanged;
                _viewModel = viewModelNew;
            }
        }

        /// <summary>
        /// Installed by LoadWorkspaceAsync. Both session messages are marked handled. Every other
        /// message is passed to WatchWindowPositionChanging and left unhandled.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case (int)WmMessages.WM_QUERYENDSESSION:
                {
                    handled = true;
                    // For WM_QUERYENDSESSION, returning 1 allows the session to end and returning
                    // 0 blocks it. lParam carries the end-session reason flags.
                    if (!HandleQueryEndSessionWindowMessage((EndSession)lParam.ToInt64()))
                        return IntPtr.Zero;
                    return new IntPtr(1);
                }

                case (int)WmMessages.WM_ENDSESSION:
                {
                    handled = true;
                    // A nonzero wParam means the session really is ending.
                    HandleEndSessionWindowMessage(wParam.ToInt32() != 0, (EndSession)lParam.ToInt64());
                    return IntPtr.Zero;
                }

                default:
                {
                    this.WatchWindowPositionChanging(msg, hwnd, lParam, wParam);
                    break;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Blocks the session end when RequestCloseMainWindow yields any item and records Start.
        /// Otherwise it records Force and allows the end, which also covers having no view model.
        /// </summary>
        private bool HandleQueryEndSessionWindowMessage(EndSession endSession)
        {
            LoggerHelper.LogInfo(this, $"#{nameof(MainWindow2)}: WM_QUERYENDSESSION: {{0}}", endSession);
            var needCancel = _viewModel?.RequestCloseMainWindow().Any() ?? false;
            if (needCancel)
            {
                _closingState = ClosingState.Start;
                return false;
            }

            _closingState = ClosingState.Force;
            return true;
        }

        private void HandleEndSessionWindowMessage(bool isEnded, EndSession endSession)
        {
            LoggerHelper.LogInfo(this, $"#{nameof(MainWindow2)}: WM_ENDSESSION: {{0}}, reason = {{1}}", isEnded, endSession);
            // Only Start combined with a session that is not ending gives Cancel. Every other
            // combination gives Force. Example: a query that was blocked (Start) followed by
            // wParam 0 gives Cancel, and the Close below then goes through OnClosing's default
            // branch with force = false.
            _closingState = _closingState == ClosingState.Start && !isEnded
                ? ClosingState.Cancel
                : ClosingState.Force;
            Close();
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to ActiveWorkspace re-applies the window bounds and placement.
            if (e.PropertyName == nameof(_viewModel.ActiveWorkspace)) 
                OnViewModelActiveLayoutChanged();
        }

        /// <summary>
        /// newWorkspace must be non-null because MainWindowSettings is read before any null check.
        /// Saved Win32 placement settings are applied verbatim and nothing else runs. Otherwise a
        /// placement is written only for a maximized workspace that has a normal rect.
        /// </summary>
        private void SetWindowPlacement(WorkspaceViewModel newWorkspace)
        {
            if (newWorkspace.MainWindowSettings != null)
            {
                var ws = newWorkspace.MainWindowSettings;

                _hwndSource?.Handle.SetWindowPlacement(new WindowPlacementInfo
                {
                    Flags = ws.Flags,
                    WindowState = ws.WindowState,
                    NormalPosition = ws.NormalPosition,
                    MaxPosition = ws.MaxPosition,
                    MinPosition = ws.MinPosition,
                });
                return;
            }

            if (newWorkspace?.WindowNormalRect == null || newWorkspace.WindowState != WindowState.Maximized)
                return;
            
            // WindowNormalRect is in device-independent units. SetWindowPlacement works in device
            // pixels, so the rect is transformed first.
            var normalRect = this.TransformToDevice(newWorkspace?.WindowNormalRect ?? Rect.Empty);

            // Writing Maximized together with the normal rect means restoring from maximized
            // returns to that rect. The -1,-1 positions and Flags = 0 leave the min and max
            // positions unspecified.
            _hwndSource?.Handle.SetWindowPlacement(
                new WindowPlacementInfo
                {
                    WindowState = (WindowState)(newWorkspace?.WindowState ?? default),
                    MaxPosition = new Point(-1, -1),
                    MinPosition = new Point(-1, -1),
                    NormalPosition = new Rect()
                    {
                        X = normalRect.Left,
                        Y = normalRect.Top,
                        Width = Math.Abs(normalRect.Right - normalRect.Left),
                        Height = Math.Abs(normalRect.Bottom - normalRect.Top),
                    },
                    Flags = 0
                }
            );
        }

        private void OnViewModelActiveLayoutChanged()
        {
            var newWorkspace = _viewModel?.ActiveWorkspace;
            if (newWorkspace == null) 
                return;
            // This only matters before the window is first shown, and OnLocationChanged resets it
            // to Manual after any move.
            WindowStartupLocation = newWorkspace.WindowStartupLocation;

            if (newWorkspace.MainWindowSettings == null)
            {
                // Without saved settings, a maximized workspace is first laid out as Normal using
                // its maximized rect. SetWindowPlacement then maximizes it with the normal rect as
                // the restore bounds. A null WindowState becomes Normal.
                WindowState = newWorkspace.WindowState ==  WindowState.Maximized 
                    ? WindowState.Normal : newWorkspace.WindowState.GetValueOrDefault();
                Rect? boundsRect =  newWorkspace.WindowState ==  WindowState.Maximized 
                    ? newWorkspace.WindowMaximizedRect : newWorkspace.WindowNormalRect;
                ApplyNormalRect(boundsRect);
            }
                
            SetWindowPlacement(newWorkspace);

            // Runs after the placement is applied, including on the saved-settings path.
            _viewModel.ResumeUpdateTimer();
        }

        private void OnDockLayoutManagerActivated(object sender, DockItemActivatedEventArgs e)
        {
            // Keeps the workspace's SelectedPanel in step with the item activated in the dock
            // manager. Items whose DataContext is not an IPanelViewModel are ignored.
            if (_viewModel?.ActiveWorkspace != null)
            {
                if (((FrameworkElement)e.Item)?.DataContext is  IPanelViewModel panelViewModel) 
                    _viewModel.ActiveWorkspace.SelectedPanel = panelViewModel;
            }
        }

        /// <summary>
        /// Logging only, and it changes no layout state. It is skipped when there is no active
        /// workspace.
        /// </summary>
        private void OnDockLayoutManagerSerializingLayout(object sender, RoutedEventArgs e)
        {
            var layout = _viewModel?.ActiveWorkspace;
            if (layout == null)
                return;
            
            _logger.LogInfo("Layout saving is called");
            _logger.LogInfo("---\tCurrent WindowPlacement");
            var windowPlacement = _hwndSource.Handle.GetPlacement();
            _logger.LogInfo(nameof(WindowState).LabelFormat(24), WindowState);
            _logger.LogInfo(nameof(Left).LabelFormat(24), Left);
            _logger.LogInfo(nameof(Top).LabelFormat(24), Top);
            _logger.LogInfo(nameof(Width).LabelFormat(24), Width);
            _logger.LogInfo(nameof(Height).LabelFormat(24), Height);
            _logger.LogInfo("IsMinimized".LabelFormat(24), _hwndSource.Handle.IsMinimized());
            _logger.LogInfo(nameof(windowPlacement.MaxPosition).LabelFormat(24), windowPlacement.MaxPosition);
            _logger.LogInfo(nameof(windowPlacement.MinPosition).LabelFormat(24), windowPlacement.MinPosition);
            _logger.LogInfo(nameof(windowPlacement.NormalPosition).LabelFormat(24), windowPlacement.NormalPosition);
            _logger.LogInfo(nameof(windowPlacement.WindowState).LabelFormat(24), windowPlacement.WindowState);
            _logger.LogInfo("---\tEnd of Current WindowPlacement before layout saving\n");

            foreach (var curLayout in layout.LayoutsSource)
            {
                _logger.LogInfo($" - Layout '{curLayout.Id}'");
                _logger.LogInfo(nameof(curLayout.Name).LabelFormat(24), curLayout.Name);
                _logger.LogInfo(nameof(curLayout.IsActive).LabelFormat(24), curLayout.IsActive);
                _logger.LogInfo("Panels".LabelFormat(24), string.Empty);
                // Panels are listed under the layout whose Id matches their LayoutId.
                foreach (var curPanel in layout.PanelsSource.Where(p => p.LayoutId == curLayout.Id))
                {
                    _logger.LogInfo($" - Panel '{curPanel.Id}'");
                    _logger.LogInfo(nameof(curPanel.Name).LabelFormat(24), curPanel.Name);
                    _logger.LogInfo(nameof(curPanel.Title).LabelFormat(24), curPanel.Title);
                    _logger.LogInfo(nameof(curPanel.DataContext).LabelFormat(24), curPanel.DataContext?.GetType());
                    _logger.LogInfo(nameof(curPanel.IsActive).LabelFormat(24), curPanel.IsActive);
                    _logger.LogInfo(nameof(curPanel.IsVisible).LabelFormat(24), curPanel.IsVisible);
                }
            }
            _logger.LogInfo("---\tEnd of Current Status before saving\n");

            // For each float group, the screen rectangle is found in one of two ways. A group
            // whose parent window has its own HwndSource uses the Win32 window rect and placement.
            // Otherwise the rect is computed from PointToScreen, and the placement stays null and
            // is logged as null.
            foreach (FloatGroup floatGroup in dockManager.FloatGroups)
            {
                var parentWindow = floatGroup.GetParentWindow();
                if (parentWindow == null) 
                    continue;

                var hwndSource = (HwndSource)PresentationSource.FromVisual(parentWindow);
                var topLeftOffsetFloatGroup = new Point(parentWindow.Left, parentWindow.Top);

                NativeMethods.RECT windowRect = default;
                System.Windows.Forms.Screen floatGroupScreen;
                WindowPlacementInfo floatGroupWindowPlacement = null;
                if (hwndSource != null)
                {
                    // it is real floating group
                    NativeMethods.GetWindowRect(hwndSource.Handle, ref windowRect);
                    floatGroupScreen = System.Windows.Forms.Screen.FromHandle(hwndSource.Handle);
                    floatGroupWindowPlacement = hwndSource.Handle.GetPlacement();
                }
                else
                {
                    // it is docked  [tab/other] group
                    var pointOne = parentWindow.PointToScreen(topLeftOffsetFloatGroup);
                    // The bottom-right corner is the parent's Left+Width and Top+Height, converted
                    // to screen coordinates the same way as the top-left corner.
                    var pointTwo = parentWindow.PointToScreen(
                        new Point(
                            parentWindow.Left + parentWindow.Width, 
                            parentWindow.Top + parentWindow.Height
                        )
                    );
                    // The screen is chosen by the top-left corner only, truncated to integers.
                    floatGroupScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)pointOne.X, (int)pointOne.Y));
                    windowRect = new NativeMethods.RECT((int)pointOne.X, (int)pointOne.Y, (int)pointTwo.X, (int)pointTwo.Y);
                }
                _logger.LogInfo($" - Group '{floatGroup.Name}'");
                _logger.LogInfo(nameof(IPanelViewModel.Title).LabelFormat(24), floatGroup.ActualCaption);
                _logger.LogInfo(nameof(floatGroup.FloatLocation).LabelFormat(24), floatGroup.FloatLocation);
                _logger.LogInfo(nameof(floatGroup.FloatSize).LabelFormat(24), floatGroup.FloatSize);
                _logger.LogInfo(nameof(floatGroup.IsClosed).LabelFormat(24), floatGroup.IsClosed);
                _logger.LogInfo(nameof(floatGroup.Visibility).LabelFormat(24), floatGroup.Visibility);
                _logger.LogInfo(nameof(floatGroup.FloatState).LabelFormat(24), floatGroup.FloatState);
                _logger.LogInfo(nameof(topLeftOffsetFloatGroup).LabelFormat(24), topLeftOffsetFloatGroup);
                _logger.LogInfo("ActualSize".LabelFormat(24), new Size(parentWindow.Width, parentWindow.Height));
                _logger.LogInfo(nameof(parentWindow.IsVisible).LabelFormat(24), parentWindow.IsVisible);
                _logger.LogInfo(nameof(parentWindow.WindowState).LabelFormat(24), parentWindow.WindowState);
                _logger.LogInfo(nameof(windowRect).LabelFormat(24), new Point(windowRect.left, windowRect.top));
                _logger.LogInfo(nameof(windowRect).LabelFormat(24), new Size(windowRect.Width, windowRect.Height));
                _logger.LogInfo(nameof(floatGroupScreen.DeviceName).LabelFormat(24), floatGroupScreen.DeviceName);
                _logger.LogInfo(nameof(floatGroupScreen.Primary).LabelFormat(24), floatGroupScreen.Primary);
                _logger.LogInfo(nameof(floatGroupScreen.Bounds).LabelFormat(24), floatGroupScreen.Bounds);
                _logger.LogInfo(nameof(floatGroupScreen.WorkingArea).LabelFormat(24), floatGroupScreen.WorkingArea);
                _logger.LogInfo(nameof(floatGroupWindowPlacement.MinPosition).LabelFormat(24), floatGroupWindowPlacement?.MinPosition);
                _logger.LogInfo(nameof(floatGroupWindowPlacement.MaxPosition).LabelFormat(24), floatGroupWindowPlacement?.MaxPosition);
                _logger.LogInfo(nameof(floatGroupWindowPlacement.NormalPosition).LabelFormat(24), floatGroupWindowPlacement?.NormalPosition);
            }
            _logger.LogInfo("---\tEnd of Current Status before saving\n");
        }
        
        /// <summary>
        /// Logging only. It requires _hwndSource to be set, as the serializing handler does.
        /// </summary>
        private void OnDockLayoutManagerStartDeserializing(object sender, StartDeserializingEventArgs e)
        {
            _logger.LogInfo("Layout restoration is called");
            _logger.LogInfo("---\tCurrent WindowPlacement");
            var windowPlacement = _hwndSource.Handle.GetPlacement();
            _logger.LogInfo(nameof(WindowState).LabelFormat(24), WindowState);
            _logger.LogInfo(nameof(Left).LabelFormat(24), Left);
            _logger.LogInfo(nameof(Top).LabelFormat(24), Top);
            _logger.LogInfo(nameof(Width).LabelFormat(24), Width);
            _logger.LogInfo(nameof(Height).LabelFormat(24), Height);
            _logger.LogInfo("IsMinimized".LabelFormat(24), _hwndSource.Handle.IsMinimized());
            _logger.LogInfo(nameof(windowPlacement.MaxPosition).LabelFormat(24), windowPlacement.MaxPosition);
            _logger.LogInfo(nameof(windowPlacement.MinPosition).LabelFormat(24), windowPlacement.MinPosition);
            _logger.LogInfo(nameof(windowPlacement.NormalPosition).LabelFormat(24), windowPlacement.NormalPosition);
            _logger.LogInfo(nameof(windowPlacement.WindowState).LabelFormat(24), windowPlacement.WindowState);
        }

        /// <summary>
        /// Cancels docking of an item from a float group when the group's remaining panels exist
        /// and are all hidden. Example: dragging panel A out of a group with hidden panel B gives
        /// [B], so docking is cancelled. A group holding only A gives an empty list, so docking
        /// proceeds.
        /// </summary>
        private void OnDockLayoutManagerStartDocking(object sender, ItemCancelEventArgs e)
        {
            var item = e.Item;
            var fg = item.GetParentFloatGroup();
            if (fg == null) return;

            var itemsInFG = fg.GetItems();
            var itemsVMToFloat = new List<PanelViewModelBase>();
            Enumerable.Repeat(item, 1).FindPanels(itemsVMToFloat, null);
            var otherItemsVM = new List<PanelViewModelBase>();
            // Panels found under the dragged item are excluded from the "other" set, even when
            // they are reached through other items.
            itemsInFG.Where(i => i != item).FindPanels(otherItemsVM, p => !itemsVMToFloat.Contains(p));
            e.Cancel = otherItemsVM.Any() && otherItemsVM.All(i => !i.IsVisible);
            e.Handled = e.Cancel;
        }

        /// <summary>
        /// A null rect leaves the bounds unchanged. Values are applied as device-independent units.
        /// </summary>
        public void ApplyNormalRect(Rect? windowRect)
        {
            if (windowRect == null)
                return;

            Left = windowRect!.Value.Left;
            Top = windowRect!.Value.Top;
            Width = windowRect!.Value.Width;
            Height = windowRect!.Value.Height;
        }

        /// <summary>
        /// Requires an assigned view model with a non-null ActiveWorkspace and an initialized
        /// HwndSource. Placement is applied before the hook is installed and before the layout is
        /// loaded.
        /// </summary>
        public async Task LoadWorkspaceAsync()
        {
            var activeWorkspace = _viewModel.ActiveWorkspace;
            SetWindowPlacement(activeWorkspace);

            // handle events for window state
            _hwndSource.AddHook(WndProc);
            
            // The path is resolved against the window's DataContext, so a later ActiveWorkspace
            // change rebinds the dock items automatically.
            dockManager.SetBinding(DockLayoutManager.ItemsSourceProperty, new Binding(nameof(MainViewModel.ActiveWorkspace) + "." + nameof(WorkspaceViewModel.LayoutsSource)));

            if (!activeWorkspace.Model.LayoutString.IsNullOrWhiteSpace())
            {
                var layoutString = activeWorkspace.Model.LayoutString.PrepareLayout();
                
                // Serialization is enabled only for the duration of this deserialization.
                DXSerializer.SetEnabled(dockManager, true);
                dockManager.DeserializeFromString(layoutString);
                DXSerializer.SetEnabled(dockManager, false);
                
                // Cleanup of the restored layout runs only when a saved layout string was present.
                // PostInitialize below runs in both cases.
                dockManager.RemoveEmptyClosedPanels();
                dockManager.FixDecomposedGroups();
            }
            activeWorkspace.PostInitialize();

            _viewModel.HideReplayPlayerIfNotAllowed();

            // The setup wizard is queued on the dispatcher at Normal priority, and this method
            // completes only after the wizard finishes.
            if (_viewModel.ShowSetupWorkspaceDialog) 
                await Dispatcher.InvokeAsync(() => _viewModel.RunSetupWizard(), DispatcherPriority.Normal);
        }

        private void OnQuickStartPanelButtonMouseClick(object sender, MouseButtonEventArgs e)
        {
            // Passes the raw mouse event args as the command parameter. Nothing happens if the
            // view model or the command is null.
            _viewModel?.QuickStartClickedCommand?.TryExecute(e);
        }
    }
}
