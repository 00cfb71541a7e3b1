using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The filter editor's view, built ahead of time with the other grid views when the main window
    /// is preloaded and handed out by the container.
    /// </summary>
    internal sealed class FilterControlView : UserControl
    {
    }
}
