namespace ChartPanels;

/// <summary>
///     PrimaryPanelView
/// </summary>
public sealed partial class PrimaryPanelView
{
    /// <summary>
    ///     PrimaryPanelView
    /// </summary>
    public PrimaryPanelView()
    {
        // Loads the view defined in markup.
        InitializeComponent();
    }
}
