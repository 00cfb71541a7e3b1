/*
 * List item view model in edit mode, enabled from construction, whose Title follows the held
 * strategy template's name.
 */
using BRARIVIA.Platform.Settings.Strategies;

internal sealed class StrategyTemplateViewModel : ListItemViewModelBase {
    private StrategyTemplateSettings? template_;

    public StrategyTemplateViewModel() : base(EditorMode.Edit) {
        IsEnabled = true;
    }
    public StrategyTemplateSettings Template {
        get => template_!;
        // Assigning a different template refreshes Title through OnTemplateChanged.
        set => SetProperty(ref template_, value, nameof(Template), OnTemplateChanged);
    }

    /// <summary>
    /// Sets Title without storing the template.
    /// </summary>
    public void UpdateTitle(StrategyTemplateSettings template) =>
        Title = template.Name;

    private void OnTemplateChanged() =>
        Title = Template.Name;
}
