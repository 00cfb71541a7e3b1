/*
 * Wraps the array of per-strategy settings, which the constructor starts as an empty array rather
 * than null.
 */
using System;

namespace BRARIVIA.Platform.Settings.Strategies;

public class StrategiesSettings
{
    StrategySettings[] _strategies;

    public StrategiesSettings()
    {
        Strategies = Array.Empty<StrategySettings>();
    }

    public StrategySettings[] Strategies { get => _strategies; set => _strategies = value; }
}
