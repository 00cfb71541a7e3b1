/*
 * Carries an order's initial margin and its opening and closing fees as Money values.
 */
using OBVENO.DataFeedsCore;
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Bybit.Models
{
    public class BybitOrderDetails
    {
        /// <summary>
        /// Labels come from Strings resource keys named by nameof, so a removed key breaks
        /// compilation.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.InitialMarginColumn))]
        public Money InitialMargin { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FeeOpen))]
        public Money OpenFee { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FeeClose))]
        public Money CloseFee { get; set; }
    }
}
