/*
 * Groups four small enums. BestPriceType has Hide, Bid and Ask. HistogramInterval has seven
 * periods, from CurrentDay = 0 to Contract = 6. Side has Bid and Offer. TextAlignm has Center,
 * Left and Right. The first member of each is also its default value, so an unset field means
 * Hide, CurrentDay, Bid or Center.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace SyveFen.TradingModule
{
    public enum BestPriceType
    {
       [Display(Name = "Hide", ResourceType = typeof(Strings))] Hide,
        [Display(Name = "Bid", ResourceType = typeof(Strings))] Bid,
        [Display(Name = "Ask", ResourceType = typeof(Strings))] Ask
    }

    public enum HistogramInterval
    {
        [Display(Name = "CurrentDay", ResourceType = typeof(Strings))] CurrentDay,
        [Display(Name = "LastDay", ResourceType = typeof(Strings))] LastDay,
        [Display(Name = "CurrentWeek", ResourceType = typeof(Strings))] CurrentWeek,
        [Display(Name = "LastWeek", ResourceType = typeof(Strings))] LastWeek,
        [Display(Name = "CurrentMonth", ResourceType = typeof(Strings))] CurrentMonth,
        [Display(Name = "LastMonth", ResourceType = typeof(Strings))] LastMonth,
        [Display(Name = "Contract", ResourceType = typeof(Strings))] Contract
    }

    /// <summary>
    /// Side has no Display attributes, so any UI built on Display keys falls back to the raw member
    /// names.
    /// </summary>
    public enum Side
    {
        Bid,
        Offer
    }

    /// <summary>
    /// Center is 0 and Left is 1, so these numbers don't follow left-to-right order.
    /// </summary>
    public enum TextAlignm
    {
       [Display(Name = "Center", ResourceType = typeof(Strings))] Center,
       [Display(Name = "Left", ResourceType = typeof(Strings))] Left,
       [Display(Name = "Right", ResourceType = typeof(Strings))] Right
    }
}
