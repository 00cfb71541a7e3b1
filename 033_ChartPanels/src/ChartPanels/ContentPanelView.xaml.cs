using System.Windows.Controls;

namespace ChartPanels;

/// <summary>
///     ContentPanelView
/// </summary>
internal sealed partial class ContentPanelView
{
    /// <summary>
    ///     ContentPanelView
    /// </summary>
    public ContentPanelView() => InitializeComponent();
}
