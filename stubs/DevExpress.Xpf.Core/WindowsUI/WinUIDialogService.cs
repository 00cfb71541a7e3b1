// Stand-in for DevExpress.Xpf.WindowsUI's dialog service and window (DevExpress WPF): the service shows its dialogs in a
// WinUIDialogWindow, otherwise as the core dialog service does.
using System.Windows;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.WindowsUI
{
    public class WinUIDialogWindow : DXDialogWindow
    {
    }

    public class WinUIDialogService : DialogService
    {
        protected override Window CreateDialogWindowCore()
        {
            return new WinUIDialogWindow();
        }
    }
}
