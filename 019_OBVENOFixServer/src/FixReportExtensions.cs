using QuickFix.FIX44;

namespace OBVENO.FixServer
{
    public static class FixReportExtensions
    {
        /// <summary>Adds the amount group only where the account has the value.</summary>
        public static void SafeAddAmtGroup(this PositionReport message, string type, decimal? value)
        {
            if (value.HasValue)
                message.SafeAddAmtGroup(type, value.Value);
        }
    }
}
