namespace BRARIVIA.Docking.Extensions
{
    using global::BRARIVIA.Docking.Controls;
    using global::System;
    using global::System.Runtime.InteropServices;
    using global::System.Windows;
    using global::System.Windows.Forms;
    using global::System.Windows.Interop;
    using global::Utils.Xaml.Win32;
    using global::OBVENO.View;

    /// <summary>
    /// Window placement position holder.
    /// </summary>
    public static class WindowPlacementExtensions
    {
        /// <summary>
        /// Dependency attached property named previous rect.
        /// </summary>
        public static readonly DependencyProperty PreviousRectProperty =
            DependencyProperty.RegisterAttached("PreviousRect", typeof(Rect?), typeof(WindowPlacementExtensions),
                new PropertyMetadata(null));

        /// <summary>
        /// Setter for over <see cref="WindowPlacementExtensions.PreviousRectProperty"/> property.
        /// </summary>
        public static void SetPreviousRect(DependencyObject element, Rect value)
        {
            element.SetValue(WindowPlacementExtensions.PreviousRectProperty, value);
        }

        /// <summary>
        /// Getter for over <see cref="WindowPlacementExtensions.PreviousRectProperty"/> property.
        /// </summary>
        public static Rect? GetPreviousRect(DependencyObject element)
        {
            return (Rect?)element.GetValue(WindowPlacementExtensions.PreviousRectProperty);
        }

        /// <summary>
        /// Check if a window is minimized.
        /// </summary>
        /// <param name="hWnd">A window handle.</param>
        /// <returns>True if window is minimized, otherwise False.</returns>
        public static bool IsMinimized(this IntPtr hWnd)
        {
            return NativeMethods.IsIconic(hWnd);
        }

        /// <summary>
        /// Get the current placement of a window.
        /// </summary>
        ///<param name="hWnd">A window handle. </param>
        ///<returns> A <see cref="WindowPlacementInfo"/> object.</returns>
        public static WindowPlacementInfo GetPlacement(this IntPtr hWnd)
        {
            // Win32 requires length to hold the structure size before the call, so it is set
            // before GetWindowPlacement.
            var placement = new WINDOWPLACEMENT();
            placement.length = Marshal.SizeOf(placement);
            // The return value is not checked; on an invalid handle the zeroed structure yields a
            // Normal state with an empty rect.
            NativeMethods.GetWindowPlacement(hWnd, ref placement);
            var placementInfo = new WindowPlacementInfo()
            {
                Flags = placement.flags,
                MinPosition = new Point(placement.minPosition.X, placement.minPosition.Y),
                WindowState = placement.showCmd.ConvertCmdShowTo(),
                MaxPosition = new Point(placement.maxPosition.X, placement.maxPosition.Y)
            };
            // Win32 stores right and bottom edges, WPF wants width and height: left 100, right 900
            // gives width 800.
            placementInfo.NormalPosition = new Rect(
                    placement.normalPosition.Left,
                    placement.normalPosition.Top,
                    placement.normalPosition.Right - placement.normalPosition.Left,
                    placement.normalPosition.Bottom - placement.normalPosition.Top);
            return placementInfo;
        }

        /// <summary>
        /// Sets the window placement.
        /// </summary>
        /// <param name = "hWnd">A window handle.</param>
        /// <param name="placementInfo">Placement to apply.</param>
        public static void SetWindowPlacement(this IntPtr hWnd, WindowPlacementInfo placementInfo)
        {
            var rect = placementInfo.NormalPosition;
            var minPosition = placementInfo.MinPosition;
            var maxPosition = placementInfo.MaxPosition;
            var placement = new WINDOWPLACEMENT()
            {
                normalPosition = new RECT((int)rect.Left, (int)rect.Top, (int)rect.Right, (int)rect.Bottom),
                flags = placementInfo.Flags,
                minPosition = new POINT((int)minPosition.X, (int)minPosition.Y),
                maxPosition = new POINT((int)maxPosition.X, (int)maxPosition.Y),
                showCmd = placementInfo.ShowCmd ?? placementInfo.WindowState.ConvertToShowCmd()
            };
            // Set after the initializer, because the structure size is fixed and does not depend
            // on the field values.
            placement.length = Marshal.SizeOf(placement);
            NativeMethods.SetWindowPlacement(hWnd, ref placement);
        }

