/*
 * Describes a named strategy template whose content is stored as a string, with a quick-create
 * flag that defaults to false.
 */
namespace BRARIVIA.Platform.Settings.Strategies;

public class StrategyTemplateSettings
{
    bool _quickCreateStrategy;
    string _name;
    string _template;

    public bool QuickCreateStrategy { get => _quickCreateStrategy; set => _quickCreateStrategy = value; }
    public string Name { get => _name; set => _name = value; }
    public string Template { get => _template; set => _template = value; }
}
