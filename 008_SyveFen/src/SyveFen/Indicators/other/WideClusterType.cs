/*
 * Wide-cluster choices numbered 0 to 6, with delta split into PositiveDelta = 2 and NegativeDelta
 * = 3. That split moves Volume to 4, Tick to 5 and Time to 6, so equal names in MiddleClusterType
 * and WideClusterType carry different numbers.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace SyveFen.Indicators.other
{
    /// <summary>
    ///     Type of wide cluster.
    /// </summary>
    [System.Serializable]
    public enum WideClusterType
    {
        [Display(Name = "Bid", ResourceType = typeof(Strings))]
        Bid,

        [Display(Name = "Ask", ResourceType = typeof(Strings))]
        Ask,

        [Display(Name = "PositiveDelta", ResourceType = typeof(Strings))]
        PositiveDelta,
        [Display(Name = "NegativeDelta", ResourceType = typeof(Strings))]
        NegativeDelta,
        [Display(Name = "Volume", ResourceType = typeof(Strings))]
        Volume,
        [Display(Name = "Ticks", ResourceType = typeof(Strings))]
        Tick,
        [Display(Name = "Time", ResourceType = typeof(Strings))]
        Time
    }
}
