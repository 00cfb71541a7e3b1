namespace BRARIVIA.Docking.Views.Settings
{
    /// <summary>
    /// The settings tab of a panel that shows its settings in a property grid, narrowed to a
    /// property path where one is given.
    /// </summary>
    public class PropertyGridPanelView : PropertyGridView
    {
    }
}
