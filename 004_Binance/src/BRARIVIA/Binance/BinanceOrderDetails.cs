/*
 * Holds extra values for an order, with names taken from localized resources: initial margin and
 * open loss as Money, plus a reducing-position amount that is nullable and may therefore be
 * absent.
 */
using System.ComponentModel.DataAnnotations;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;

namespace BRARIVIA.Binance
{
    public class BinanceOrderDetails
    {
        #region Properties

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.InitialMarginColumn))]
        public Money InitialMargin { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.OpenLoss))]
        public Money OpenLoss { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ReducingPosition))]
        public Money? ReducingPosition { get; set; }

        #endregion
    }
}
