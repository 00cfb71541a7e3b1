using System;
using ChartPanels;
using BRARIVIA.Docking.Settings;
using Utils.Common.Serialization;

/// <summary>
/// Template picker of one window kind whose templates are stored as parameter templates and open a
/// panel with settings of type T.
/// </summary>
internal abstract class SettingsPanelBase<T> : TemplatePickerBase<ParameterTemplateSettings, T>
    where T : class
{
    protected SettingsPanelBase(IItemExpander d, ISerializer s, WindowKind t, Func<string> titleGet)
        : base(d, s, t, titleGet)
    {
    }

    /// <summary>
    /// A kind that lists no templates of its own opens nothing.
    /// </summary>
    protected override bool ApplyTemplate(T settings)
    {
        return false;
    }
}
