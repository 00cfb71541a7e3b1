/*
 * Keeps the open modal dialog in front of the other windows of this application. Open and close
 * dialog messages from the messenger keep a count, and raw left-button mouse input is listened to
 * only while that count is above zero. A click on any other application window then reactivates
 * the modal window, and application activation does the same while a modal loop runs. Loaded must
 * run before the first dialog message, because the message handlers use the mouse listener it
 * creates.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;
using Drawing = System.Drawing;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;
using Utils.Xaml;

namespace ChartPanels;

internal sealed class DialogWindowActivator : Behavior<Window>
{
    /// <summary>
    /// Number of dialogs currently open, raised by open messages and lowered by close messages.
    /// </summary>
    private int _count;
    private MouseRawInput? _mouse;

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Loaded += OnLoaded;

        Application.Current.Activated += OnActivated;

        var x = this.Resolve<IMessenger>();

        x.Register<OpenDialogMessage>(this, false, OnOpenDialogMessage);
        x.Register<CloseDialogMessage>(this, false, OnCloseDialogMessage);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (_mouse == null)
        {
            return;
        }

        _mouse.OnMouseStateChanged -= OnMouseStateChanged;
        _mouse.Stop();
    }

    private void OnLoaded(object d, RoutedEventArgs s)
    {
        AssociatedObject.Loaded -= OnLoaded;
        // Created here rather than in OnAttached; until this runs, a dialog message would
        // dereference a null _mouse.
        _mouse = new MouseRawInput(AssociatedObject, RawMouseButtons.LeftButton);
        _mouse.OnMouseStateChanged += OnMouseStateChanged;
    }

    private void OnActivated(object? d, EventArgs s)
    {
        if (AssociatedObject?.DataContext is not MainViewModel)
        {
            return;
        }

        // Only redirect activation while this thread is inside a modal loop.
        if (!ComponentDispatcher.IsThreadModal)
        {
            return;
        }

        var x = GetActiveModalWindow();

        x?.Activate();
    }

    private void OnCloseDialogMessage(CloseDialogMessage d)
    {
        _count--;

        // Stops when the last dialog closes; with <= a surplus close message, e.g. 0 going to -1,
        // still stops rather than leaves capture running.
        if (_count <= 0)
        {
            _mouse!.Stop();
        }
    }

    private void OnOpenDialogMessage(OpenDialogMessage d)
    {
        _count++;

        // Starts only on the step from 0 to 1, so nested dialogs at counts 2 or 3 don't start it
        // again.
        if (_count == 1)
        {
            _mouse!.Start();
        }
    }

    private void OnMouseStateChanged(object? d, RawMouseState s)
    {
        if (s.Buttons != RawMouseButtons.LeftButton)
        {
            return;
        }

        [DllImport("user32.dll")]
        static extern IntPtr WindowFromPoint(Drawing.Point point);

        // Finds the window under the click's screen point; a window with no WPF source, or whose
        // root is not a Window, is ignored.
        var source = HwndSource.FromHwnd(WindowFromPoint(new Drawing.Point(s.X, s.Y)));
        var app = Application.Current;
        var visual = app == null ? null : source?.RootVisual;
        var window = visual as Window;
        if (window == null)
        {
            return;
        }

        // Only windows in this application's window list are handled.
        var x = app!.Windows.OfType<Window>().Contains(window);
        if (!x)
        {
            return;
        }

        var active = GetActiveModalWindow();
        // A click inside the modal window itself needs no reactivation.
        if (Equals(active, window))
        {
            return;
        }

        active?.Activate();
    }

    private static Window? GetActiveModalWindow()
    {
        return Application.Current!.GetModelWindow();
    }
}
