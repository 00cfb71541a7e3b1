/*
 * Carries an order's initial margin as Money, with its column title taken from localized
 * resources.
 */
using System.ComponentModel.DataAnnotations;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;

namespace BRARIVIA.Bitget.Common;

public class BitgetOrderDetails
{
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.InitialMarginColumn))]
    public Money InitialMargin { get; set; }
}
