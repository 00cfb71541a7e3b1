namespace ChartPanels;

/// <summary>
///     SecondaryPanelView
/// </summary>
internal sealed partial class SecondaryPanelView
{
    /// <summary>
    ///     SecondaryPanelView
    /// </summary>
    public SecondaryPanelView()
    {
        // Loads the view defined in markup.
        InitializeComponent();
    }
}
