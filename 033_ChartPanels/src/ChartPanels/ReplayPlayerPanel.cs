using System.Windows.Controls;

namespace ChartPanels;

/// <summary>
/// The replay player's place in <see cref="ReplayPlayerControl"/>: once set up it shows the player view,
/// which takes the control's data context.
/// </summary>
internal sealed class ReplayPlayerPanel : ContentControl
{
    public void SetupPanel()
    {
        Content ??= new ReplayPlayerView();
    }
}