        /// <summary>
        /// Set a window rect.
        /// </summary>
        public static void SetWindowRect(this IntPtr hWnd, Rect rect)
        {
            // A zero insert-after handle with these flags keeps the z-order slot and also shows
            // the window; coordinates are truncated to whole pixels.
            NativeMethods.SetWindowPos(hWnd, IntPtr.Zero, (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height, SetWindowPosFlags.ShowWindow);
        }

        /// <summary>
        /// Get a window pos structure.
        /// </summary>
        public static Rect GetWindowPosStructure(this IntPtr lParam)
        {
            var windowPos = Marshal.PtrToStructure<WINDOWPOS>(lParam);
            // Width and height are made non-negative, so a negative cx or cy from the message
            // still yields a valid Rect.
            var currentRect = new Rect { X = windowPos.x, Y = windowPos.y, Width = Math.Abs(windowPos.cx), Height = Math.Abs(windowPos.cy) };
            return currentRect;
        }

        /// <summary>
        /// Check minimizing window from the lParam of a window message.
        /// </summary>
        public static bool CheckMinimizing(this IntPtr lParam)
        {
            var currentRect = lParam.GetWindowPosStructure();
            // Windows moves a window to (-32000, -32000) when minimizing it, so that position
            // marks a minimize in progress.
            return (int)currentRect.X == -32000 && (int)currentRect.Y == -32000;
        }

        /// <summary>
        /// Try to get fixed window placement.
        /// </summary>
        public static WindowPlacementInfo? TryGetFixedPlacement(this Window window, bool fixDeltaWorkspaceArea = true)
        {
            if (window is null)
                return null;
            // A window with no HWND yet, before it is shown, has no placement to read.
            if (PresentationSource.FromVisual(window) is not HwndSource source)
                return null;
            var handle = source.Handle;
            var placement = WindowPlacementExtensions.GetPlacement(handle);
            if (placement is not null && placement.WindowState == System.Windows.WindowState.Normal)
            {
                // For a normal window the live window rect is used instead of the stored normal
                // position, which is in work-area coordinates.
                var currentWindowRect = handle.GetWindowRect();
                placement.NormalPosition = new Rect
                {
                    X = currentWindowRect.Left,
                    Y = currentWindowRect.Top,
                    Width = Math.Abs(currentWindowRect.Right - currentWindowRect.Left),
                    Height = Math.Abs(currentWindowRect.Bottom - currentWindowRect.Top)
                }.AdaptIfNecessaryOrNeeded();
            }
            else if (placement is not null && placement.WindowState == System.Windows.WindowState.Minimized)
            {
                // A minimized window reports a position off screen, so the rect recorded just
                // before minimizing is used; if none was recorded the placement is returned
                // unchanged.
                var previousRect = WindowPlacementExtensions.GetPreviousRect(window);
                if (previousRect is not null)
                {
                    var rect = (Rect)previousRect;
                    placement.NormalPosition = rect.AdaptIfNecessaryOrNeeded();
                }
            }
            return placement;
        }

        /// <summary>
        /// Watch window position for the purpose of <see cref="WindowPlacementExtensions.SetPreviousRect(DependencyObject, Rect)"/>.
        /// </summary>
        public static void WatchWindowPositionChanging(this Window window, int msg, IntPtr hWnd, IntPtr lParam, IntPtr wParam)
        {
            // 0x0046 is WM_WINDOWPOSCHANGING; its lParam points to a WINDOWPOS structure.
            if (msg == 0x0046)
            {
                // The rect is captured while the window is still at its old position, before the
                // minimize is applied.
                if (lParam.CheckMinimizing())
                {
                    var currentWindowRect = hWnd.GetWindowRect();
                    WindowPlacementExtensions.SetPreviousRect(window, new Rect
                    {
                        X = currentWindowRect.Left,
                        Y = currentWindowRect.Top,
                        Width = Math.Abs(currentWindowRect.Right - currentWindowRect.Left),
                        Height = Math.Abs(currentWindowRect.Bottom - currentWindowRect.Top)
                    });
                }
            }
        }

        /// <summary>
        /// Adapt window rect if needed.
        /// </summary>
        private static Rect AdaptIfNecessaryOrNeeded(this Rect rect)
        {
            // The monitor is chosen by the top-left corner only.
            var screen = Screen.FromPoint(new System.Drawing.Point((int)rect.Left, (int)rect.Top));
            //instead of checking SystemParameters.VirtualScreen.Top negative
            //and so forth let's make simple method to adapt source window position.
            //this avoid any deltas which app'll get after Monitor size through WorkArea using.
            var offset = new Point();
            // Only the primary screen is shifted: its work-area origin, such as a taskbar on the
            // left or top, is subtracted. A work area starting at (40, 0) turns screen X 140 into
            // 100.
            if (screen.Primary)
            {
                var workingArea = screen.WorkingArea;
                var location = workingArea.Location;
                offset.Offset(location.X, location.Y);
            }
            var begin = new Point(rect.Left - offset.X, rect.Top - offset.Y);
            return new Rect
            {
                X = begin.X,
                Y = begin.Y,
                Width = rect.Width,
                Height = rect.Height
            };
        }

        private const int ShowNormalCmd = 1;

        private const int ShowMinimizedCmd = 2;

        private const int ShowMaximizedCmd = 3;

        /// <summary>
        /// Convert cmd show.
        /// </summary>
        /// <param name="cmdShow">Cmd show value.</param>
        /// <returns>Window state.</returns>
        private static WindowState ConvertCmdShowTo(this int cmdShow)
        {
            // Any other show command, such as 0, 1 or unknown values, maps to Normal.
            switch (cmdShow)
            {
                case ShowMinimizedCmd: { return WindowState.Minimized; }
                case ShowMaximizedCmd: { return WindowState.Maximized; }
                default: { return WindowState.Normal; }
            }
        }

        /// <summary>
        /// Convert window state to cmd show.
        /// </summary>
        /// <param name="windowState">Window state.</param>
        /// <returns>Cmd show value.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        private static int ConvertToShowCmd(this WindowState windowState)
        {
            switch (windowState)
            {
                case WindowState.Normal: { return ShowNormalCmd; }
                case WindowState.Minimized: { return ShowMinimizedCmd; }
                case WindowState.Maximized: { return ShowMaximizedCmd; }
                default: { throw new ArgumentOutOfRangeException(nameof(windowState), windowState, null); }
            }
        }

        /// <summary>
        /// Try get a window rect.
        /// </summary>
        /// <param name="hWnd">Window handle.</param>
        /// <returns>Window rect.</returns>
        public static RECT GetWindowRect(this IntPtr hWnd)
        {
            var rect = new RECT();
            // The result of GetWindowRect is not checked; on failure an all-zero RECT is returned.
            NativeMethods.GetWindowRect(hWnd, ref rect);
            var currentWindowRect = rect;
            return currentWindowRect;
        }

        /// <summary>
        /// RECT to rectangle.
        /// </summary>
        /// <param name="rect">RECT.</param>
        /// <returns>Rectangle.</returns>
        public static Rect ToRect(this RECT rect)
        {
            var rectangle = new Rect(rect.Left, rect.Top, Math.Abs(rect.Right - rect.Left), Math.Abs(rect.Bottom - rect.Top));
            return rectangle;
        }
    }
}
