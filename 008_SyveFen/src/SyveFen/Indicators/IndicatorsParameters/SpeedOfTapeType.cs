/*
 * Chooses what a tape-speed measure counts: Volume, Ticks, Buys, Sells or Delta, numbered 0 to 4
 * in this order. Each label comes from a Strings resource key.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace SyveFen.Indicators.IndicatorsParameters
{
    [System.Serializable]
    public enum SpeedOfTapeType
    {
        [Display(Name = "Volume", ResourceType = typeof(Strings))]Volume,
        [Display(Name = "Ticks", ResourceType = typeof(Strings))] Ticks,
        [Display(Name = "Buys", ResourceType = typeof(Strings))] Buys,
        [Display(Name = "Sells", ResourceType = typeof(Strings))] Sells,
        [Display(Name = "Delta", ResourceType = typeof(Strings))] Delta
    }
}
