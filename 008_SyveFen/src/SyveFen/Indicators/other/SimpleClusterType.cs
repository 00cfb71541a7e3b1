/*
 * Simple cluster choices numbered 0 to 4: Bid, Ask, Volume, Tick, Delta. There is no Time member,
 * and because the order differs from MiddleClusterType, the integer values don't convert between
 * the two enums.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace SyveFen.Indicators.other
{
    /// <summary>
    ///     Simple types ob clusters
    /// </summary>
    [System.Serializable]
    public enum SimpleClusterType
    {
        [Display(Name = "Bid", ResourceType = typeof(Strings))]
        Bid,

        [Display(Name = "Ask", ResourceType = typeof(Strings))]
        Ask,

        [Display(Name = "Volume", ResourceType = typeof(Strings))]
        Volume,
        [Display(Name = "Ticks", ResourceType = typeof(Strings))]
        Tick,
        [Display(Name = "Delta", ResourceType = typeof(Strings))]
        Delta
    }
}
