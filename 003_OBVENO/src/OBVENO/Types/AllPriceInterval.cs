/*
 * Named periods, from the whole contract to custom or session spans.
 */
namespace OBVENO.Types
{
    public enum AllPriceInterval
    {
        /// <summary>
        /// Numbering starts at 1, so the default value zero matches no member.
        /// </summary>
        Contract = 1,
        CurrentMonth,
        CurrentWeek,
        CurrentDay,
        LastDay,
        LastWeek,
        LastMonth,
        Custom,
        Session
    }
}
