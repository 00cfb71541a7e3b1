namespace ChartPanels;

/// <summary>
/// Interaction logic for ReplayPlayerWindow.xaml
/// </summary>
internal sealed partial class ReplayPlayerWindow
{
    /// <summary>
    ///     Конструктор.
    /// </summary>
    public ReplayPlayerWindow()
    {
        // Loads the XAML-defined content.
        InitializeComponent();
    }
}
