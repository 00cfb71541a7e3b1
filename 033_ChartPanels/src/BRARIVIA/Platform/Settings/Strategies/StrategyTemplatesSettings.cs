/*
 * Holds the strategy template array, which the constructor starts as an empty array.
 */
using System;

namespace BRARIVIA.Platform.Settings.Strategies;

public class StrategyTemplatesSettings
{
    /// <summary>
    /// Two key constants are exposed and this class reads neither, so callers choose which one to
    /// use.
    /// </summary>
    public const string OldKey = "StrategyTemplatesSettings";
    public const string Key = "ATMStrategyTemplates";
    StrategyTemplateSettings[] _templates;


    #region Constructors

    public StrategyTemplatesSettings()
    {
        Templates = Array.Empty<StrategyTemplateSettings>();
    }

    #endregion

    #region Properties

    public StrategyTemplateSettings[] Templates { get => _templates; set => _templates = value; }

    #endregion
}
