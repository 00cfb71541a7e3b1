using System;
using System.Collections.Generic;
using BRARIVIA.Platform.Settings.Strategies;
using OBVENO.Strategies.ATM;

/// <summary>
/// The stored ATM strategy templates: listed, saved, deleted, made from a strategy and turned
/// back into one.
/// </summary>
internal interface ITemplateStore
{
    IEnumerable<StrategyTemplateSettings> Templates { get; }

    event Action<StrategyTemplateSettings> TemplateAdded;

    event Action<StrategyTemplateSettings> TemplateChanged;

    event Action<StrategyTemplateSettings> TemplateDeleted;

    void Reload();

    void SaveTemplate(StrategyTemplateSettings template);

    void DeleteTemplate(StrategyTemplateSettings template);

    StrategyTemplateSettings CreateTemplate(string name, IATMStrategy strategy);

    IATMStrategy InstantiateTemplate(StrategyTemplateSettings templateSettings);
}
