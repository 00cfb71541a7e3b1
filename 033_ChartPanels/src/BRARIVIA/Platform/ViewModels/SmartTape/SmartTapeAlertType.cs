/*
 * Smart tape alert kinds with localized display names; CumulativeTrade is shown under the "Trade"
 * key. The explicit numbers match TapeAlertType member for member, so an integer cast between the
 * two enums keeps each name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Platform.ViewModels.SmartTape
{
    [Serializable]
    public enum SmartTapeAlertType
    {
        [Display(ResourceType = typeof(Strings), Name = "Trade")]
        CumulativeTrade = 0,
        [Display(ResourceType = typeof(Strings), Name = "Bid")]
        Bid = 4,
        [Display(ResourceType = typeof(Strings), Name = "Ask")]
        Ask = 5,
        [Display(ResourceType = typeof(Strings), Name = "BestBid")]
        Best_Bid = 1,
        [Display(ResourceType = typeof(Strings), Name = "BestAsk")]
        Best_Ask = 2,
        [Display(ResourceType = typeof(Strings), Name = "BestBidAsk")]
        Best_BidAsk = 3
    }
}
