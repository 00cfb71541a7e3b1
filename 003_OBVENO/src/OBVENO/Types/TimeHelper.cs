using System;
using Utils.Common;

namespace OBVENO.Types
{
    /// <summary>
    /// Calendar helpers for bar building when no exchange calendar is at hand.
    /// </summary>
    public static class TimeHelper
    {
        /// <summary>
        /// The week of the year (weeks start on Monday; the first week holds at least four days).
        /// </summary>
        public static int WeekNumber(DateTime time) => time.GetWeekOfYear();
    }
}
