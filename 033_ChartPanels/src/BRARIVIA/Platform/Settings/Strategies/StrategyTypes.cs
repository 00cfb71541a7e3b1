/*
 * Two strategy kinds, ATM (0) and Chart (1), each shown under a localized name from Strings.
 */
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Platform.Settings.Strategies
{
    public enum StrategyTypes
    {
        [Display(ResourceType = typeof(Strings), Name = "ATMStrategies")]
        ATM,
        [Display(ResourceType = typeof(Strings), Name = "ChartStrategies")]
        Chart
    }
}
