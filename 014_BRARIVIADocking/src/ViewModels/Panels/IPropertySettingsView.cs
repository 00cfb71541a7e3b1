/*
 * A settable property path string for a settings view.
 */
namespace BRARIVIA.Docking.ViewModels.Panels
{
    public interface IPropertySettingsView
    {
        string PropertyPath { get; set; }
    }
}
