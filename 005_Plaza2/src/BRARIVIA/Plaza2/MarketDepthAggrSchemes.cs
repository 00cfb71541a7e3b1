/*
 * Aggregation choices for market depth, each with its number as Display text and "0" for none.
 */
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Plaza2
{
    public enum MarketDepthAggrSchemes
    {
        /// <summary>
        /// These values run 0 to 3, unlike the same-named SchemeType members (24, 9, 10, 11), so
        /// casting one enum to the other does not match them.
        /// </summary>
        [Display(Name = "0")]
        FutAggrNone,
        [Display(Name = "5")]
        FutAggr5,
        [Display(Name = "20")]
        FutAggr20,
        [Display(Name = "50")]
        FutAggr50
    }
}
