/*
 * Static classes that each give one indicator's display name through Lang; three return fixed
 * English text, while DeltaIndicator returns the localized Strings.Delta.
 */
using BRARIVIA.Localization;

namespace SyveFen.Indicators
{
    // The names the indicators' settings show them by.

    public static class DailyChange
    {
        public static string Lang => "Daily change";
    }

    public static class DeltaIndicator
    {
        public static string Lang => Strings.Delta;
    }

    public static class DomPower
    {
        public static string Lang => "DOM power";
    }

    public static class DynamicLevels
    {
        public static string Lang => "Dynamic levels";
    }
}
