using System.Windows;
using DevExpress.Xpf.Bars;

/// <summary>
/// Opens a context menu for a control.
/// </summary>
internal static partial class DialogExtensions2
{
    /// <summary>
    /// Shows the menu with the control as its placement target.
    /// </summary>
    public static void OpenPopupFor(IPopupControl popup, UIElement target)
    {
        popup.ShowPopup(target);
    }
}
