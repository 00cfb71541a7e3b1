/*
 * Tape alert kinds with explicit numbers and localized display names taken from Strings keys.
 * Because the numbers are explicit, reordering the declarations keeps every stored value, but
 * renumbering a member does not.
 */
using System;
using Utils.Common.Localization;

namespace BRARIVIA.Platform.Settings.OldSettings.NewTape
{
    [Serializable]
    public enum TapeAlertType
    {
        [LocalizedDisplayName(typeof(BRARIVIA.Localization.Strings),"CumulativeTrade")]
        CumulativeTrade = 0,
        /// <summary>
        /// Bid and Ask take 4 and 5, after the Best_ members, even though they are declared before
        /// them.
        /// </summary>
        [LocalizedDisplayName(typeof(BRARIVIA.Localization.Strings), "Bid")]
        Bid = 4,
        [LocalizedDisplayName(typeof(BRARIVIA.Localization.Strings), "Ask")]
        Ask = 5,
        [LocalizedDisplayName(typeof(BRARIVIA.Localization.Strings), "BestBid")]
        Best_Bid = 1,
        [LocalizedDisplayName(typeof(BRARIVIA.Localization.Strings), "BestAsk")]
        Best_Ask = 2,
        [LocalizedDisplayName(typeof(BRARIVIA.Localization.Strings), "BestBidAsk")]
        Best_BidAsk = 3
    }
}
