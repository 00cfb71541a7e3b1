namespace BRARIVIA.Fix
{
    internal static class FeedExtensions
    {
        /// <summary>
        /// The BeginString a session of the connection type sends: every type speaks FIX 4.4 (the
        /// parser builds its messages with the FIX 4.4 factory).
        /// </summary>
        public static string ToFixConnectionName(FixConnecionType connectionType) => QuickFix.Values.BeginString_FIX44;
    }
}
