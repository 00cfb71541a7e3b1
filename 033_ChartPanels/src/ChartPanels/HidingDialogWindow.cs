using DevExpress.Xpf.Core;

namespace ChartPanels
{
    /// <summary>
    /// The dialog window the program shows once off-screen and hides at start, so that its
    /// template is built before the first dialog opens; the container hands it out as the dialog
    /// window.
    /// </summary>
    internal sealed class HidingDialogWindow : DXDialogWindow
    {
    }
}
