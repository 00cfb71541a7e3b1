/*
 * Middle-cluster data choices numbered 0 to 5: Bid, Ask, Delta, Volume, Tick, Time. Here Delta is
 * 2 and Volume is 3, while SimpleClusterType puts Delta at 4 and Volume at 2.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace SyveFen.Indicators.other
{
    /// <summary>
    ///     Type of middle cluster.
    /// </summary>
    [System.Serializable]
    public enum MiddleClusterType
    {
        [Display(Name = "Bid", ResourceType = typeof(Strings))]
        Bid,

        [Display(Name = "Ask", ResourceType = typeof(Strings))]
        Ask,

        [Display(Name = "Delta", ResourceType = typeof(Strings))]
        Delta,
        [Display(Name = "Volume", ResourceType = typeof(Strings))]
        Volume,
        /// <summary>
        /// The member is Tick, but its Display key is Ticks.
        /// </summary>
        [Display(Name = "Ticks", ResourceType = typeof(Strings))]
        Tick,
        [Display(Name = "Time", ResourceType = typeof(Strings))]
        Time
    }
}
